namespace ZenlaTor
{
    partial class fmCustomQueryForm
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
            this.queryTextBox = new System.Windows.Forms.TextBox();
            this.executeButton = new System.Windows.Forms.Button();
            this.statusLabel = new System.Windows.Forms.Label();
            this.resultDataGridView = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.resultDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // queryTextBox
            // 
            this.queryTextBox.Multiline = true;
            this.queryTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.queryTextBox.Location = new System.Drawing.Point(12, 12);
            this.queryTextBox.Name = "queryTextBox";
            this.queryTextBox.Size = new System.Drawing.Size(660, 80);
            this.queryTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.queryTextBox.Font = new System.Drawing.Font("Courier New", 9F);
            this.Controls.Add(this.queryTextBox);
            DialogLayout.PlaceButton(this, this.executeButton, "executeButton", "Выполнить", 12, 98, new System.EventHandler(this.executeButton_Click));
            this.statusLabel.AutoSize = true;
            this.statusLabel.Location = new System.Drawing.Point(110, 103);
            this.statusLabel.Name = "statusLabel";
            this.Controls.Add(this.statusLabel);
            // 
            // resultDataGridView
            // 
            this.resultDataGridView.AllowUserToAddRows = false;
            this.resultDataGridView.AllowUserToDeleteRows = false;
            this.resultDataGridView.ReadOnly = true;
            this.resultDataGridView.Location = new System.Drawing.Point(12, 128);
            this.resultDataGridView.Name = "resultDataGridView";
            this.resultDataGridView.Size = new System.Drawing.Size(660, 322);
            this.resultDataGridView.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.Controls.Add(this.resultDataGridView);
            // 
            // fmCustomQueryForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(684, 462);
            this.Name = "fmCustomQueryForm";
            this.Text = "Запрос к базе данных";
            this.Load += new System.EventHandler(this.fmCustomQueryForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.resultDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox queryTextBox;
        private System.Windows.Forms.Button executeButton;
        private System.Windows.Forms.Label statusLabel;
        private System.Windows.Forms.DataGridView resultDataGridView;
    }
}
