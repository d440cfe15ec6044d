namespace ZenlaTor
{
    partial class NewObjectForm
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

        private void InitializeComponent()
        {
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.imeiTextBox = new System.Windows.Forms.TextBox();
            this.phoneTextBox = new System.Windows.Forms.TextBox();
            this.descriptionTextBox = new System.Windows.Forms.TextBox();
            this.stateNumberTextBox = new System.Windows.Forms.TextBox();
            this.garageNumberTextBox = new System.Windows.Forms.TextBox();
            this.modelTextBox = new System.Windows.Forms.TextBox();
            this.vinTextBox = new System.Windows.Forms.TextBox();
            this.typeComboBox = new System.Windows.Forms.ComboBox();
            this.classComboBox = new System.Windows.Forms.ComboBox();
            this.groupComboBox = new System.Windows.Forms.ComboBox();
            this.divisionComboBox = new System.Windows.Forms.ComboBox();
            this.driverCardComboBox = new System.Windows.Forms.ComboBox();
            this.sensorsDataGridView = new System.Windows.Forms.DataGridView();
            this.SensorNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SensorIdColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SensorTypeColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.AlarmTextColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.NormTextColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PlaySoundColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.SoundColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.commandsDataGridView = new System.Windows.Forms.DataGridView();
            this.CodeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CommandDescrColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.addSensorButton = new System.Windows.Forms.Button();
            this.delSensorButton = new System.Windows.Forms.Button();
            this.priorButton = new System.Windows.Forms.Button();
            this.soundButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.sensorsDataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.commandsDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // card fields
            // 
            DialogLayout.AddLabel(this, "Имя:", 12, 12); DialogLayout.Place(this, this.nameTextBox, "nameTextBox", 110, 12, 200);
            DialogLayout.AddLabel(this, "IMEI:", 12, 38); DialogLayout.Place(this, this.imeiTextBox, "imeiTextBox", 110, 38, 200);
            DialogLayout.AddLabel(this, "Телефон:", 12, 64); DialogLayout.Place(this, this.phoneTextBox, "phoneTextBox", 110, 64, 200);
            DialogLayout.AddLabel(this, "Описание:", 12, 90); DialogLayout.Place(this, this.descriptionTextBox, "descriptionTextBox", 110, 90, 200);
            DialogLayout.AddLabel(this, "Гос. номер:", 12, 116); DialogLayout.Place(this, this.stateNumberTextBox, "stateNumberTextBox", 110, 116, 200);
            DialogLayout.AddLabel(this, "Гаражный номер:", 12, 142); DialogLayout.Place(this, this.garageNumberTextBox, "garageNumberTextBox", 110, 142, 200);
            DialogLayout.AddLabel(this, "Модель:", 330, 12); DialogLayout.Place(this, this.modelTextBox, "modelTextBox", 440, 12, 220);
            DialogLayout.AddLabel(this, "VIN:", 330, 38); DialogLayout.Place(this, this.vinTextBox, "vinTextBox", 440, 38, 220);
            DialogLayout.AddLabel(this, "Тип объекта:", 330, 64); DialogLayout.Place(this, this.typeComboBox, "typeComboBox", 440, 64, 220);
            DialogLayout.AddLabel(this, "Терминал:", 330, 90); DialogLayout.Place(this, this.classComboBox, "classComboBox", 440, 90, 220);
            DialogLayout.AddLabel(this, "Группа:", 330, 116); DialogLayout.Place(this, this.groupComboBox, "groupComboBox", 440, 116, 220);
            DialogLayout.AddLabel(this, "Подразделение:", 330, 142); DialogLayout.Place(this, this.divisionComboBox, "divisionComboBox", 440, 142, 220);
            DialogLayout.AddLabel(this, "Карточка водителя:", 330, 168); DialogLayout.Place(this, this.driverCardComboBox, "driverCardComboBox", 440, 168, 220);
            // 
            // sensorsDataGridView
            // 
            DialogLayout.AddLabel(this, "Датчики:", 12, 196);
            this.SensorNameColumn.HeaderText = "Имя";
            this.SensorNameColumn.Name = "SensorNameColumn";
            this.SensorIdColumn.HeaderText = "Номер";
            this.SensorIdColumn.Name = "SensorIdColumn";
            this.SensorIdColumn.Width = 50;
            this.SensorTypeColumn.HeaderText = "Тип";
            this.SensorTypeColumn.Name = "SensorTypeColumn";
            this.SensorTypeColumn.Width = 110;
            this.AlarmTextColumn.HeaderText = "Текст тревоги";
            this.AlarmTextColumn.Name = "AlarmTextColumn";
            this.NormTextColumn.HeaderText = "Текст нормы";
            this.NormTextColumn.Name = "NormTextColumn";
            this.PlaySoundColumn.HeaderText = "Звук";
            this.PlaySoundColumn.Name = "PlaySoundColumn";
            this.PlaySoundColumn.Width = 40;
            this.SoundColumn.HeaderText = "Файл звука";
            this.SoundColumn.Name = "SoundColumn";
            this.sensorsDataGridView.AllowUserToAddRows = false;
            this.sensorsDataGridView.AllowUserToDeleteRows = false;
            this.sensorsDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.sensorsDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.SensorNameColumn, this.SensorIdColumn, this.SensorTypeColumn, this.AlarmTextColumn,
            this.NormTextColumn, this.PlaySoundColumn, this.SoundColumn});
            this.sensorsDataGridView.Location = new System.Drawing.Point(12, 216);
            this.sensorsDataGridView.Name = "sensorsDataGridView";
            this.sensorsDataGridView.RowHeadersWidth = 20;
            this.sensorsDataGridView.Size = new System.Drawing.Size(648, 170);
            this.sensorsDataGridView.TabIndex = 20;
            this.Controls.Add(this.sensorsDataGridView);
            // 
            // sensor buttons
            // 
            this.addSensorButton.Location = new System.Drawing.Point(12, 390);
            this.addSensorButton.Name = "addSensorButton";
            this.addSensorButton.Size = new System.Drawing.Size(90, 23);
            this.addSensorButton.Text = "Добавить";
            this.addSensorButton.Click += new System.EventHandler(this.addSensorButton_Click);
            this.delSensorButton.Location = new System.Drawing.Point(108, 390);
            this.delSensorButton.Name = "delSensorButton";
            this.delSensorButton.Size = new System.Drawing.Size(90, 23);
            this.delSensorButton.Text = "Удалить";
            this.delSensorButton.Click += new System.EventHandler(this.delSensorButton_Click);
            this.priorButton.Location = new System.Drawing.Point(204, 390);
            this.priorButton.Name = "priorButton";
            this.priorButton.Size = new System.Drawing.Size(90, 23);
            this.priorButton.Text = "Критичность";
            this.priorButton.Click += new System.EventHandler(this.priorButton_Click);
            this.soundButton.Location = new System.Drawing.Point(300, 390);
            this.soundButton.Name = "soundButton";
            this.soundButton.Size = new System.Drawing.Size(90, 23);
            this.soundButton.Text = "Звук...";
            this.soundButton.Click += new System.EventHandler(this.soundButton_Click);
            this.Controls.Add(this.addSensorButton);
            this.Controls.Add(this.delSensorButton);
            this.Controls.Add(this.priorButton);
            this.Controls.Add(this.soundButton);
            // 
            // commandsDataGridView
            // 
            DialogLayout.AddLabel(this, "Команды:", 12, 420);
            this.CodeColumn.HeaderText = "Код";
            this.CodeColumn.Name = "CodeColumn";
            this.CodeColumn.Width = 200;
            this.CommandDescrColumn.HeaderText = "Описание";
            this.CommandDescrColumn.Name = "CommandDescrColumn";
            this.CommandDescrColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.commandsDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.commandsDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.CodeColumn, this.CommandDescrColumn});
            this.commandsDataGridView.Location = new System.Drawing.Point(12, 440);
            this.commandsDataGridView.Name = "commandsDataGridView";
            this.commandsDataGridView.RowHeadersWidth = 20;
            this.commandsDataGridView.Size = new System.Drawing.Size(648, 110);
            this.commandsDataGridView.TabIndex = 30;
            this.Controls.Add(this.commandsDataGridView);
            // 
            // okButton / cancelButton
            // 
            this.okButton.Location = new System.Drawing.Point(488, 560);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(83, 23);
            this.okButton.TabIndex = 40;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            this.cancelButton.Location = new System.Drawing.Point(577, 560);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(83, 23);
            this.cancelButton.TabIndex = 41;
            this.cancelButton.Text = "Отмена";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            // 
            // NewObjectForm
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(672, 594);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewObjectForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Объект";
            this.Load += new System.EventHandler(this.NewObjectForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.sensorsDataGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.commandsDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.TextBox imeiTextBox;
        private System.Windows.Forms.TextBox phoneTextBox;
        private System.Windows.Forms.TextBox descriptionTextBox;
        private System.Windows.Forms.TextBox stateNumberTextBox;
        private System.Windows.Forms.TextBox garageNumberTextBox;
        private System.Windows.Forms.TextBox modelTextBox;
        private System.Windows.Forms.TextBox vinTextBox;
        private System.Windows.Forms.ComboBox typeComboBox;
        private System.Windows.Forms.ComboBox classComboBox;
        private System.Windows.Forms.ComboBox groupComboBox;
        private System.Windows.Forms.ComboBox divisionComboBox;
        private System.Windows.Forms.ComboBox driverCardComboBox;
        private System.Windows.Forms.DataGridView sensorsDataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn SensorNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn SensorIdColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn SensorTypeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn AlarmTextColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn NormTextColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn PlaySoundColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn SoundColumn;
        private System.Windows.Forms.DataGridView commandsDataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn CodeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn CommandDescrColumn;
        private System.Windows.Forms.Button addSensorButton;
        private System.Windows.Forms.Button delSensorButton;
        private System.Windows.Forms.Button priorButton;
        private System.Windows.Forms.Button soundButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
