using System;
using System.Windows.Forms;
 
namespace ZenlaTor
{
    // ячейка для редактирования элемента с помощью элемента CalendarEditingControl
    public class CalendarCell : DataGridViewTextBoxCell
    {
        public DateTimePicker picker = null;
 
        public CalendarCell() : base()
        {
          this.Style.Format = "dd.MM.yyyy";
        }
        public string dateTimeFormat { set { this.Style.Format = value;} }
        
        // Когда ячейка переходит в режим редактирования, устанавливаем для элемента управления CalendarEditingControl
        // в качестве даты дату из ячейки
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            // вначале вызываем тот же метод в базовом классе
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
 
            // The cast yields null if the grid's editing control is some other type: under Mono the
            // text-box cell's base call installs its own text editor, and the date is then edited
            // as text.
            CalendarEditingControl ctl = DataGridView.EditingControl as CalendarEditingControl;
            if (ctl == null) return;
            // The unboxing cast throws if Value is null or DBNull, for example on a cell that has
            // never been set.
            ctl.Value = (DateTime)Value;
            ctl.CustomFormat = dataGridViewCellStyle.Format;
            ctl.Format = DateTimePickerFormat.Custom;
            // Only the exact format "HH:mm:ss" gets spin buttons instead of the drop-down
            // calendar.
            if (ctl.CustomFormat == "HH:mm:ss") ctl.ShowUpDown = true; else ctl.ShowUpDown = false;
            ctl.Visible = true;
            picker = ctl;
        }
 
        // Возвращаем тип элемента управления, который используется для редактирования ячейки
        public override Type EditType  {  get {  return typeof(CalendarEditingControl);  } }
 
        // Возвращаем тип значения, который хранится в ячейке
        public override Type ValueType  {  get { return typeof(DateTime);  }  }
 
        // Устанавливаем значение по умолчанию для ячейки
        public override object DefaultNewRowValue
        {
            get {    return new DateTime(2010, 1, 1, 0, 0, 0);  }
        }
    }    

}
