/*
 * Dialog that assigns a chosen employee to a chosen route for a period. The caller supplies the
 * candidate drivers and routes, which Load puts into the two drop-down lists. Save validates the
 * selection, builds an fmDriverRegClass and sends it to the server; only on success does it expose
 * the record through regDrv and set DialogResult to OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    public class fmCreateRegDriverForm : Form
    {
        private ComboBox driverComboBox;
        private Label label1;
        private DateTimePicker startdateTimePicker;
        private ComboBox routeComboBox;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private DateTimePicker stopdateTimePicker;
        private Button closeButton;
        private Button saveButton;
        private IContainer components = null;

        private List<fmDriverRegClass> regDrivers;
        private fmServer Client;

        private List<fmRouteClass> allRoutes;
        private List<fmDriver> allDrivers;

        /// <summary>
        /// Null until a save succeeds; the caller reads it after the dialog returns OK.
        /// </summary>
        public fmDriverRegClass regDrv = null;
        public fmCreateRegDriverForm(List<fmDriverRegClass> regDriver, fmServer client,List<fmRouteClass> allRoute,List<fmDriver> allDriver)
        {
            InitializeComponent();
            regDrivers = regDriver;
            Client = client;
            allRoutes = allRoute;
            allDrivers = allDriver;
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void fmCreateRegDriverForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
            fillDrivers();
            fillRoutes();
        }

        private void fillDrivers()
        {
            driverComboBox.Items.Clear();
            driverComboBox.Items.AddRange(allDrivers.ToArray());
        }

        private void fillRoutes()
        {
            routeComboBox.Items.Clear();
            routeComboBox.Items.AddRange(allRoutes.ToArray());
        }

        /// <summary>
        /// Both lists need a selection; each missing one shows a message and leaves the dialog
        /// open.
        /// </summary>
        private void saveButton_Click(object sender, EventArgs e)
        {
            if (driverComboBox.SelectedIndex < 0)
            {
                MessageBox.Show("Не выбран сотрудник");
                return;
            }
            if (routeComboBox.SelectedIndex < 0)
            {
                MessageBox.Show("Не выбран маршрут");
                return;
            }
            try
            {
                // Start and stop have their seconds removed before conversion to UTC, so a local
                // 14:35:27 becomes 14:35:00 and is then converted.
                fmDriverRegClass regDriv = new fmDriverRegClass();
                regDriv.driver = (fmDriver)driverComboBox.SelectedItem;
                regDriv.driverUid = regDriv.driver.uid;
                regDriv.route = (fmRouteClass)routeComboBox.SelectedItem;
                regDriv.routeUid = regDriv.route.uid;
                (regDriv).start = startdateTimePicker.Value.AddSeconds(-1 * startdateTimePicker.Value.Second).ToUniversalTime();
                (regDriv).stop = stopdateTimePicker.Value.AddSeconds(-1 * stopdateTimePicker.Value.Second).ToUniversalTime();

                // Passed by ref, so the server call may replace regDriv, and regDrv receives
                // whatever it holds afterwards. A null return means success; any other string is
                // shown as the error, and the dialog stays open.
                string checkErr = Client.saveRegDriver(MainForm.Login, ref regDriv);
                if (checkErr != null)
                {
                    MessageBox.Show("Ошибка!\r\n" + checkErr);
                    return;
                }

                regDrv = regDriv;
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception er)
            {
                // Exceptions from building or saving the record are reported here, and the dialog
                // stays open.
                MainForm.OnError(er, true);
            }
        }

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
            this.driverComboBox = new ComboBox();
            this.label1 = new Label();
            this.startdateTimePicker = new DateTimePicker();
            this.routeComboBox = new ComboBox();
            this.label2 = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            this.label5 = new Label();
            this.stopdateTimePicker = new DateTimePicker();
            this.closeButton = new Button();
            this.saveButton = new Button();
            this.SuspendLayout();
            // 
            // driverComboBox
            // 
            this.driverComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.driverComboBox.FormattingEnabled = true;
            this.driverComboBox.Location = new Point(81, 6);
            this.driverComboBox.Name = "driverComboBox";
            this.driverComboBox.Size = new Size(184, 21);
            this.driverComboBox.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new Size(63, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Сотрудник:";
            // 
            // startdateTimePicker
            // 
            this.startdateTimePicker.CustomFormat = "dd.MM.yyyy HH:mm";
            this.startdateTimePicker.Format = DateTimePickerFormat.Custom;
            this.startdateTimePicker.Location = new Point(81, 92);
            this.startdateTimePicker.Name = "startdateTimePicker";
            this.startdateTimePicker.Size = new Size(184, 20);
            this.startdateTimePicker.TabIndex = 2;
            // 
            // routeComboBox
            // 
            this.routeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.routeComboBox.FormattingEnabled = true;
            this.routeComboBox.Location = new Point(81, 33);
            this.routeComboBox.Name = "routeComboBox";
            this.routeComboBox.Size = new Size(184, 21);
            this.routeComboBox.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(12, 36);
            this.label2.Name = "label2";
            this.label2.Size = new Size(55, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Маршрут:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(12, 67);
            this.label3.Name = "label3";
            this.label3.Size = new Size(48, 13);
            this.label3.TabIndex = 1;
            this.label3.Text = "Период:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(54, 95);
            this.label4.Name = "label4";
            this.label4.Size = new Size(13, 13);
            this.label4.TabIndex = 1;
            this.label4.Text = "с";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(54, 121);
            this.label5.Name = "label5";
            this.label5.Size = new Size(19, 13);
            this.label5.TabIndex = 1;
            this.label5.Text = "по";
            // 
            // stopdateTimePicker
            // 
            this.stopdateTimePicker.CustomFormat = "dd.MM.yyyy HH:mm";
            this.stopdateTimePicker.Format = DateTimePickerFormat.Custom;
            this.stopdateTimePicker.Location = new Point(81, 118);
            this.stopdateTimePicker.Name = "stopdateTimePicker";
            this.stopdateTimePicker.Size = new Size(184, 20);
            this.stopdateTimePicker.TabIndex = 2;
            // 
            // closeButton
            // 
            this.closeButton.Location = new Point(190, 150);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new Size(75, 23);
            this.closeButton.TabIndex = 3;
            this.closeButton.Text = "Закрыть";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new EventHandler(this.closeButton_Click);
            // 
            // saveButton
            // 
            this.saveButton.Location = new Point(57, 150);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new Size(75, 23);
            this.saveButton.TabIndex = 3;
            this.saveButton.Text = "Сохранить";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new EventHandler(this.saveButton_Click);
            // 
            // fmCreateRegDriverForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(271, 179);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.stopdateTimePicker);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.startdateTimePicker);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.routeComboBox);
            this.Controls.Add(this.driverComboBox);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "fmCreateRegDriverForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Назначение сотрудника на маршрут";
            this.Load += new EventHandler(this.fmCreateRegDriverForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
