namespace ZenlaTor
{
	using System.Windows.Forms;

	public partial class fmKUSPCardForm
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
			this.label1 = new System.Windows.Forms.Label();
			this.nkutextBox = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.typetextBox = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.starttextBox = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.stoptextBox = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.addrrtextBox = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.fabulatextBox = new System.Windows.Forms.TextBox();
			this.closebutton = new System.Windows.Forms.Button();
			this.saveCoordsbutton = new System.Windows.Forms.Button();
			this.label7 = new System.Windows.Forms.Label();
			this.latlonlabel = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.useForNewCheckBox = new System.Windows.Forms.CheckBox();
			this.numlabel = new System.Windows.Forms.Label();
			this.numtextBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 33);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(33, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "NKU:";
			// 
			// nkutextBox
			// 
			this.nkutextBox.Location = new System.Drawing.Point(64, 30);
			this.nkutextBox.Name = "nkutextBox";
			this.nkutextBox.ReadOnly = true;
			this.nkutextBox.Size = new System.Drawing.Size(248, 20);
			this.nkutextBox.TabIndex = 0;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 59);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(29, 13);
			this.label2.TabIndex = 0;
			this.label2.Text = "Тип:";
			// 
			// typetextBox
			// 
			this.typetextBox.Location = new System.Drawing.Point(64, 56);
			this.typetextBox.Name = "typetextBox";
			this.typetextBox.ReadOnly = true;
			this.typetextBox.Size = new System.Drawing.Size(248, 20);
			this.typetextBox.TabIndex = 1;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(12, 85);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(47, 13);
			this.label3.TabIndex = 0;
			this.label3.Text = "Начало:";
			// 
			// starttextBox
			// 
			this.starttextBox.Location = new System.Drawing.Point(64, 82);
			this.starttextBox.Name = "starttextBox";
			this.starttextBox.ReadOnly = true;
			this.starttextBox.Size = new System.Drawing.Size(248, 20);
			this.starttextBox.TabIndex = 2;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(12, 111);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(41, 13);
			this.label4.TabIndex = 0;
			this.label4.Text = "Конец:";
			// 
			// stoptextBox
			// 
			this.stoptextBox.Location = new System.Drawing.Point(64, 108);
			this.stoptextBox.Name = "stoptextBox";
			this.stoptextBox.ReadOnly = true;
			this.stoptextBox.Size = new System.Drawing.Size(248, 20);
			this.stoptextBox.TabIndex = 3;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(12, 137);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(41, 13);
			this.label5.TabIndex = 0;
			this.label5.Text = "Адрес:";
			// 
			// addrrtextBox
			// 
			this.addrrtextBox.Location = new System.Drawing.Point(64, 134);
			this.addrrtextBox.Multiline = true;
			this.addrrtextBox.Name = "addrrtextBox";
			this.addrrtextBox.ReadOnly = true;
			this.addrrtextBox.Size = new System.Drawing.Size(248, 44);
			this.addrrtextBox.TabIndex = 4;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(12, 195);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(50, 13);
			this.label6.TabIndex = 0;
			this.label6.Text = "Фабула:";
			// 
			// fabulatextBox
			// 
			this.fabulatextBox.Location = new System.Drawing.Point(64, 192);
			this.fabulatextBox.Multiline = true;
			this.fabulatextBox.Name = "fabulatextBox";
			this.fabulatextBox.ReadOnly = true;
			this.fabulatextBox.Size = new System.Drawing.Size(248, 135);
			this.fabulatextBox.TabIndex = 5;
			// 
			// closebutton
			// 
			this.closebutton.Location = new System.Drawing.Point(338, 4);
			this.closebutton.Name = "closebutton";
			this.closebutton.Size = new System.Drawing.Size(118, 39);
			this.closebutton.TabIndex = 9;
			this.closebutton.Text = "Закрыть";
			this.closebutton.UseVisualStyleBackColor = true;
			this.closebutton.Click += new System.EventHandler(this.closebutton_Click);
			// 
			// saveCoordsbutton
			// 
			this.saveCoordsbutton.Location = new System.Drawing.Point(338, 288);
			this.saveCoordsbutton.Name = "saveCoordsbutton";
			this.saveCoordsbutton.Size = new System.Drawing.Size(118, 39);
			this.saveCoordsbutton.TabIndex = 7;
			this.saveCoordsbutton.Text = "Сохранить координаты";
			this.saveCoordsbutton.UseVisualStyleBackColor = true;
			this.saveCoordsbutton.Click += new System.EventHandler(this.saveCoordsbutton_Click);
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(12, 338);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(72, 13);
			this.label7.TabIndex = 0;
			this.label7.Text = "Координаты:";
			// 
			// latlonlabel
			// 
			this.latlonlabel.AutoSize = true;
			this.latlonlabel.Location = new System.Drawing.Point(90, 338);
			this.latlonlabel.Name = "latlonlabel";
			this.latlonlabel.Size = new System.Drawing.Size(118, 13);
			this.latlonlabel.TabIndex = 0;
			this.latlonlabel.Text = "Широта: 0, Долгота: 0";
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.ForeColor = System.Drawing.Color.CornflowerBlue;
			this.label9.Location = new System.Drawing.Point(12, 355);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(266, 13);
			this.label9.TabIndex = 0;
			this.label9.Text = "Задайте координаты ЛКМ на карте, удерживая Ctrl";
			// 
			// useForNewCheckBox
			// 
			this.useForNewCheckBox.Location = new System.Drawing.Point(338, 330);
			this.useForNewCheckBox.Name = "useForNewCheckBox";
			this.useForNewCheckBox.Size = new System.Drawing.Size(127, 51);
			this.useForNewCheckBox.TabIndex = 6;
			this.useForNewCheckBox.Text = "Использовать для новых событий с таким адресом";
			this.useForNewCheckBox.UseVisualStyleBackColor = true;
			this.useForNewCheckBox.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
			// 
			// numlabel
			// 
			this.numlabel.AutoSize = true;
			this.numlabel.Location = new System.Drawing.Point(12, 7);
			this.numlabel.Name = "numlabel";
			this.numlabel.Size = new System.Drawing.Size(44, 13);
			this.numlabel.TabIndex = 0;
			this.numlabel.Text = "Номер:";
			// 
			// numtextBox
			// 
			this.numtextBox.Location = new System.Drawing.Point(64, 4);
			this.numtextBox.Name = "numtextBox";
			this.numtextBox.ReadOnly = true;
			this.numtextBox.Size = new System.Drawing.Size(248, 20);
			this.numtextBox.TabIndex = 0;
			// 
			// fmKUSPCardForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(468, 386);
			this.Controls.Add(this.useForNewCheckBox);
			this.Controls.Add(this.saveCoordsbutton);
			this.Controls.Add(this.closebutton);
			this.Controls.Add(this.fabulatextBox);
			this.Controls.Add(this.latlonlabel);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.addrrtextBox);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.stoptextBox);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.starttextBox);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.typetextBox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.numtextBox);
			this.Controls.Add(this.numlabel);
			this.Controls.Add(this.nkutextBox);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "fmKUSPCardForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Событие";
			this.TopMost = true;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.fmKUSPCardForm_FormClosing);
			this.Load += new System.EventHandler(this.fmKUSPCardForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox nkutextBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox typetextBox;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox starttextBox;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox stoptextBox;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox addrrtextBox;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox fabulatextBox;
		private System.Windows.Forms.Button closebutton;
		private System.Windows.Forms.Button saveCoordsbutton;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label latlonlabel;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.CheckBox useForNewCheckBox;
		private System.Windows.Forms.Label numlabel;
		private System.Windows.Forms.TextBox numtextBox;
	}
}
