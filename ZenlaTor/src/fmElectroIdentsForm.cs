/*
 * Edits an identification plan in a modal dialog. The plan holds time windows as "HH:mm - HH:mm"
 * strings, one period in minutes and a list of picked objects. The caller sets idents before
 * showing the form, and the load handler spreads its entries by identType into the list box, the
 * numeric box and the grid. Grid rows are filled through one reused fmSelectUserObjectForm, built
 * from the object and group lists passed to the constructor. Stored uids are turned back into
 * objects with getUserObject. Saving rebuilds idents from the three controls and closes with an OK
 * result.
 */
namespace ZenlaTor
{
    using FM_Library;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class fmElectroIdentsForm : Form
    {
        private Button button1;
        private Button button2;
        private Button buttonAddCondTime;
        private Button buttonDelCondTime;
        private Button closeButton;
        private Container components = null;
        private DataGridView dataGridView2;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private DateTimePicker condDateTimePicker;
        private DateTimePicker condDateTimePicker2;
        /// <summary>
        /// Created on the first grid pick and kept for later picks, so the object and group lists
        /// it gets are the ones current at that first pick.
        /// </summary>
        private fmSelectUserObjectForm sel = null;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private GroupBox groupBox3;
        /// <summary>
        /// Read once in the load handler. On save it is replaced by a new list rather than edited
        /// in place.
        /// </summary>
        public List<fmElectroIdent> idents = new List<fmElectroIdent>();
        private Label label1;
        private ListBox condListBox;
        private List<fmUserObjectGroupClass> objGrp = new List<fmUserObjectGroupClass>();
        /// <summary>
        /// The empty list here is replaced by the constructor argument. Every uid lookup and every
        /// picker search use it.
        /// </summary>
        private List<UserObjectClass> objectsList = new List<UserObjectClass>();
        /// <summary>
        /// Gains each accepted pick. It keeps a pick even after that row is later deleted from the
        /// grid.
        /// </summary>
        private List<UserObjectClass> selectObjectsList2 = new List<UserObjectClass>();
        private Panel panel1;
        private Panel panel2;
        private Panel panel3;
        private Panel panel4;
        private Panel panel5;
        private Panel panel6;
        private Panel panel7;
        private DataGridViewImageColumn iconColumn2;
        private DataGridViewTextBoxColumn nameStopColumn2;
        private DataGridViewTextBoxColumn uidColumn2;
        private NumericUpDown ohrNumericUpDown;
        private Button savebutton;
        private Label label4;
        private Label label3;
        private Label label2;

        /// <summary>
        /// The lists are stored as references, not copies, so changes the caller makes to them
        /// afterwards are seen here too.
        /// </summary>
        public fmElectroIdentsForm(List<UserObjectClass> _objectsList, List<fmUserObjectGroupClass> _objGrp)
        {
            this.InitializeComponent();
            this.objectsList = _objectsList;
            this.objGrp = _objGrp;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docking runs from the last added control to the first. panel1 takes the bottom strip,
        /// then groupBox1, panel4, groupBox2 and panel5 stack from the left, and groupBox3, added
        /// first, fills what is left. Reordering the Controls.Add calls changes this layout.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle headerStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle cellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle rowHeaderStyle = new DataGridViewCellStyle();
            this.panel1 = new Panel();
            this.closeButton = new Button();
            this.savebutton = new Button();
            this.groupBox1 = new GroupBox();
            this.panel3 = new Panel();
            this.condListBox = new ListBox();
            this.buttonDelCondTime = new Button();
            this.panel7 = new Panel();
            this.label1 = new Label();
            this.condDateTimePicker2 = new DateTimePicker();
            this.condDateTimePicker = new DateTimePicker();
            this.buttonAddCondTime = new Button();
            this.groupBox2 = new GroupBox();
            this.panel2 = new Panel();
            this.panel4 = new Panel();
            this.panel5 = new Panel();
            this.groupBox3 = new GroupBox();
            this.panel6 = new Panel();
            this.dataGridView2 = new DataGridView();
            this.uidColumn2 = new DataGridViewTextBoxColumn();
            this.iconColumn2 = new DataGridViewImageColumn();
            this.nameStopColumn2 = new DataGridViewTextBoxColumn();
            this.button2 = new Button();
            this.button1 = new Button();
            this.dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            this.label2 = new Label();
            this.ohrNumericUpDown = new NumericUpDown();
            this.label3 = new Label();
            this.label4 = new Label();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel7.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.panel2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.panel6.SuspendLayout();
            ((ISupportInitialize)this.dataGridView2).BeginInit();
            ((ISupportInitialize)this.ohrNumericUpDown).BeginInit();
            base.SuspendLayout();
            // panel1
            this.panel1.Controls.Add(this.closeButton);
            this.panel1.Controls.Add(this.savebutton);
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Location = new Point(0, 517);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(719, 36);
            this.panel1.TabIndex = 0;
            // closeButton
            this.closeButton.Location = new Point(619, 6);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new Size(75, 23);
            this.closeButton.TabIndex = 0;
            this.closeButton.Text = "Закрыть";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new EventHandler(this.closeButton_Click);
            // savebutton
            this.savebutton.Location = new Point(467, 6);
            this.savebutton.Name = "savebutton";
            this.savebutton.Size = new Size(75, 23);
            this.savebutton.TabIndex = 0;
            this.savebutton.Text = "Сохранить";
            this.savebutton.UseVisualStyleBackColor = true;
            this.savebutton.Click += new EventHandler(this.savebutton_Click);
            // groupBox1
            this.groupBox1.Controls.Add(this.panel3);
            this.groupBox1.Dock = DockStyle.Left;
            this.groupBox1.Location = new Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(208, 517);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Время идентификаций Кондукторов";
            // panel3
            this.panel3.Controls.Add(this.condListBox);
            this.panel3.Controls.Add(this.buttonDelCondTime);
            this.panel3.Controls.Add(this.panel7);
            this.panel3.Controls.Add(this.buttonAddCondTime);
            this.panel3.Dock = DockStyle.Fill;
            this.panel3.Location = new Point(3, 16);
            this.panel3.Name = "panel3";
            this.panel3.Size = new Size(202, 498);
            this.panel3.TabIndex = 25;
            // condListBox
            this.condListBox.Dock = DockStyle.Fill;
            this.condListBox.FormattingEnabled = true;
            this.condListBox.Location = new Point(0, 0);
            this.condListBox.Name = "condListBox";
            this.condListBox.Size = new Size(202, 429);
            this.condListBox.Sorted = true;
            this.condListBox.TabIndex = 23;
            this.condListBox.SelectedIndexChanged += new EventHandler(this.condListBox_SelectedIndexChanged);
            // buttonDelCondTime
            this.buttonDelCondTime.Dock = DockStyle.Bottom;
            this.buttonDelCondTime.Location = new Point(0, 429);
            this.buttonDelCondTime.Name = "buttonDelCondTime";
            this.buttonDelCondTime.Size = new Size(202, 23);
            this.buttonDelCondTime.TabIndex = 26;
            this.buttonDelCondTime.Text = "Удалить";
            this.buttonDelCondTime.UseVisualStyleBackColor = true;
            this.buttonDelCondTime.Click += new EventHandler(this.buttonDelCondTime_Click);
            // panel7
            this.panel7.Controls.Add(this.label1);
            this.panel7.Controls.Add(this.condDateTimePicker2);
            this.panel7.Controls.Add(this.condDateTimePicker);
            this.panel7.Dock = DockStyle.Bottom;
            this.panel7.Location = new Point(0, 452);
            this.panel7.Name = "panel7";
            this.panel7.Size = new Size(202, 23);
            this.panel7.TabIndex = 28;
            // label1
            this.label1.AutoSize = true;
            this.label1.Location = new Point(94, 6);
            this.label1.Name = "label1";
            this.label1.Size = new Size(10, 13);
            this.label1.TabIndex = 28;
            this.label1.Text = "-";
            // condDateTimePicker2
            this.condDateTimePicker2.CustomFormat = "HH:mm";
            this.condDateTimePicker2.Format = DateTimePickerFormat.Custom;
            this.condDateTimePicker2.Location = new Point(110, 1);
            this.condDateTimePicker2.Name = "condDateTimePicker2";
            this.condDateTimePicker2.ShowUpDown = true;
            this.condDateTimePicker2.Size = new Size(69, 20);
            this.condDateTimePicker2.TabIndex = 27;
            this.condDateTimePicker2.Value = new DateTime(2012, 5, 5, 0, 10, 0, 0);
            // condDateTimePicker
            this.condDateTimePicker.CustomFormat = "HH:mm";
            this.condDateTimePicker.Format = DateTimePickerFormat.Custom;
            this.condDateTimePicker.Location = new Point(22, 2);
            this.condDateTimePicker.Name = "condDateTimePicker";
            this.condDateTimePicker.ShowUpDown = true;
            this.condDateTimePicker.Size = new Size(66, 20);
            this.condDateTimePicker.TabIndex = 27;
            this.condDateTimePicker.Value = new DateTime(2012, 5, 5, 0, 0, 0, 0);
            // buttonAddCondTime
            this.buttonAddCondTime.Dock = DockStyle.Bottom;
            this.buttonAddCondTime.Location = new Point(0, 475);
            this.buttonAddCondTime.Name = "buttonAddCondTime";
            this.buttonAddCondTime.Size = new Size(202, 23);
            this.buttonAddCondTime.TabIndex = 24;
            this.buttonAddCondTime.Text = "Добавить";
            this.buttonAddCondTime.UseVisualStyleBackColor = true;
            this.buttonAddCondTime.Click += new EventHandler(this.buttonAddCondTime_Click);
            // groupBox2
            this.groupBox2.Controls.Add(this.panel2);
            this.groupBox2.Dock = DockStyle.Left;
            this.groupBox2.Location = new Point(232, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(205, 517);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Период идентификаций Охранников";
            // panel2
            this.panel2.Controls.Add(this.ohrNumericUpDown);
            this.panel2.Controls.Add(this.label4);
            this.panel2.Controls.Add(this.label3);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Dock = DockStyle.Fill;
            this.panel2.Location = new Point(3, 16);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(199, 498);
            this.panel2.TabIndex = 25;
            // panel4
            this.panel4.Dock = DockStyle.Left;
            this.panel4.Location = new Point(208, 0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new Size(24, 517);
            this.panel4.TabIndex = 3;
            // panel5
            this.panel5.Dock = DockStyle.Left;
            this.panel5.Location = new Point(437, 0);
            this.panel5.Name = "panel5";
            this.panel5.Size = new Size(24, 517);
            this.panel5.TabIndex = 4;
            // groupBox3
            this.groupBox3.Controls.Add(this.panel6);
            this.groupBox3.Dock = DockStyle.Fill;
            this.groupBox3.Location = new Point(461, 0);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new Size(258, 517);
            this.groupBox3.TabIndex = 5;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Пункты идентификаций Уборщиц";
            // panel6
            this.panel6.Controls.Add(this.dataGridView2);
            this.panel6.Controls.Add(this.button2);
            this.panel6.Controls.Add(this.button1);
            this.panel6.Dock = DockStyle.Fill;
            this.panel6.Location = new Point(3, 16);
            this.panel6.Name = "panel6";
            this.panel6.Size = new Size(252, 498);
            this.panel6.TabIndex = 25;
            // dataGridView2
            this.dataGridView2.AllowUserToAddRows = false;
            this.dataGridView2.AllowUserToDeleteRows = false;
            this.dataGridView2.AllowUserToResizeColumns = false;
            this.dataGridView2.AllowUserToResizeRows = false;
            this.dataGridView2.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            this.dataGridView2.BackgroundColor = SystemColors.ButtonHighlight;
            headerStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            headerStyle.BackColor = SystemColors.Control;
            headerStyle.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            headerStyle.ForeColor = SystemColors.WindowText;
            headerStyle.SelectionBackColor = SystemColors.Highlight;
            headerStyle.SelectionForeColor = SystemColors.HighlightText;
            headerStyle.WrapMode = DataGridViewTriState.True;
            this.dataGridView2.ColumnHeadersDefaultCellStyle = headerStyle;
            this.dataGridView2.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView2.Columns.AddRange(new DataGridViewColumn[] { this.uidColumn2, this.iconColumn2, this.nameStopColumn2 });
            cellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            cellStyle.BackColor = SystemColors.Window;
            cellStyle.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            cellStyle.ForeColor = Color.Green;
            cellStyle.SelectionBackColor = SystemColors.Highlight;
            cellStyle.SelectionForeColor = SystemColors.HighlightText;
            cellStyle.WrapMode = DataGridViewTriState.False;
            this.dataGridView2.DefaultCellStyle = cellStyle;
            this.dataGridView2.Dock = DockStyle.Fill;
            this.dataGridView2.EditMode = DataGridViewEditMode.EditOnEnter;
            this.dataGridView2.Location = new Point(0, 0);
            this.dataGridView2.MultiSelect = false;
            this.dataGridView2.Name = "dataGridView2";
            rowHeaderStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            rowHeaderStyle.BackColor = SystemColors.Control;
            rowHeaderStyle.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            rowHeaderStyle.ForeColor = SystemColors.WindowText;
            rowHeaderStyle.SelectionBackColor = SystemColors.Highlight;
            rowHeaderStyle.SelectionForeColor = SystemColors.HighlightText;
            rowHeaderStyle.WrapMode = DataGridViewTriState.True;
            this.dataGridView2.RowHeadersDefaultCellStyle = rowHeaderStyle;
            this.dataGridView2.RowHeadersVisible = false;
            this.dataGridView2.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView2.ShowCellErrors = false;
            this.dataGridView2.ShowEditingIcon = false;
            this.dataGridView2.ShowRowErrors = false;
            this.dataGridView2.Size = new Size(252, 452);
            this.dataGridView2.TabIndex = 27;
            this.dataGridView2.CellContentClick += new DataGridViewCellEventHandler(this.dataGridView2_CellContentClick);
            // uidColumn2
            this.uidColumn2.HeaderText = "";
            this.uidColumn2.MinimumWidth = 6;
            this.uidColumn2.Name = "uidColumn2";
            this.uidColumn2.ReadOnly = true;
            this.uidColumn2.Visible = false;
            this.uidColumn2.Width = 30;
            // iconColumn2
            this.iconColumn2.HeaderText = "";
            this.iconColumn2.Name = "iconColumn2";
            this.iconColumn2.ReadOnly = true;
            this.iconColumn2.Width = 50;
            // nameStopColumn2
            this.nameStopColumn2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.nameStopColumn2.HeaderText = "Название остановки";
            this.nameStopColumn2.MinimumWidth = 6;
            this.nameStopColumn2.Name = "nameStopColumn2";
            this.nameStopColumn2.ReadOnly = true;
            // button2
            this.button2.Dock = DockStyle.Bottom;
            this.button2.Location = new Point(0, 452);
            this.button2.Name = "button2";
            this.button2.Size = new Size(252, 23);
            this.button2.TabIndex = 24;
            this.button2.Text = "Добавить";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);
            // button1
            this.button1.Dock = DockStyle.Bottom;
            this.button1.Location = new Point(0, 475);
            this.button1.Name = "button1";
            this.button1.Size = new Size(252, 23);
            this.button1.TabIndex = 26;
            this.button1.Text = "Удалить";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // dataGridViewTextBoxColumn1
            this.dataGridViewTextBoxColumn1.HeaderText = "";
            this.dataGridViewTextBoxColumn1.MinimumWidth = 6;
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn1.Visible = false;
            this.dataGridViewTextBoxColumn1.Width = 30;
            // dataGridViewTextBoxColumn2
            this.dataGridViewTextBoxColumn2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn2.HeaderText = "Название остановки";
            this.dataGridViewTextBoxColumn2.MinimumWidth = 6;
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            // label2
            this.label2.AutoSize = true;
            this.label2.Location = new Point(18, 14);
            this.label2.Name = "label2";
            this.label2.Size = new Size(159, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Охранник должен отмечаться";
            // ohrNumericUpDown
            this.ohrNumericUpDown.Location = new Point(71, 30);
            this.ohrNumericUpDown.Name = "ohrNumericUpDown";
            this.ohrNumericUpDown.Size = new Size(63, 20);
            this.ohrNumericUpDown.TabIndex = 1;
            this.ohrNumericUpDown.Value = new decimal(new int[] { 30, 0, 0, 0 });
            // label3
            this.label3.AutoSize = true;
            this.label3.Location = new Point(18, 32);
            this.label3.Name = "label3";
            this.label3.Size = new Size(47, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "каждые";
            // label4
            this.label4.AutoSize = true;
            this.label4.Location = new Point(140, 32);
            this.label4.Name = "label4";
            this.label4.Size = new Size(37, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "минут";
            // fmElectroIdentsForm
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(719, 553);
            base.Controls.Add(this.groupBox3);
            base.Controls.Add(this.panel5);
            base.Controls.Add(this.groupBox2);
            base.Controls.Add(this.panel4);
            base.Controls.Add(this.groupBox1);
            base.Controls.Add(this.panel1);
            base.Name = "fmElectroIdentsForm";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Планы отметок сотрудников";
            base.Load += new EventHandler(this.fmElectroIdentsForm_Load);
            this.panel1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel7.ResumeLayout(false);
            this.panel7.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.panel6.ResumeLayout(false);
            ((ISupportInitialize)this.dataGridView2).EndInit();
            ((ISupportInitialize)this.ohrNumericUpDown).EndInit();
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Only the list box changes here. The stored plan changes only if the form is then saved.
        /// </summary>
        private void buttonDelCondTime_Click(object sender, EventArgs e)
        {
            if (this.condListBox.SelectedItem != null)
            {
                this.condListBox.Items.Remove(this.condListBox.SelectedItem);
            }
        }

        private void condListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
        
        /// <summary>
        /// Builds the plan in a fixed order: every conductor window as type 0, then exactly one
        /// type 1 entry holding the guard period in minutes, then one type 2 entry per grid row
        /// holding the object uid. The load handler reads entries by type, not by position.
        /// </summary>
        private void savebutton_Click(object sender, EventArgs e)
        {
            List<fmElectroIdent> newIdents = new List<fmElectroIdent>();
            int index = 0;
            while (index < this.condListBox.Items.Count)
            {
                fmElectroIdent timeIdent = new fmElectroIdent();
                timeIdent.identType = 0;
                // Because condListBox is sorted, windows are saved in text order, for example
                // "08:00 - 08:10" before "21:00 - 21:10".
                timeIdent.val = this.condListBox.Items[index].ToString();
                newIdents.Add(timeIdent);
                index++;
            }
            fmElectroIdent guardIdent = new fmElectroIdent();
            guardIdent.identType = 1;
            // The control keeps its default 0..100 range and starts at 30, so a whole value is
            // saved as text such as "30".
            guardIdent.val = this.ohrNumericUpDown.Value.ToString();
            newIdents.Add(guardIdent);
            index = 0;
            while (index < this.dataGridView2.Rows.Count)
            {
                fmElectroIdent objectIdent = new fmElectroIdent();
                objectIdent.identType = 2;
                // A row that reaches this point has a uid: a new row whose pick is cancelled is
                // removed in dataGridView2_CellContentClick.
                objectIdent.val = this.dataGridView2.Rows[index].Cells[this.uidColumn2.Index].Value.ToString();
                newIdents.Add(objectIdent);
                index++;
            }
            this.idents = newIdents;
            // The caller reads the new plan from idents after an OK result. Closing with the close
            // button leaves idents unchanged.
            base.DialogResult = DialogResult.OK;
            base.Close();
        }
        
        private void buttonAddCondTime_Click(object sender, EventArgs e)
        {
            // The scan keeps going after a match, but the result is the same because exists only
            // ever becomes true.
            bool exists = false;
            for (int i = 0; i < this.condListBox.Items.Count; i++)
            {
                // Duplicates are matched by the exact "HH:mm - HH:mm" text, so windows that differ
                // only by a minute both count as new.
                if (this.condListBox.Items[i].ToString() == (this.condDateTimePicker.Value.ToString("HH:mm") + " - " + this.condDateTimePicker2.Value.ToString("HH:mm")))
                {
                    exists = true;
                }
            }
            if (!exists)
            {
                // Start 08:00 and end 08:10 give "08:00 - 08:10". The two times are not compared,
                // so "23:50 - 00:10" is stored as entered.
                this.condListBox.Items.Add(this.condDateTimePicker.Value.ToString("HH:mm") + " - " + this.condDateTimePicker2.Value.ToString("HH:mm"));
            }
            else
            {
                MessageBox.Show("Идентификация в это время уже задана!", "Внимание!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // MultiSelect is off, so at most one row is selected and only that row is removed.
            if (this.dataGridView2.SelectedRows.Count != 0)
            {
                this.dataGridView2.Rows.Remove(this.dataGridView2.SelectedRows[0]);
            }
        }

        /// <summary>
        /// Returns the first object with this uid, or null if none matches.
        /// </summary>
        private UserObjectClass getUserObject(long uid)
        {
            // A linear scan over objectsList, so when several objects share a uid the earliest one
            // wins.
            UserObjectClass userObject = null;
            for (int i = 0; i < this.objectsList.Count; i++)
            {
                if (this.objectsList[i].Uid == uid)
                {
                    userObject = this.objectsList[i];
                    break;
                }
            }
            return userObject;
        }

        
        /// <summary>
        /// Adds an empty row and opens the picker for it straight away by sending a click on column
        /// 0.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            DataGridViewRow dataGridViewRow = new DataGridViewRow();
            dataGridViewRow.CreateCells(this.dataGridView2);
            // Rows.Add returns the index of the new row. That index is passed to the click handler
            // so the pick lands in this row.
            int rowIndex = this.dataGridView2.Rows.Add(dataGridViewRow);
            DataGridViewCellEventArgs e2 = new DataGridViewCellEventArgs(0, rowIndex);
            // The handler is called directly with column 0, which goes through the same picker
            // path as a real click on that column.
            this.dataGridView2_CellContentClick(this.dataGridView2, e2);
        }
        
        private void dataGridView2_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (this.sel == null)
            {
                this.sel = new fmSelectUserObjectForm(this.objectsList, this.objGrp);
            }
            // Cleared before each showing because the picker form is kept and reused; otherwise a
            // cancelled dialog would return the previous pick.
            this.sel.selectedObject = null;
            // Only column 0 opens the picker. It is the hidden uid column, so in practice only
            // button2 reaches this branch.
            if (e.ColumnIndex == 0)
            {
                this.sel.ShowDialog(this);
                if (this.sel.selectedObject != null)
                {
                    // A pick replaces all three visible cells of the row, so picking again on a
                    // row overwrites its earlier object.
                    this.selectObjectsList2.Add(this.sel.selectedObject);
                    this.dataGridView2.Rows[e.RowIndex].Cells[this.uidColumn2.Index].Value = this.sel.selectedObject.Uid;
                    this.dataGridView2.Rows[e.RowIndex].Cells[this.nameStopColumn2.Index].Value = this.sel.selectedObject.Name;
                    this.dataGridView2.Rows[e.RowIndex].Cells[this.iconColumn2.Index].Value = this.sel.selectedObject.Icon;
                }
                else if (this.dataGridView2[this.uidColumn2.Index, e.RowIndex].Value == null)
                {
                    this.dataGridView2.Rows.RemoveAt(e.RowIndex);
                }
            }
        }
        
        /// <summary>
        /// idents must be set by the caller before the form is shown, because it is read only here.
        /// </summary>
        private void fmElectroIdentsForm_Load(object sender, EventArgs e)
        {
            // The icon comes from a static on MainForm, so that value must be set before this form
            // loads.
            this.Icon = MainForm.formIcon;
            for (int i = 0; i < this.idents.Count; i++)
            {
                if (this.idents[i].identType == 0)
                {
                    // The list box is sorted, so entries show in text order whatever their order
                    // in idents.
                    this.condListBox.Items.Add(this.idents[i].val);
                }
                if (this.idents[i].identType == 1)
                {
                    // NumericUpDown throws if the stored value is outside its Minimum..Maximum
                    // range, which is the default 0..100 here.
                    this.ohrNumericUpDown.Value = Convert.ToDecimal(this.idents[i].val);
                }
                if (this.idents[i].identType == 2)
                {
                    // Convert.ToInt64 throws a FormatException if val is not a whole number, and
                    // this stops the rest of the load.
                    UserObjectClass userObject = this.getUserObject(Convert.ToInt64(this.idents[i].val));
                    // Stored uids that match no current object are skipped, so the next save drops
                    // them.
                    if (userObject != null)
                    {
                        DataGridViewRow dataGridViewRow = new DataGridViewRow();
                        dataGridViewRow.CreateCells(this.dataGridView2);
                        dataGridViewRow.Cells[this.uidColumn2.Index].Value = userObject.Uid;
                        dataGridViewRow.Cells[this.nameStopColumn2.Index].Value = userObject.Name;
                        dataGridViewRow.Cells[this.iconColumn2.Index].Value = userObject.Icon;
                        this.dataGridView2.Rows.Add(dataGridViewRow);
                    }
                }
            }
        }
        
        private void closeButton_Click(object sender, EventArgs e)
        {
            // Close on a form shown with ShowDialog gives the result Cancel, so the caller does
            // not take idents.
            base.Close();
        }
    }
}
