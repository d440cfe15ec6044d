/*
 * A dialog that lets the user pick a priority and message text for each of a fixed set of device
 * events, shown as rows of a grid. Before showing it, the caller sets Prior and one or more device
 * flags; on Load each row's current priority and text are read from Prior by numeric event code.
 * Clicking the set button rebuilds Prior from the grid rows, so the caller reads Prior back after
 * the dialog closes. The priority column shows display strings, which getComboBoxValue and
 * getPriority convert to and from fmPriorityEnum.
 */
using System;
using System.Windows.Forms;

using FM_Library;

namespace ZenlaTor
{
    public partial class fmSetPriorForm2 : Form
    {
        /// <summary>
        /// Controls dataGridView1_RowsAdded: while true, every row added to the grid has its
        /// message cell overwritten with the message field. Load sets it to false before adding
        /// rows, so rows built from Prior keep their own text.
        /// </summary>
        private bool replaceMessage = true;

        /// <summary>
        /// Text written into the message cell of added rows, but only while replaceMessage is still
        /// true.
        /// </summary>
        public string message = "";
        /// <summary>
        /// Input and output of the dialog: it is read on Load to fill the rows and replaced with a
        /// new object by the set button. If it is left null, Load adds no rows.
        /// </summary>
        public fmPriority Prior = null;
        /// <summary>
        /// Each flag selects which fixed event rows Load adds. If both TR151 and Hiton are set,
        /// both groups are appended, so code 5 then appears in two rows.
        /// </summary>
        public bool TR151 = false;
        public bool Hiton = false;
        public bool Granit = false;


        public fmSetPriorForm2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds one row per event code for the selected device. The hidden ValColumn keeps the
        /// code so the set button can write it back.
        /// </summary>
        private void fmSetPriorForm2_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;

            // Without a source priority object, the grid stays empty, and the set button then
            // returns at once.
            if (Prior == null) return;

            if (TR151)
            {
                string str;

                DataGridViewRow row;
                // Must be false before the first Rows.Add, because each Add raises RowsAdded
                // synchronously.
                replaceMessage = false;
                int val;
                fmPriorityEnum prior;

                str = "";
                row = new DataGridViewRow();
                row.CreateCells(this.dataGridView1);
                replaceMessage = false;
                val = 5;
                // Looks up the stored priority for code 5 and returns its stored message through
                // str.
                prior = Prior.getPriority(val, true, false, out str);
                row.Cells[this.PriorityColumn.Index].Value = getComboBoxValue(prior);
                row.Cells[this.DescrColumn.Index].Value = "Тревожная кнопка";
                row.Cells[this.ValColumn.Index].Value = val;
                // An empty stored message falls back to the event's description, so the message
                // cell is never left blank.
                if (string.IsNullOrEmpty(str)) str = "Тревожная кнопка";
                row.Cells[this.MessageColumn.Index].Value = str;
                // Adding the row raises RowsAdded; because replaceMessage is false, the text set
                // above is kept.
                this.dataGridView1.Rows.Add(row);

                row = new DataGridViewRow();
                row.CreateCells(this.dataGridView1);
                val = 11;
                prior = Prior.getPriority(val, true, false, out str);
                row.Cells[this.PriorityColumn.Index].Value = getComboBoxValue(prior);
                row.Cells[this.DescrColumn.Index].Value = "Геозона";
                row.Cells[this.ValColumn.Index].Value = val;
                if (string.IsNullOrEmpty(str)) str = "Геозона";
                row.Cells[this.MessageColumn.Index].Value = str;
                this.dataGridView1.Rows.Add(row);

                row = new DataGridViewRow();
                row.CreateCells(this.dataGridView1);
                val = 14;
                prior = Prior.getPriority(val, true, false, out str);
                row.Cells[this.PriorityColumn.Index].Value = getComboBoxValue(prior);
                row.Cells[this.DescrColumn.Index].Value = "Низкий заряд батареи";
                row.Cells[this.ValColumn.Index].Value = val;
                if (string.IsNullOrEmpty(str)) str = "Низкий заряд батареи";
                row.Cells[this.MessageColumn.Index].Value = str;
                this.dataGridView1.Rows.Add(row);

            }

