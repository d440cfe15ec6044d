namespace ZenlaTor
{
    partial class fmSearchKUSPCardForm
    {
        /// <summary>
        /// Требуется переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Обязательный метод для поддержки конструктора - не изменяйте
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.typecomboBox = new System.Windows.Forms.ComboBox();
            this.okbutton = new System.Windows.Forms.Button();
            this.closebutton = new System.Windows.Forms.Button();
            this.numtextBox = new System.Windows.Forms.TextBox();
            this.numcomboBox = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(72, 14);
            this.label1.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(66, 22);
            this.label1.TabIndex = 0;
            this.label1.Text = "Номер";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(355, 83);
            this.label2.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(66, 22);
            this.label2.TabIndex = 0;
            this.label2.Text = "Номер";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(50, 83);
            this.label3.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(117, 22);
            this.label3.TabIndex = 0;
            this.label3.Text = "Тип события";
            // 
            // typecomboBox
            // 
            this.typecomboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.typecomboBox.FormattingEnabled = true;
            this.typecomboBox.Location = new System.Drawing.Point(20, 108);
            this.typecomboBox.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.typecomboBox.Name = "typecomboBox";
            this.typecomboBox.Size = new System.Drawing.Size(275, 28);
            this.typecomboBox.Sorted = true;
            this.typecomboBox.TabIndex = 2;
            this.typecomboBox.SelectedIndexChanged += new System.EventHandler(this.typecomboBox_SelectedIndexChanged);
            // 
            // okbutton
            // 
            this.okbutton.Location = new System.Drawing.Point(94, 150);
            this.okbutton.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.okbutton.Name = "okbutton";
            this.okbutton.Size = new System.Drawing.Size(125, 35);
            this.okbutton.TabIndex = 3;
            this.okbutton.Text = "ОК";
            this.okbutton.UseVisualStyleBackColor = true;
            this.okbutton.Click += new System.EventHandler(this.okbutton_Click);
            // 
            // closebutton
            // 
            this.closebutton.Location = new System.Drawing.Point(286, 150);
            this.closebutton.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.closebutton.Name = "closebutton";
            this.closebutton.Size = new System.Drawing.Size(125, 35);
            this.closebutton.TabIndex = 3;
            this.closebutton.Text = "Отмена";
            this.closebutton.UseVisualStyleBackColor = true;
            this.closebutton.Click += new System.EventHandler(this.closebutton_Click);
            // 
            // numtextBox
            // 
            this.numtextBox.Location = new System.Drawing.Point(20, 38);
            this.numtextBox.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.numtextBox.Name = "numtextBox";
            this.numtextBox.Size = new System.Drawing.Size(199, 27);
            this.numtextBox.TabIndex = 4;
            // 
            // numcomboBox
            // 
            this.numcomboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.numcomboBox.FormattingEnabled = true;
            this.numcomboBox.Location = new System.Drawing.Point(305, 108);
            this.numcomboBox.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.numcomboBox.Name = "numcomboBox";
            this.numcomboBox.Size = new System.Drawing.Size(172, 28);
            this.numcomboBox.TabIndex = 2;
            // 
            // fmSearchKUSPCardForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(491, 198);
            this.Controls.Add(this.numtextBox);
            this.Controls.Add(this.closebutton);
            this.Controls.Add(this.okbutton);
            this.Controls.Add(this.numcomboBox);
            this.Controls.Add(this.typecomboBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.Name = "fmSearchKUSPCardForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "fmSearchKUSPCardForm";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.fmSearchKUSPCardForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox typecomboBox;
        private System.Windows.Forms.Button okbutton;
        private System.Windows.Forms.Button closebutton;
        private System.Windows.Forms.TextBox numtextBox;
        private System.Windows.Forms.ComboBox numcomboBox;
    }
}
