namespace ZenlaTor
{
    partial class fmFirmwareUpdateForm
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
            this.objectsCheckedListBox = new System.Windows.Forms.CheckedListBox();
            this.commandTextBox = new System.Windows.Forms.TextBox();
            this.statusDataGridView = new System.Windows.Forms.DataGridView();
            this.sendButton = new System.Windows.Forms.Button();
            this.refreshButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            this.repeatButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.statusDataGridView)).BeginInit();
            this.SuspendLayout();
            DialogLayout.AddLabel(this, "Объекты:", 12, 6);
            this.objectsCheckedListBox.CheckOnClick = true;
            this.objectsCheckedListBox.Location = new System.Drawing.Point(12, 28);
            this.objectsCheckedListBox.Name = "objectsCheckedListBox";
            this.objectsCheckedListBox.Size = new System.Drawing.Size(220, 334);
            this.objectsCheckedListBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.Controls.Add(this.objectsCheckedListBox);
            DialogLayout.AddLabel(this, "Команда:", 12, 372);
            DialogLayout.Place(this, this.commandTextBox, "commandTextBox", 12, 392, 220);
            this.commandTextBox.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            DialogLayout.PlaceButton(this, this.sendButton, "sendButton", "Отправить", 12, 418, new System.EventHandler(this.sendButton_Click));
            this.sendButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            DialogLayout.AddLabel(this, "Очередь команд:", 244, 6);
            this.statusDataGridView.Name = "statusDataGridView";
            this.statusDataGridView.AllowUserToAddRows = false;
            this.statusDataGridView.AllowUserToDeleteRows = false;
            this.statusDataGridView.ReadOnly = true;
            this.statusDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.statusDataGridView.Location = new System.Drawing.Point(244, 28);
            this.statusDataGridView.Size = new System.Drawing.Size(520, 384);
            this.statusDataGridView.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.Controls.Add(this.statusDataGridView);
            DialogLayout.PlaceButton(this, this.refreshButton, "refreshButton", "Обновить", 244, 418, new System.EventHandler(this.refreshButton_Click));
            DialogLayout.PlaceButton(this, this.deleteButton, "deleteButton", "Удалить", 340, 418, new System.EventHandler(this.deleteButton_Click));
            DialogLayout.PlaceButton(this, this.repeatButton, "repeatButton", "Повторить", 436, 418, new System.EventHandler(this.repeatButton_Click));
            this.refreshButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.deleteButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.repeatButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            // 
            // fmFirmwareUpdateForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(776, 452);
            this.Name = "fmFirmwareUpdateForm";
            this.Text = "Обновление прошивки терминалов";
            this.Load += new System.EventHandler(this.fmFirmwareUpdateForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.statusDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckedListBox objectsCheckedListBox;
        private System.Windows.Forms.TextBox commandTextBox;
        private System.Windows.Forms.DataGridView statusDataGridView;
        private System.Windows.Forms.Button sendButton;
        private System.Windows.Forms.Button refreshButton;
        private System.Windows.Forms.Button deleteButton;
        private System.Windows.Forms.Button repeatButton;
    }
}