            if (Hiton)
            {
                string str;

                DataGridViewRow row;
                replaceMessage = false;
                int val;
                fmPriorityEnum prior;

                str = "";
                row = new DataGridViewRow();
                row.CreateCells(this.dataGridView1);
                replaceMessage = false;
                // Hiton codes run from 0 to 6, one row each, filled in the same way as the TR151
                // rows.
                val = 0;
                prior = Prior.getPriority(val, true, false, out str);
                row.Cells[this.PriorityColumn.Index].Value = getComboBoxValue(prior);
                row.Cells[this.DescrColumn.Index].Value = "Любая тревога";
                row.Cells[this.ValColumn.Index].Value = val;
                if (string.IsNullOrEmpty(str)) str = "Любая тревога";
                row.Cells[this.MessageColumn.Index].Value = str;
                this.dataGridView1.Rows.Add(row);

                row = new DataGridViewRow();
                row.CreateCells(this.dataGridView1);
                val = 1;
                prior = Prior.getPriority(val, true, false, out str);
                row.Cells[this.PriorityColumn.Index].Value = getComboBoxValue(prior);
                row.Cells[this.DescrColumn.Index].Value = "Ожидание";
                row.Cells[this.ValColumn.Index].Value = val;
                if (string.IsNullOrEmpty(str)) str = "Ожидание";
                row.Cells[this.MessageColumn.Index].Value = str;
                this.dataGridView1.Rows.Add(row);

                row = new DataGridViewRow();
                row.CreateCells(this.dataGridView1);
                val = 2;
                prior = Prior.getPriority(val, true, false, out str);
                row.Cells[this.PriorityColumn.Index].Value = getComboBoxValue(prior);
                row.Cells[this.DescrColumn.Index].Value = "Охрана";
                row.Cells[this.ValColumn.Index].Value = val;
                if (string.IsNullOrEmpty(str)) str = "Охрана";
                row.Cells[this.MessageColumn.Index].Value = str;
                this.dataGridView1.Rows.Add(row);

                row = new DataGridViewRow();
                row.CreateCells(this.dataGridView1);
                val = 3;
                prior = Prior.getPriority(val, true, false, out str);
                row.Cells[this.PriorityColumn.Index].Value = getComboBoxValue(prior);
                row.Cells[this.DescrColumn.Index].Value = "Защита от захвата";
                row.Cells[this.ValColumn.Index].Value = val;
                if (string.IsNullOrEmpty(str)) str = "Защита от захвата";
                row.Cells[this.MessageColumn.Index].Value = str;
                this.dataGridView1.Rows.Add(row);

                row = new DataGridViewRow();
                row.CreateCells(this.dataGridView1);
                val = 4;
                prior = Prior.getPriority(val, true, false, out str);
                row.Cells[this.PriorityColumn.Index].Value = getComboBoxValue(prior);
                row.Cells[this.DescrColumn.Index].Value = "Блокировка двигателя";
                row.Cells[this.ValColumn.Index].Value = val;
                if (string.IsNullOrEmpty(str)) str = "Блокировка двигателя";
                row.Cells[this.MessageColumn.Index].Value = str;
                this.dataGridView1.Rows.Add(row);

                row = new DataGridViewRow();
                row.CreateCells(this.dataGridView1);
                val = 5;
                prior = Prior.getPriority(val, true, false, out str);
                row.Cells[this.PriorityColumn.Index].Value = getComboBoxValue(prior);
                row.Cells[this.DescrColumn.Index].Value = "Ремонт";
                row.Cells[this.ValColumn.Index].Value = val;
                if (string.IsNullOrEmpty(str)) str = "Ремонт";
                row.Cells[this.MessageColumn.Index].Value = str;
                this.dataGridView1.Rows.Add(row);

                row = new DataGridViewRow();
                row.CreateCells(this.dataGridView1);
                val = 6;
                prior = Prior.getPriority(val, true, false, out str);
                row.Cells[this.PriorityColumn.Index].Value = getComboBoxValue(prior);
                row.Cells[this.DescrColumn.Index].Value = "Постановка на охрану";
                row.Cells[this.ValColumn.Index].Value = val;
                if (string.IsNullOrEmpty(str)) str = "Постановка на охрану";
                row.Cells[this.MessageColumn.Index].Value = str;
                this.dataGridView1.Rows.Add(row);

            }



        }

