/*
 * Lists every camera from main.allCamsGroup in a flat, sorted tree and loads the selected camera
 * into the edit boxes through current_cam. Saving copies the boxes into current_cam, sends it to
 * the server, then updates the local groups, the camera buttons and the map objects. Coordinates
 * come only from a Ctrl+left click on a GMForm map, whose MouseUp handler is hooked in the
 * constructor and unhooked on closing. A new camera keeps uid 0 until the server accepts it.
 * Leaving it or pressing Cancel either saves it or removes its node, with isCancel keeping removal
 * from re-entering the selection prompt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Dialog for listing, creating, editing and deleting cameras held in main.allCamsGroup. Every
    /// change goes to the server through main.client first, and the local list and the map layer
    /// are refreshed only when the server returns no error message.
    /// </summary>
    public class fmTelriNixCamsForm : Form
    {
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TreeView camsTreeView;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button deletebutton;
        private System.Windows.Forms.Button addbutton;
        private System.Windows.Forms.TextBox nametextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton GradioButton;
        private System.Windows.Forms.RadioButton PradioButton;
        private System.Windows.Forms.RadioButton DradioButton;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox IPtextBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox logintextBox;
        private System.Windows.Forms.TextBox passtextBox;
        private System.Windows.Forms.TextBox urltextBox;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox addrtextBox;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox lattextBox;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox lontextBox;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Button cancelbutton;
        private System.Windows.Forms.Button okbutton;
        private System.Windows.Forms.Label label11;
        /// <summary>
        /// The designer sets diameter to 5..1000 with a default of 40. Direction is 0..360, and
        /// width and height are 0..3000 with a default of 400. fillCamInfo depends on these ranges.
        /// </summary>
        private System.Windows.Forms.NumericUpDown diameternumericUpDown;
        private System.Windows.Forms.NumericUpDown dirnumericUpDown;
        private System.Windows.Forms.NumericUpDown heightNumericUpDown;
        private System.Windows.Forms.NumericUpDown widthNumericUpDown;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Button viewbutton;

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Supplies allCamsGroup, client and the refresh methods that every change goes through.
        /// </summary>
        MainForm main;
        /// <summary>
        /// Read once in the constructor. If the main window later shows another map, this dialog
        /// keeps using the one captured here. When it is null, clicks set no coordinates and saves
        /// skip the map redraw.
        /// </summary>
        Form map;
        /// <summary>
        /// The camera being edited. It is null until a node is selected and after an unsaved node
        /// is discarded. For nodes built by fillTree it is the same object as the node's Tag and
        /// the group list entry.
        /// </summary>
        fmCam current_cam = null;
        /// <summary>
        /// True only while this form removes a node itself, so the BeforeSelect raised by that
        /// removal returns at once.
        /// </summary>
        bool isCancel = false;

        /// <summary>
        /// base.Dispose also disposes the child controls, so only the components container needs
        /// the explicit check.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides layout, this wires all behaviour. Delete runs button2_Click and view runs
        /// button1_Click. No camera type radio button starts checked.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.camsTreeView = new System.Windows.Forms.TreeView();
            this.panel2 = new System.Windows.Forms.Panel();
            this.deletebutton = new System.Windows.Forms.Button();
            this.addbutton = new System.Windows.Forms.Button();
            this.nametextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.GradioButton = new System.Windows.Forms.RadioButton();
            this.PradioButton = new System.Windows.Forms.RadioButton();
            this.DradioButton = new System.Windows.Forms.RadioButton();
            this.label3 = new System.Windows.Forms.Label();
            this.IPtextBox = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.logintextBox = new System.Windows.Forms.TextBox();
            this.passtextBox = new System.Windows.Forms.TextBox();
            this.urltextBox = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.addrtextBox = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.lattextBox = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.lontextBox = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.cancelbutton = new System.Windows.Forms.Button();
            this.okbutton = new System.Windows.Forms.Button();
            this.label11 = new System.Windows.Forms.Label();
            this.diameternumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.dirnumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.heightNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.widthNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.label16 = new System.Windows.Forms.Label();
            this.viewbutton = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.diameternumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dirnumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.heightNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.widthNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.camsTreeView);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(172, 403);
            this.panel1.TabIndex = 0;
            // 
            // camsTreeView
            // 
            this.camsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.camsTreeView.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.camsTreeView.HideSelection = false;
            this.camsTreeView.Location = new System.Drawing.Point(0, 0);
            this.camsTreeView.Name = "camsTreeView";
            this.camsTreeView.ShowLines = false;
            this.camsTreeView.ShowNodeToolTips = true;
            this.camsTreeView.ShowPlusMinus = false;
            this.camsTreeView.ShowRootLines = false;
            this.camsTreeView.Size = new System.Drawing.Size(172, 363);
            this.camsTreeView.TabIndex = 1;
            this.camsTreeView.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.camsTreeView_BeforeSelect);
            this.camsTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.camsTreeView_AfterSelect);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.deletebutton);
            this.panel2.Controls.Add(this.addbutton);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(0, 363);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(172, 40);
            this.panel2.TabIndex = 0;
            // 
            // deletebutton
            // 
            this.deletebutton.Location = new System.Drawing.Point(95, 10);
            this.deletebutton.Name = "deletebutton";
            this.deletebutton.Size = new System.Drawing.Size(70, 23);
            this.deletebutton.TabIndex = 1;
            this.deletebutton.Text = "Удалить";
            this.deletebutton.UseVisualStyleBackColor = true;
            this.deletebutton.Click += new System.EventHandler(this.button2_Click);
            // 
            // addbutton
            // 
            this.addbutton.Location = new System.Drawing.Point(9, 10);
            this.addbutton.Name = "addbutton";
            this.addbutton.Size = new System.Drawing.Size(70, 23);
            this.addbutton.TabIndex = 1;
            this.addbutton.Text = "Добавить";
            this.addbutton.UseVisualStyleBackColor = true;
            this.addbutton.Click += new System.EventHandler(this.addbutton_Click);
            // 
            // nametextBox
            // 
            this.nametextBox.Location = new System.Drawing.Point(285, 6);
            this.nametextBox.Name = "nametextBox";
            this.nametextBox.Size = new System.Drawing.Size(194, 20);
            this.nametextBox.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(178, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(103, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Название камеры:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(178, 45);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(72, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Тип камеры:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.GradioButton);
            this.groupBox1.Controls.Add(this.PradioButton);
            this.groupBox1.Controls.Add(this.DradioButton);
            this.groupBox1.Location = new System.Drawing.Point(285, 32);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(194, 35);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            // 
            // GradioButton
            // 
            this.GradioButton.AutoSize = true;
            this.GradioButton.Location = new System.Drawing.Point(147, 12);
            this.GradioButton.Name = "GradioButton";
            this.GradioButton.Size = new System.Drawing.Size(33, 17);
            this.GradioButton.TabIndex = 0;
            this.GradioButton.TabStop = true;
            this.GradioButton.Text = "G";
            this.GradioButton.UseVisualStyleBackColor = true;
            this.GradioButton.CheckedChanged += new System.EventHandler(this.GradioButton_CheckedChanged);
            // 
            // PradioButton
            // 
            this.PradioButton.AutoSize = true;
            this.PradioButton.Location = new System.Drawing.Point(80, 11);
            this.PradioButton.Name = "PradioButton";
            this.PradioButton.Size = new System.Drawing.Size(32, 17);
            this.PradioButton.TabIndex = 0;
            this.PradioButton.TabStop = true;
            this.PradioButton.Text = "P";
            this.PradioButton.UseVisualStyleBackColor = true;
            this.PradioButton.CheckedChanged += new System.EventHandler(this.PradioButton_CheckedChanged);
            // 
            // DradioButton
            // 
            this.DradioButton.AutoSize = true;
            this.DradioButton.Location = new System.Drawing.Point(12, 11);
            this.DradioButton.Name = "DradioButton";
            this.DradioButton.Size = new System.Drawing.Size(33, 17);
            this.DradioButton.TabIndex = 0;
            this.DradioButton.TabStop = true;
            this.DradioButton.Text = "D";
            this.DradioButton.UseVisualStyleBackColor = true;
            this.DradioButton.CheckedChanged += new System.EventHandler(this.DradioButton_CheckedChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(178, 84);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(98, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "IP-адрес сервера:";
            // 
            // IPtextBox
            // 
            this.IPtextBox.Location = new System.Drawing.Point(285, 81);
            this.IPtextBox.Name = "IPtextBox";
            this.IPtextBox.Size = new System.Drawing.Size(194, 20);
            this.IPtextBox.TabIndex = 1;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(178, 116);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(41, 13);
            this.label4.TabIndex = 2;
            this.label4.Text = "Логин:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(178, 146);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(48, 13);
            this.label5.TabIndex = 2;
            this.label5.Text = "Пароль:";
            // 
            // logintextBox
            // 
            this.logintextBox.Location = new System.Drawing.Point(285, 113);
            this.logintextBox.Name = "logintextBox";
            this.logintextBox.Size = new System.Drawing.Size(194, 20);
            this.logintextBox.TabIndex = 1;
            // 
            // passtextBox
            // 
            this.passtextBox.Location = new System.Drawing.Point(285, 143);
            this.passtextBox.Name = "passtextBox";
            this.passtextBox.Size = new System.Drawing.Size(194, 20);
            this.passtextBox.TabIndex = 1;
            // 
            // urltextBox
            // 
            this.urltextBox.Location = new System.Drawing.Point(317, 173);
            this.urltextBox.Name = "urltextBox";
            this.urltextBox.Size = new System.Drawing.Size(162, 20);
            this.urltextBox.TabIndex = 1;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(178, 176);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(133, 13);
            this.label6.TabIndex = 2;
            this.label6.Text = "Номер камеры или URL:";
            // 
            // addrtextBox
            // 
            this.addrtextBox.Location = new System.Drawing.Point(317, 221);
            this.addrtextBox.Name = "addrtextBox";
            this.addrtextBox.Size = new System.Drawing.Size(162, 20);
            this.addrtextBox.TabIndex = 1;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(178, 224);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(128, 13);
            this.label7.TabIndex = 2;
            this.label7.Text = "Расположение камеры:";
            // 
            // lattextBox
            // 
            this.lattextBox.Location = new System.Drawing.Point(317, 247);
            this.lattextBox.Name = "lattextBox";
            this.lattextBox.ReadOnly = true;
            this.lattextBox.Size = new System.Drawing.Size(78, 20);
            this.lattextBox.TabIndex = 1;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(178, 250);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(115, 13);
            this.label8.TabIndex = 2;
            this.label8.Text = "Координаты камеры:";
            // 
            // lontextBox
            // 
            this.lontextBox.Location = new System.Drawing.Point(401, 247);
            this.lontextBox.Name = "lontextBox";
            this.lontextBox.ReadOnly = true;
            this.lontextBox.Size = new System.Drawing.Size(78, 20);
            this.lontextBox.TabIndex = 1;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(178, 291);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(136, 13);
            this.label9.TabIndex = 2;
            this.label9.Text = "Направление просмотра:";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(178, 317);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(114, 13);
            this.label10.TabIndex = 2;
            this.label10.Text = "Диаметр просмотра:";
            // 
            // cancelbutton
            // 
            this.cancelbutton.Location = new System.Drawing.Point(401, 373);
            this.cancelbutton.Name = "cancelbutton";
            this.cancelbutton.Size = new System.Drawing.Size(78, 23);
            this.cancelbutton.TabIndex = 4;
            this.cancelbutton.Text = "Отмена";
            this.cancelbutton.UseVisualStyleBackColor = true;
            this.cancelbutton.Click += new System.EventHandler(this.cancelbutton_Click);
            // 
            // okbutton
            // 
            this.okbutton.Location = new System.Drawing.Point(316, 373);
            this.okbutton.Name = "okbutton";
            this.okbutton.Size = new System.Drawing.Size(82, 23);
            this.okbutton.TabIndex = 4;
            this.okbutton.Text = "Сохранить";
            this.okbutton.UseVisualStyleBackColor = true;
            this.okbutton.Click += new System.EventHandler(this.okbutton_Click);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.ForeColor = System.Drawing.Color.CornflowerBlue;
            this.label11.Location = new System.Drawing.Point(178, 270);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(258, 13);
            this.label11.TabIndex = 5;
            this.label11.Text = "задаются щелчком ЛКМ на карте, удерживая Ctrl";
            // 
            // diameternumericUpDown
            // 
            this.diameternumericUpDown.Location = new System.Drawing.Point(316, 315);
            this.diameternumericUpDown.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.diameternumericUpDown.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.diameternumericUpDown.Name = "diameternumericUpDown";
            this.diameternumericUpDown.Size = new System.Drawing.Size(81, 20);
            this.diameternumericUpDown.TabIndex = 6;
            this.diameternumericUpDown.Value = new decimal(new int[] {
            40,
            0,
            0,
            0});
            // 
            // dirnumericUpDown
            // 
            this.dirnumericUpDown.Location = new System.Drawing.Point(317, 289);
            this.dirnumericUpDown.Maximum = new decimal(new int[] {
            360,
            0,
            0,
            0});
            this.dirnumericUpDown.Name = "dirnumericUpDown";
            this.dirnumericUpDown.Size = new System.Drawing.Size(81, 20);
            this.dirnumericUpDown.TabIndex = 6;
            // 
            // heightNumericUpDown
            // 
            this.heightNumericUpDown.Location = new System.Drawing.Point(401, 342);
            this.heightNumericUpDown.Maximum = new decimal(new int[] {
            3000,
            0,
            0,
            0});
            this.heightNumericUpDown.Name = "heightNumericUpDown";
            this.heightNumericUpDown.Size = new System.Drawing.Size(78, 20);
            this.heightNumericUpDown.TabIndex = 16;
            this.heightNumericUpDown.Value = new decimal(new int[] {
            400,
            0,
            0,
            0});
            // 
            // widthNumericUpDown
            // 
            this.widthNumericUpDown.Location = new System.Drawing.Point(317, 342);
            this.widthNumericUpDown.Maximum = new decimal(new int[] {
            3000,
            0,
            0,
            0});
            this.widthNumericUpDown.Name = "widthNumericUpDown";
            this.widthNumericUpDown.Size = new System.Drawing.Size(80, 20);
            this.widthNumericUpDown.TabIndex = 15;
            this.widthNumericUpDown.Value = new decimal(new int[] {
            400,
            0,
            0,
            0});
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(178, 344);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(128, 13);
            this.label16.TabIndex = 10;
            this.label16.Text = "Размеры изображения:";
            // 
            // viewbutton
            // 
            this.viewbutton.Location = new System.Drawing.Point(194, 373);
            this.viewbutton.Name = "viewbutton";
            this.viewbutton.Size = new System.Drawing.Size(82, 23);
            this.viewbutton.TabIndex = 4;
            this.viewbutton.Text = "Просмотр";
            this.viewbutton.UseVisualStyleBackColor = true;
            this.viewbutton.Click += new System.EventHandler(this.button1_Click);
            // 
            // fmTelriNixCamsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(486, 403);
            this.Controls.Add(this.heightNumericUpDown);
            this.Controls.Add(this.widthNumericUpDown);
            this.Controls.Add(this.label16);
            this.Controls.Add(this.dirnumericUpDown);
            this.Controls.Add(this.diameternumericUpDown);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.viewbutton);
            this.Controls.Add(this.okbutton);
            this.Controls.Add(this.cancelbutton);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.urltextBox);
            this.Controls.Add(this.passtextBox);
            this.Controls.Add(this.logintextBox);
            this.Controls.Add(this.IPtextBox);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lontextBox);
            this.Controls.Add(this.lattextBox);
            this.Controls.Add(this.addrtextBox);
            this.Controls.Add(this.nametextBox);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "fmTelriNixCamsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Список камер";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.fmTelriNixCamsForm_FormClosing);
            this.Load += new System.EventHandler(this.fmTelriNixCamsForm_Load);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.diameternumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dirnumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.heightNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.widthNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public fmTelriNixCamsForm(MainForm _main)
        {
            InitializeComponent();
            main = _main;

            // May be null, in which case no click handler is attached.
            map = main.getCurrentMap();
            if (map != null)
            {
                // The exact-type check excludes subclasses. For any other map type, Ctrl+click
                // does nothing and the coordinates can come only from an existing camera.
                if (map.GetType() == typeof(GMForm))
                {
                    ((GMForm)map).MainMap.MouseUp += new MouseEventHandler(OnMouseUp);
                }
            }
        }

        /// <summary>
        /// Ctrl + left click on the map fills the coordinate boxes from the screen position. X
        /// converts to longitude and Y to latitude.
        /// </summary>
        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                // The test is an exact equality, so Ctrl+Shift or Ctrl+Alt clicks are ignored.
                if (e.Button == MouseButtons.Left && ModifierKeys == Keys.Control)
                {
                    double lat = 0, lon = 0;
                    // The handler is attached only to GMForm maps, so this check always passes
                    // here.
                    if (map.GetType() == typeof(GMForm))
                    {
                        lon = ((GMForm)map).MainMap.XToGeo(e.X);
                        lat = ((GMForm)map).MainMap.YToGeo(e.Y);
                    }

                    // "#.######" keeps up to six decimals and prints nothing for zero. A point at
                    // 0 latitude or longitude will fail the empty check in saveCam.
                    this.lattextBox.Text = lat.ToString("#.######");
                    this.lontextBox.Text = lon.ToString("#.######");

                }
            }
            catch (Exception ex)
            {
                // Errors are reported through MainForm.OnError so they do not escape the map's
                // mouse event.
                MainForm.OnError(ex, true);
            }
        }

        /// <summary>
        /// Type G uses neither direction nor diameter. Type D uses only diameter, and type P uses
        /// only direction.
        /// </summary>
        private void GradioButton_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires both on the button losing its check and on the one gaining it.
            // The Checked test makes only the newly checked button set the enable state.
            if (GradioButton.Checked)
            {
                dirnumericUpDown.Enabled = false;
                diameternumericUpDown.Enabled = false;
            }
        }

        private void DradioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (DradioButton.Checked)
            {
                dirnumericUpDown.Enabled = false;
                diameternumericUpDown.Enabled = true;
            }
        }

        private void PradioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (PradioButton.Checked)
            {
                dirnumericUpDown.Enabled = true;
                diameternumericUpDown.Enabled = false;
            }
        }

        /// <summary>
        /// Lists the cameras of all groups in a single flat level. Each node's Tag holds the fmCam
        /// itself, which later code casts back.
        /// </summary>
        void fillTree()
        {
            // Clearing first lets this run again without duplicating nodes.
            camsTreeView.Nodes.Clear();
            for (int i = 0; i < main.allCamsGroup.Count; i++)
            {
                for (int j = 0; j < main.allCamsGroup[i].cams.Count; j++)
                {
                    TreeNode tn = new TreeNode(main.allCamsGroup[i].cams[j].name);
                    tn.Tag = main.allCamsGroup[i].cams[j];
                    camsTreeView.Nodes.Add(tn);
                }
            }
            // Sort orders the nodes once by Text. Nodes added later with addbutton are appended at
            // the end, and renamed nodes are not re-sorted.
            camsTreeView.Sort();
        }

        private void fmTelriNixCamsForm_Load(object sender, EventArgs e)
        {
            // The tree is built on Load rather than in the constructor, so it reflects
            // allCamsGroup as it is when the dialog is shown.
            fillTree();
        }

        /// <summary>
        /// Deletes the selected camera on the server first. The local lists, tree and map are
        /// touched only if deleteCam returns null.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            if (camsTreeView.SelectedNode == null)
            {
                return;
            }

            try
            {
                string msg = this.main.client.deleteCam(MainForm.Login, (fmCam)camsTreeView.SelectedNode.Tag);
                if (msg != null)
                {
                    MessageBox.Show("Ошибка!\r\n"+msg);
                    return;
                }
                // The break leaves only the inner loop, so the first entry with that uid is
                // removed from every group holding it.
                for (int i = 0; i < main.allCamsGroup.Count; i++)
                {
                    for (int j = 0; j < main.allCamsGroup[i].cams.Count; j++)
                    {
                        // Matches by uid rather than by reference, because the list entries may be
                        // other objects than the one held in the Tag.
                        if (((fmCam)camsTreeView.SelectedNode.Tag).uid == main.allCamsGroup[i].cams[j].uid)
                        {
                            main.allCamsGroup[i].cams.RemoveAt(j);
                            break;
                        }
                    }
                }
                // Removing the selected node moves the selection, which runs the select handlers
                // and loads the next camera.
                camsTreeView.Nodes.Remove(camsTreeView.SelectedNode);
                main.showCamsOnMap(false);
                main.fillCamsButton();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private void camsTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // No copy is made. saveCam later writes the boxes straight into this shared object,
            // before the server is called.
            current_cam = (fmCam)e.Node.Tag;
            fillCamInfo();
        }

        /// <summary>
        /// Loads current_cam into the controls. Setting a radio button fires its handler, which
        /// enables or disables the direction and diameter boxes.
        /// </summary>
        void fillCamInfo()
        {
            if (current_cam == null)
                return;
            nametextBox.Text = current_cam.name;

            // The three checks are separate. If camTp matches none of them, the previously checked
            // button and its enable state stay as they were.
            if (current_cam.camTp == fmCamType.D)
                DradioButton.Checked = true;
            if (current_cam.camTp == fmCamType.P)
                PradioButton.Checked = true;
            if (current_cam.camTp == fmCamType.G)
                GradioButton.Checked = true;
            
            IPtextBox.Text = current_cam.host;
            logintextBox.Text = current_cam.login;
            passtextBox.Text = current_cam.pass;
            urltextBox.Text = current_cam.moniker;
            addrtextBox.Text = current_cam.location;
            // The same "#.######" format as OnMouseUp, so a stored 0 shows as an empty box.
            lattextBox.Text = current_cam.lat.ToString("#.######");
            lontextBox.Text = current_cam.lon.ToString("#.######");
            // NumericUpDown throws when Value is outside Minimum..Maximum. For example, a stored
            // diameter below 5 or a direction above 360 makes this method throw.
            diameternumericUpDown.Value = current_cam.diameter;
            dirnumericUpDown.Value = current_cam.dir_angle;
            widthNumericUpDown.Value = current_cam.width;
            heightNumericUpDown.Value = current_cam.height;
        }
        /// <summary>
        /// Runs before the tree selection moves. A camera with uid 0 has not reached the server
        /// yet, so the operator is asked to save it or discard it. A failed save cancels the move
        /// so the entered values stay on screen.
        /// </summary>
        private void camsTreeView_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            // Removing a node changes the selection and fires this handler again. The flag keeps
            // that inner call from asking the save question a second time.
            if (isCancel) return;

            // Only uid 0 cameras prompt. For a saved camera, moving away lets AfterSelect
            // overwrite the boxes, so edits not saved with the save button are dropped.
            if ((current_cam != null) && (current_cam.uid == 0))
            {
                if (MessageBox.Show("Сохранить камеру?", "Сохранение", MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                {
                    if (!saveCam())
                    {
                        // Cancelling leaves the selection and current_cam on the node being left,
                        // so the operator can correct the fields.
                        e.Cancel = true;
                        return;
                    }
                    // The new selection has not happened yet, so SelectedNode is still the node
                    // being left. That lets it receive the saved camera and its new name.
                    camsTreeView.SelectedNode.Tag = current_cam;
                    camsTreeView.SelectedNode.Text = current_cam.name;
                }
                else
                {
                    // Declining the save discards the unsaved node, so a camera with uid 0 never
                    // outlives a change of selection.
                    fmCam cam = (fmCam)camsTreeView.SelectedNode.Tag;
                    if (cam.uid == 0)
                    {
                        isCancel = true;
                        camsTreeView.Nodes.Remove(camsTreeView.SelectedNode);
                        current_cam = null;
                        isCancel = false;
                    }
                }
            }
        }

        /// <summary>
        /// Validates the fields and copies them into current_cam. It creates the camera when uid is
        /// 0 and updates it otherwise. It returns false on a validation failure, a server message
        /// or an exception, and it requires current_cam to be non-null.
        /// </summary>
        private bool saveCam()
        {
            bool ret = true;
            try
            {
                // IsNullOrEmpty lets a name or URL made only of spaces pass.
                if (String.IsNullOrEmpty(nametextBox.Text))
                {
                    MessageBox.Show("Не задано имя");
                    return false;
                }

                if (String.IsNullOrEmpty(urltextBox.Text))
                {
                    MessageBox.Show("Не задан URL");
                    return false;
                }

                // The coordinate boxes are read-only and are filled only by a Ctrl+click on the
                // map or by loading a camera. An empty box therefore means no position has been
                // picked yet.
                if (String.IsNullOrEmpty(lattextBox.Text) || String.IsNullOrEmpty(lontextBox.Text))
                {
                    MessageBox.Show("Не заданы координаты камеры");
                    return false;
                }

                current_cam.name = nametextBox.Text;
                // If no radio button is checked, camTp keeps the value current_cam already had.
                if (DradioButton.Checked)
                    current_cam.camTp = fmCamType.D;
                if (PradioButton.Checked)
                    current_cam.camTp = fmCamType.P;
                if (GradioButton.Checked)
                    current_cam.camTp = fmCamType.G;

                current_cam.host = IPtextBox.Text;
                current_cam.login = logintextBox.Text;
                current_cam.pass = passtextBox.Text;
                current_cam.moniker = urltextBox.Text;
                current_cam.location = addrtextBox.Text;
                // Text in a box that was filled by ToString in the current culture is parsed back
                // in that culture. A parse failure lands in the catch and returns false.
                current_cam.lat = Convert.ToDouble(lattextBox.Text);
                current_cam.lon = Convert.ToDouble(lontextBox.Text);
                // The controls have no decimal places, so these casts from decimal to int drop
                // nothing.
                current_cam.diameter = (int)diameternumericUpDown.Value;
                // The view angle has no control on this form, so every save writes 45.
                current_cam.view_angle = 45;
                current_cam.dir_angle = (int)dirnumericUpDown.Value;
                current_cam.width = (int)widthNumericUpDown.Value;
                current_cam.height = (int)heightNumericUpDown.Value;
                // New cameras are placed in the group whose uid equals this value. If no group
                // matches, the server holds the camera but the local lists do not.
                current_cam.groupId = -1;
                
                string msg = null;
                // Chooses between replacing existing list entries and adding the camera to a group
                // once the server has accepted it.
                bool FL_UPDATE = false;
                // createCam takes the camera by ref, so current_cam may come back as a different
                // object carrying the server-assigned uid. The caller then stores current_cam in
                // the node's Tag.
                if (current_cam.uid == 0)
                    msg = this.main.client.createCam(MainForm.Login, ref current_cam);
                else
                {
                    msg = this.main.client.updateCam(MainForm.Login, current_cam);
                    FL_UPDATE = true;
                }
                // A null message means success. Any other text is shown and nothing local is
                // refreshed, although current_cam already holds the edited values.
                if (msg != null)
                {
                    MessageBox.Show("Ошибка: " + msg);
                    return false;
                }

                if (FL_UPDATE)
                {
                    for (int i = 0; i < main.allCamsGroup.Count; i++)
                    {
                        for (int j = 0; j < main.allCamsGroup[i].cams.Count; j++)
                        {
                            if (main.allCamsGroup[i].cams[j].uid == current_cam.uid)
                            {
                                // This replaces the first entry with a matching uid in each group.
                                // The break only leaves the inner loop, so every group is
                                // searched.
                                main.allCamsGroup[i].cams[j] = current_cam;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // The camera goes only into the first group whose uid matches groupId.
                    for (int i = 0; i < main.allCamsGroup.Count; i++)
                    {
                        if (current_cam.groupId == main.allCamsGroup[i].uid)
                        {
                            main.allCamsGroup[i].cams.Add(current_cam);
                            break;
                        }
                    }
                }
                // The camera buttons are rebuilt from the updated lists before the map is redrawn.
                main.fillCamsButton();
                if (map != null)
                {
                    // The map objects are removed and rebuilt from the whole list so that moved,
                    // renamed or newly created cameras are all redrawn.
                    MapsPattern.RemoveAllCamsObjects(map);
                    MapsPattern.ShowCamsObjects(map, main.allCamsGroup);
                }
            }
            catch (Exception e)
            {
                // An exception can occur after the server call succeeded, and false is returned in
                // that case too.
                MainForm.OnError(e, true);
                ret = false;
            }

            return ret;
        }

        private void okbutton_Click(object sender, EventArgs e)
        {
            // Without a selection there may be no current_cam for saveCam to fill.
            if (camsTreeView.SelectedNode == null)
                return;

            if (!saveCam())
                return;

            // saveCam may have replaced current_cam through createCam, so the node is pointed at
            // the object now stored in the group list.
            camsTreeView.SelectedNode.Tag = current_cam;
            camsTreeView.SelectedNode.Text = current_cam.name;
        }

        /// <summary>
        /// Setting SelectedNode runs BeforeSelect, which may ask whether to save a camera still at
        /// uid 0. If that save fails, the move is cancelled while the new node stays in the tree.
        /// </summary>
        private void addbutton_Click(object sender, EventArgs e)
        {
            // The node is appended unsorted with a default name, and it holds a camera with uid 0
            // until it is saved.
            TreeNode tn = camsTreeView.Nodes.Add("Камера");

            fmCam cam = new fmCam();
            cam.name = "Камера";
            cam.dir_angle = 0;
            tn.Tag = cam;
            
            // This runs BeforeSelect for the previous node and then AfterSelect, which makes the
            // new camera current and loads it into the boxes.
            camsTreeView.SelectedNode = tn;
        }
        
        /// <summary>
        /// Cancel only discards a camera that has not been saved yet. For saved cameras it leaves
        /// the fields as edited.
        /// </summary>
        private void cancelbutton_Click(object sender, EventArgs e)
        {
            if (camsTreeView.SelectedNode == null)
                return;
            // For a saved camera nothing happens, and the boxes are not reloaded from the stored
            // values.
            fmCam cam = (fmCam)camsTreeView.SelectedNode.Tag;
            if (cam.uid == 0)
            {
                isCancel = true;
                camsTreeView.Nodes.Remove(camsTreeView.SelectedNode);
                current_cam = null;
                isCancel = false;
            }
        }

        /// <summary>
        /// Brings the map forward and centres it on the stored coordinates, not on the values in
        /// the boxes, then opens a preview owned by this dialog.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            // The preview is built from current_cam as last loaded or saved, not from unsaved box
            // values.
            if (current_cam == null)
                return;

            try
            {
                if (map != null)
                {
                    map.Activate();
                    MapsPattern.SetMapCenter(map, current_cam.lat, current_cam.lon);
                }
                fmTelriNixActiveXForm f = new fmTelriNixActiveXForm(current_cam);
                // Passing this as owner makes the preview an owned window of this dialog, so it
                // stays above it and closes with it.
                f.Show(this);
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        /// <summary>
        /// Unhooks the map handler. The map outlives this dialog, and without this it would keep
        /// the closed form alive and keep writing to its boxes.
        /// </summary>
        private void fmTelriNixCamsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Removal with a new delegate works because delegates compare equal when they have the
            // same target and method.
            if (map != null)
            {
                if (map.GetType() == typeof(GMForm))
                {
                    ((GMForm)map).MainMap.MouseUp -= new MouseEventHandler(OnMouseUp);
                }
            }
        }
    }
}
