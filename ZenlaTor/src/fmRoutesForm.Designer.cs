namespace ZenlaTor
{
    partial class fmRoutesForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.DataGridView stopsGrid(string name, int x, int y)
        {
            System.Windows.Forms.DataGridView g = new System.Windows.Forms.DataGridView();
            g.Name = name;
            g.AllowUserToAddRows = false;
            g.AllowUserToDeleteRows = false;
            g.RowHeadersVisible = false;
            g.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            System.Windows.Forms.DataGridViewTextBoxColumn stop = DialogLayout.Column("StopColumn", "Остановка", 150);
            stop.ReadOnly = true;
            g.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
                stop, DialogLayout.Column("DrivingColumn", "В пути, мин", 70), DialogLayout.Column("StandingColumn", "Стоянка, мин", 75) });
            g.Location = new System.Drawing.Point(x, y);
            g.Size = new System.Drawing.Size(300, 150);
            this.Controls.Add(g);
            return g;
        }

        private void InitializeComponent()
        {
            this.routesDataGridView = new System.Windows.Forms.DataGridView();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.showInEventCheckBox = new System.Windows.Forms.CheckBox();
            this.minDiffNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.bringTimeNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.addStopButton = new System.Windows.Forms.Button();
            this.delStopButton = new System.Windows.Forms.Button();
            this.addBackStopButton = new System.Windows.Forms.Button();
            this.delBackStopButton = new System.Windows.Forms.Button();
            this.newButton = new System.Windows.Forms.Button();
            this.saveButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            DialogLayout.PlaceGrid(this, this.routesDataGridView, "routesDataGridView", 12, 12, 640, 150);
            this.routesDataGridView.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.routesDataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.routesDataGridView_CellDoubleClick);
            DialogLayout.PlaceButton(this, this.newButton, "newButton", "Новый", 12, 168, new System.EventHandler(this.newButton_Click));
            DialogLayout.PlaceButton(this, this.deleteButton, "deleteButton", "Удалить", 108, 168, new System.EventHandler(this.deleteButton_Click));
            DialogLayout.AddLabel(this, "Номер:", 12, 202);
            DialogLayout.Place(this, this.nameTextBox, "nameTextBox", 60, 202, 120);
            DialogLayout.AddLabel(this, "Отклонение, мин:", 190, 202);
            DialogLayout.Place(this, this.minDiffNumericUpDown, "minDiffNumericUpDown", 290, 202, 50);
            DialogLayout.AddLabel(this, "Подача, мин:", 350, 202);
            DialogLayout.Place(this, this.bringTimeNumericUpDown, "bringTimeNumericUpDown", 430, 202, 50);
            this.minDiffNumericUpDown.Maximum = 1000;
            this.bringTimeNumericUpDown.Maximum = 1000;
            this.showInEventCheckBox.Text = "В журнале событий";
            DialogLayout.Place(this, this.showInEventCheckBox, "showInEventCheckBox", 492, 202, 160);
            DialogLayout.AddLabel(this, "Прямое направление:", 12, 230);
            this.stopsDataGridView = stopsGrid("stopsDataGridView", 12, 250);
            DialogLayout.AddLabel(this, "Обратное направление:", 352, 230);
            this.backStopsDataGridView = stopsGrid("backStopsDataGridView", 352, 250);
            DialogLayout.PlaceButton(this, this.addStopButton, "addStopButton", "Добавить", 12, 406, new System.EventHandler(this.addStopButton_Click));
            DialogLayout.PlaceButton(this, this.delStopButton, "delStopButton", "Удалить", 108, 406, new System.EventHandler(this.delStopButton_Click));
            DialogLayout.PlaceButton(this, this.addBackStopButton, "addBackStopButton", "Добавить", 352, 406, new System.EventHandler(this.addBackStopButton_Click));
            DialogLayout.PlaceButton(this, this.delBackStopButton, "delBackStopButton", "Удалить", 448, 406, new System.EventHandler(this.delBackStopButton_Click));
            DialogLayout.PlaceButton(this, this.saveButton, "saveButton", "Сохранить", 562, 440, new System.EventHandler(this.saveButton_Click));
            // 
            // fmRoutesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(664, 474);
            this.Name = "fmRoutesForm";
            this.Text = "Маршруты";
            this.Load += new System.EventHandler(this.fmRoutesForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.DataGridView routesDataGridView;
        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.CheckBox showInEventCheckBox;
        private System.Windows.Forms.NumericUpDown minDiffNumericUpDown;
        private System.Windows.Forms.NumericUpDown bringTimeNumericUpDown;
        private System.Windows.Forms.DataGridView stopsDataGridView;
        private System.Windows.Forms.DataGridView backStopsDataGridView;
        private System.Windows.Forms.Button addStopButton;
        private System.Windows.Forms.Button delStopButton;
        private System.Windows.Forms.Button addBackStopButton;
        private System.Windows.Forms.Button delBackStopButton;
        private System.Windows.Forms.Button newButton;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.Button deleteButton;
    }
}