        /// <summary>
        /// Maps an enum value to the exact string listed in PriorityColumn.Items, since a combo box
        /// cell should hold one of its listed items. Any value not matched by a case falls back to
        /// the default set below.
        /// </summary>
        private string getComboBoxValue(fmPriorityEnum prior)
        {
            string ret = "Норма";

            switch (prior)
            {
                case fmPriorityEnum.P_Critical:
                    ret = "Критичное";
                    break;
                case fmPriorityEnum.P_Serious:
                    ret = "Серьезное";
                    break;
                case fmPriorityEnum.P_UnSerious:
                    ret = "Несущественное";
                    break;
                case fmPriorityEnum.P_Information:
                    ret = "Информационное";
                    break;
                case fmPriorityEnum.P_Normal:
                    ret = "Норма";
                    break;
            }
            return ret;
        }

        /// <summary>
        /// The inverse of getComboBoxValue. A string that matches no item, such as an empty one,
        /// yields P_Normal, so unknown input is saved as the lowest level rather than failing.
        /// </summary>
        private fmPriorityEnum getPriority(string value)
        {
            fmPriorityEnum ret = fmPriorityEnum.P_Normal;
            switch (value)
            {
                case "Критичное":
                    ret = fmPriorityEnum.P_Critical;
                    break;
                case "Серьезное":
                    ret = fmPriorityEnum.P_Serious;
                    break;
                case "Несущественное":
                    ret = fmPriorityEnum.P_UnSerious;
                    break;
                case "Информационное":
                    ret = fmPriorityEnum.P_Information;
                    break;
                case "Норма":
                    ret = fmPriorityEnum.P_Normal;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Runs once for each Rows.Add, both during Load and for any later add.
        /// </summary>
        private void dataGridView1_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            try
            {
                // The try/catch discards any error raised while writing the cell, so adding the
                // row is not interrupted.
                if (replaceMessage) dataGridView1.Rows[e.RowIndex].Cells[MessageColumn.Index].Value = message;
            }
            catch { }
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The button's DialogResult is OK, so in a modal dialog the form closes after this handler
        /// returns, and the caller then reads the rebuilt Prior.
        /// </summary>
        private void SetButton_Click(object sender, EventArgs e)
        {
            // With no rows, Prior keeps its original object and nothing is written.
            if (dataGridView1.Rows.Count == 0) return;

            // A fresh object replaces the input, so only the rows now in the grid end up in the
            // result.
            Prior = new fmPriority();

            try
            {
                for (int i = 0, L = dataGridView1.Rows.Count; i < L; i++)
                {
                    bool set = false;
                    // ToString throws if a cell value is null. The exception goes to the catch
                    // below, and rows processed before it stay in the new Prior.
                    fmPriorityEnum currentPrior = getPriority(dataGridView1.Rows[i].Cells[PriorityColumn.Index].Value.ToString());

                    double valNew = Convert.ToDouble(dataGridView1.Rows[i].Cells[ValColumn.Index].Value);
                    // The stored range for each code is passed as the code plus 0.5 and the code
                    // itself. For example, code 5 gives addPriority(prior, 5.5, 5, text).
                    double valOld = valNew + 0.5;

                    set = Prior.addPriority(
                        currentPrior,
                        valOld,
                        valNew,
                        dataGridView1.Rows[i].Cells[MessageColumn.Index].Value.ToString());
                }
            }
            catch (Exception ex)
            {
                // Errors are only reported, and Prior keeps the partly filled object.
                MainForm.OnError(ex, true);
            }
        }

    }
}
