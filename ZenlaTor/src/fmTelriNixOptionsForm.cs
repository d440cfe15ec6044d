/*
 * Fills the controls from telrinix.cfg when the dialog loads. CheckedChanged handlers then keep
 * the dependent controls enabled in step with their check boxes. On Save the input is validated,
 * the whole file is rewritten and the values go into MainForm's static fields. Scale, angle and
 * label settings are then applied to open map windows, and MainForm.applyTelriNixConfig runs.
 * Closing any other way leaves the file and MainForm unchanged.
 */
namespace ZenlaTor {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Settings dialog for the map views; values persist as key=value lines in telrinix.cfg next to
    /// the executable and are pushed to MainForm and open map windows on save.
    /// </summary>
    public class fmTelriNixOptionsForm : Form {
        /// <summary>
        /// Supplies the MDI children that Save walks and receives the final applyTelriNixConfig
        /// call; it is set in the constructor, before Load can run.
        /// </summary>
        private MainForm main;
        private Label label1;
        private CheckBox showKrugcheckBox;
        private Label label2;
        private NumericUpDown maxScalenumericUpDown;
        private NumericUpDown minScalenumericUpDown;
        private Label label3;
        private NumericUpDown cardTimenumericUpDown;
        private Label label5;
        private NumericUpDown portNumericUpDown;
        private CheckBox usecheckBox;
        private Label label6;
        private TextBox IPtextBox;
        private Label label7;
        private Button saveButton;
        private Button closeButton;
        private GroupBox camsgroupBox;
        private CheckBox useCamscheckBox;
        private GroupBox cardsgroupBox;
        private CheckBox useCardscheckBox;
        private CheckBox useObjscheckBox;
        private CheckBox showCardWindowcheckBox;
        private CheckBox showCardTextcheckBox;
        /// <summary>
        /// The same path is used for reading in Load and writing in Save, so both always refer to
        /// the file beside the executable.
        /// </summary>
        private string path = Application.StartupPath + @"\telrinix.cfg";
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Controls are built first with their designer defaults; Load, on first show, overwrites
        /// them from the file.
        /// </summary>
        public fmTelriNixOptionsForm(MainForm mainForm) {
            this.InitializeComponent();
            this.main = mainForm;
        }

        /// <summary>
        /// With no config file, the designer defaults stay: scale 1 to 20, 48 hours, proxy off,
        /// cameras, objects, events and the pop-up window on.
        /// </summary>
        private void fmTelriNixOptionsForm_Load(object sender, EventArgs e) {
            this.Icon = MainForm.formIcon;
            if (System.IO.File.Exists(this.path)) {
                // Each line is split on '='; a line with no '=' and a recognised key would throw
                // when reading index 1, and unknown keys are ignored.
                string[] lines = System.IO.File.ReadAllLines(this.path);
                // Every key has its own independent check, so a key repeated in the file is
                // applied again and its last line wins.
                for (int i = 0; i < lines.Length; i++) {
                    string[] keyValue = lines[i].Split(new char[] { '=' });
                    if (keyValue[0] == "use_proxy") {
                        // Setting Checked here fires the CheckedChanged handlers, which is what
                        // enables the proxy fields and the group boxes to match the loaded values.
                        this.usecheckBox.Checked = Convert.ToBoolean(keyValue[1]);
                    }

                    if (keyValue[0] == "proxy_host") {
                        this.IPtextBox.Text = keyValue[1];
                    }

                    if (keyValue[0] == "proxy_port") {
                        // Setting Value outside the control's Minimum/Maximum throws, so a
                        // hand-edited file must keep port 1..65535, levels 1..20 and hours 1..300.
                        this.portNumericUpDown.Value = Convert.ToDecimal(keyValue[1]);
                    }

                    if (keyValue[0] == "min_level") {
                        this.minScalenumericUpDown.Value = Convert.ToDecimal(keyValue[1]);
                    }

                    if (keyValue[0] == "max_level") {
                        this.maxScalenumericUpDown.Value = Convert.ToDecimal(keyValue[1]);
                    }

                    if (keyValue[0] == "show_angles") {
                        this.showKrugcheckBox.Checked = Convert.ToBoolean(keyValue[1]);
                    }

                    if (keyValue[0] == "card_hours") {
                        this.cardTimenumericUpDown.Value = Convert.ToDecimal(keyValue[1]);
                    }

                    if (keyValue[0] == "use_cams") {
                        this.useCamscheckBox.Checked = Convert.ToBoolean(keyValue[1]);
                    }

                    if (keyValue[0] == "use_objs") {
                        this.useObjscheckBox.Checked = Convert.ToBoolean(keyValue[1]);
                    }

                    if (keyValue[0] == "use_cards") {
                        this.useCardscheckBox.Checked = Convert.ToBoolean(keyValue[1]);
                    }

                    if (keyValue[0] == "show_window") {
                        this.showCardWindowcheckBox.Checked = Convert.ToBoolean(keyValue[1]);
                    }

                    if (keyValue[0] == "show_cardstext") {
                        this.showCardTextcheckBox.Checked = Convert.ToBoolean(keyValue[1]);
                    }
                }
            }
        }

        /// <summary>
        /// Only the two proxy fields follow this box. Re-enabling camsgroupBox does not re-enable
        /// them if this box is unchecked, because each child keeps its own Enabled value.
        /// </summary>
        private void usecheckBox_CheckedChanged(object sender, EventArgs e) {
            this.IPtextBox.Enabled = this.usecheckBox.Checked;
            this.portNumericUpDown.Enabled = this.usecheckBox.Checked;
        }

        /// <summary>
        /// The proxy host is checked before the scale range, so with both errors only the IP
        /// message is shown and nothing is saved.
        /// </summary>
        private void saveButton_Click(object sender, EventArgs e) {
            // Proxy host is only required when the proxy is enabled; an empty host is otherwise
            // written as "proxy_host=".
            if (this.usecheckBox.Checked && string.IsNullOrEmpty(this.IPtextBox.Text)) {
                MessageBox.Show("Не задан IP-адрес");
            } else if (this.minScalenumericUpDown.Value > this.maxScalenumericUpDown.Value) {
                MessageBox.Show("Минимальный масштаб не может быть больше максимального");
            } else {
                // Twelve keys, one per line; each key must match a name the Load handler checks,
                // or that setting is silently dropped on the next open.
                string[] contents = new string[12];
                contents[0] = "use_proxy=" + this.usecheckBox.Checked.ToString();
                contents[1] = "proxy_host=" + this.IPtextBox.Text;
                contents[2] = "proxy_port=" + this.portNumericUpDown.Value.ToString();
                contents[3] = "min_level=" + this.minScalenumericUpDown.Value.ToString();
                contents[4] = "max_level=" + this.maxScalenumericUpDown.Value.ToString();
                contents[5] = "show_angles=" + this.showKrugcheckBox.Checked.ToString();
                contents[6] = "card_hours=" + this.cardTimenumericUpDown.Value.ToString();
                contents[7] = "use_cams=" + this.useCamscheckBox.Checked.ToString();
                contents[8] = "use_objs=" + this.useObjscheckBox.Checked.ToString();
                contents[9] = "use_cards=" + this.useCardscheckBox.Checked.ToString();
                contents[10] = "show_window=" + this.showCardWindowcheckBox.Checked.ToString();
                contents[11] = "show_cardstext=" + this.showCardTextcheckBox.Checked.ToString();
                // WriteAllLines replaces the whole file, so keys not in the array above are lost
                // from it.
                System.IO.File.WriteAllLines(this.path, contents);
                // The spinner has no decimal places set, so the cast keeps the whole value, e.g.
                // 48 hours stays 48.
                MainForm.telriNixHours = (int)this.cardTimenumericUpDown.Value;
                // Only hours and the show or use flags go into MainForm fields here; the proxy
                // values leave this handler only through the file, and the scale and angle values
                // only through the map calls below.
                MainForm.telriNixUseCams = this.useCamscheckBox.Checked;
                MainForm.telriNixUseCards = this.useCardscheckBox.Checked;
                MainForm.telriNixUseObjects = this.useObjscheckBox.Checked;
                MainForm.showCardWindow = this.showCardWindowcheckBox.Checked;
                MainForm.showCardText = this.showCardTextcheckBox.Checked;
                try {
                    // Only the four map form types get zoom limits, angle visibility and label
                    // visibility applied; any exception in this loop is swallowed and the
                    // remaining forms are skipped.
                    foreach (Form form in this.main.MdiChildren) {
                        // GetType() compared with typeof matches only those exact classes, so a
                        // subclass of any map form would not receive the settings.
                        if (((form.GetType() == typeof(WinGISForm)) || (form.GetType() == typeof(IngitForm))) || ((form.GetType() == typeof(GMForm)) || (form.GetType() == typeof(GMO_Form)))) {
                            MapsPattern.setTelriNixKrugVisible(form, this.showKrugcheckBox.Checked);
                            MapsPattern.setTelriNixMashtab(form, (int)this.minScalenumericUpDown.Value, (int)this.maxScalenumericUpDown.Value);
                            MapsPattern.TelriNixShowKUSPtext(form, this.showCardTextcheckBox.Checked);
                        }
                    }
                } catch {
                }
                // Runs after the MainForm fields above are set, so it sees the new values.
                this.main.applyTelriNixConfig();
                // Close also serves as the success signal; on a validation message the dialog
                // stays open.
                this.Close();
            }
        }

        /// <summary>
        /// Discards edits: no file write and no MainForm update happen on this path.
        /// </summary>
        private void closeButton_Click(object sender, EventArgs e) {
            this.Close();
        }

        private void useCamscheckBox_CheckedChanged(object sender, EventArgs e) {
            // Disabling a group box disables every control inside it, including the proxy fields.
            this.camsgroupBox.Enabled = this.useCamscheckBox.Checked;
        }

        /// <summary>
        /// Like the cameras box, unchecking hides nothing but disables the hours spinner and both
        /// event check boxes, whose values are still saved.
        /// </summary>
        private void useCardscheckBox_CheckedChanged(object sender, EventArgs e) {
            this.cardsgroupBox.Enabled = this.useCardscheckBox.Checked;
        }

        /// <summary>
        /// Releases the designer container only when called through Dispose rather than a
        /// finalizer; base.Dispose then frees the form's window and child controls.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// BeginInit on each spinner postpones the Minimum/Maximum check, so the order of setting
        /// Maximum, Minimum and Value does not matter until EndInit. SuspendLayout likewise holds
        /// layout until ResumeLayout at the end. Group boxes are filled before they are added to
        /// the form, and the Load handler is attached here, so it runs on first show.
        /// </summary>
        private void InitializeComponent() {
            this.label1 = new Label();
            this.showKrugcheckBox = new CheckBox();
            this.label2 = new Label();
            this.maxScalenumericUpDown = new NumericUpDown();
            this.minScalenumericUpDown = new NumericUpDown();
            this.label3 = new Label();
            this.cardTimenumericUpDown = new NumericUpDown();
            this.label5 = new Label();
            this.portNumericUpDown = new NumericUpDown();
            this.usecheckBox = new CheckBox();
            this.label6 = new Label();
            this.IPtextBox = new TextBox();
            this.label7 = new Label();
            this.saveButton = new Button();
            this.closeButton = new Button();
            this.camsgroupBox = new GroupBox();
            this.useCamscheckBox = new CheckBox();
            this.cardsgroupBox = new GroupBox();
            this.useCardscheckBox = new CheckBox();
            this.useObjscheckBox = new CheckBox();
            this.showCardWindowcheckBox = new CheckBox();
            this.showCardTextcheckBox = new CheckBox();
            this.maxScalenumericUpDown.BeginInit();
            this.minScalenumericUpDown.BeginInit();
            this.cardTimenumericUpDown.BeginInit();
            this.portNumericUpDown.BeginInit();
            this.camsgroupBox.SuspendLayout();
            this.cardsgroupBox.SuspendLayout();
            base.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 14);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x83, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Минимальный масштаб:";
            this.showKrugcheckBox.AutoSize = true;
            this.showKrugcheckBox.Location = new Point(10, 0x13);
            this.showKrugcheckBox.Name = "showKrugcheckBox";
            this.showKrugcheckBox.Size = new Size(190, 0x11);
            this.showKrugcheckBox.TabIndex = 1;
            this.showKrugcheckBox.Text = "Показывать углы обзора камер";
            this.showKrugcheckBox.UseVisualStyleBackColor = true;
            this.label2.AutoSize = true;
            this.label2.Location = new Point(12, 0x29);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0x89, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Максимальный масштаб:";
            this.maxScalenumericUpDown.Location = new Point(0x9b, 0x27);
            this.maxScalenumericUpDown.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
            this.maxScalenumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.maxScalenumericUpDown.Name = "maxScalenumericUpDown";
            this.maxScalenumericUpDown.Size = new Size(0x39, 20);
            this.maxScalenumericUpDown.TabIndex = 2;
            this.maxScalenumericUpDown.Value = new decimal(new int[] { 20, 0, 0, 0 });
            this.minScalenumericUpDown.Location = new Point(0x9b, 12);
            this.minScalenumericUpDown.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
            this.minScalenumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.minScalenumericUpDown.Name = "minScalenumericUpDown";
            this.minScalenumericUpDown.Size = new Size(0x39, 20);
            this.minScalenumericUpDown.TabIndex = 2;
            this.minScalenumericUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.label3.AutoSize = true;
            this.label3.Location = new Point(11, 0x15);
            this.label3.Name = "label3";
            this.label3.Size = new Size(190, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Отображать события за последние ";
            this.cardTimenumericUpDown.Location = new Point(0xcf, 0x13);
            this.cardTimenumericUpDown.Maximum = new decimal(new int[] { 300, 0, 0, 0 });
            this.cardTimenumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.cardTimenumericUpDown.Name = "cardTimenumericUpDown";
            this.cardTimenumericUpDown.Size = new Size(0x39, 20);
            this.cardTimenumericUpDown.TabIndex = 2;
            this.cardTimenumericUpDown.Value = new decimal(new int[] { 0x30, 0, 0, 0 });
            this.label5.AutoSize = true;
            this.label5.Location = new Point(270, 0x15);
            this.label5.Name = "label5";
            this.label5.Size = new Size(30, 13);
            this.label5.TabIndex = 0;
            this.label5.Text = "часа";
            this.portNumericUpDown.Enabled = false;
            this.portNumericUpDown.Location = new Point(0x66, 0x5d);
            this.portNumericUpDown.Maximum = new decimal(new int[] { 0xffff, 0, 0, 0 });
            this.portNumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.portNumericUpDown.Name = "portNumericUpDown";
            this.portNumericUpDown.Size = new Size(100, 20);
            this.portNumericUpDown.TabIndex = 8;
            this.portNumericUpDown.Value = new decimal(new int[] { 0x1f90, 0, 0, 0 });
            this.usecheckBox.AutoSize = true;
            this.usecheckBox.Location = new Point(10, 0x27);
            this.usecheckBox.Name = "usecheckBox";
            this.usecheckBox.Size = new Size(0x115, 0x11);
            this.usecheckBox.TabIndex = 7;
            this.usecheckBox.Text = "Использовать Proxy для подключения к камерам";
            this.usecheckBox.UseVisualStyleBackColor = true;
            this.usecheckBox.CheckedChanged += new EventHandler(this.usecheckBox_CheckedChanged);
            this.label6.AutoSize = true;
            this.label6.Location = new Point(0x1d, 0x60);
            this.label6.Name = "label6";
            this.label6.Size = new Size(0x23, 13);
            this.label6.TabIndex = 5;
            this.label6.Text = "Порт:";
            this.IPtextBox.Enabled = false;
            this.IPtextBox.Location = new Point(0x66, 0x43);
            this.IPtextBox.Name = "IPtextBox";
            this.IPtextBox.Size = new Size(100, 20);
            this.IPtextBox.TabIndex = 6;
            this.label7.AutoSize = true;
            this.label7.Location = new Point(0x1d, 70);
            this.label7.Name = "label7";
            this.label7.Size = new Size(0x35, 13);
            this.label7.TabIndex = 4;
            this.label7.Text = "IP-адрес:";
            this.saveButton.Location = new Point(0x44, 0x191);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new Size(0x4b, 0x17);
            this.saveButton.TabIndex = 9;
            this.saveButton.Text = "Сохранить";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new EventHandler(this.saveButton_Click);
            this.closeButton.Location = new Point(180, 0x191);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new Size(0x4b, 0x17);
            this.closeButton.TabIndex = 10;
            this.closeButton.Text = "Закрыть";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new EventHandler(this.closeButton_Click);
            this.camsgroupBox.Controls.Add(this.showKrugcheckBox);
            this.camsgroupBox.Controls.Add(this.portNumericUpDown);
            this.camsgroupBox.Controls.Add(this.label7);
            this.camsgroupBox.Controls.Add(this.IPtextBox);
            this.camsgroupBox.Controls.Add(this.usecheckBox);
            this.camsgroupBox.Controls.Add(this.label6);
            this.camsgroupBox.Location = new Point(5, 92);
            this.camsgroupBox.Name = "camsgroupBox";
            this.camsgroupBox.Size = new Size(0x14f, 0x7d);
            this.camsgroupBox.TabIndex = 11;
            this.camsgroupBox.TabStop = false;
            this.camsgroupBox.Text = "Настройки камер";
            this.useCamscheckBox.AutoSize = true;
            this.useCamscheckBox.Checked = true;
            this.useCamscheckBox.CheckState = CheckState.Checked;
            this.useCamscheckBox.Location = new Point(15, 0x45);
            this.useCamscheckBox.Name = "useCamscheckBox";
            this.useCamscheckBox.Size = new Size(0x84, 0x11);
            this.useCamscheckBox.TabIndex = 12;
            this.useCamscheckBox.Text = "Показывать камеры";
            this.useCamscheckBox.UseVisualStyleBackColor = true;
            this.useCamscheckBox.CheckedChanged += new EventHandler(this.useCamscheckBox_CheckedChanged);
            this.cardsgroupBox.Controls.Add(this.showCardTextcheckBox);
            this.cardsgroupBox.Controls.Add(this.showCardWindowcheckBox);
            this.cardsgroupBox.Controls.Add(this.cardTimenumericUpDown);
            this.cardsgroupBox.Controls.Add(this.label3);
            this.cardsgroupBox.Controls.Add(this.label5);
            this.cardsgroupBox.Location = new Point(5, 0xf6);
            this.cardsgroupBox.Name = "cardsgroupBox";
            this.cardsgroupBox.Size = new Size(0x14f, 0x65);
            this.cardsgroupBox.TabIndex = 13;
            this.cardsgroupBox.TabStop = false;
            this.cardsgroupBox.Text = "Настройки событий";
            this.useCardscheckBox.AutoSize = true;
            this.useCardscheckBox.Checked = true;
            this.useCardscheckBox.CheckState = CheckState.Checked;
            this.useCardscheckBox.Location = new Point(15, 0xdf);
            this.useCardscheckBox.Name = "useCardscheckBox";
            this.useCardscheckBox.Size = new Size(0x87, 0x11);
            this.useCardscheckBox.TabIndex = 14;
            this.useCardscheckBox.Text = "Показывать события";
            this.useCardscheckBox.UseVisualStyleBackColor = true;
            this.useCardscheckBox.CheckedChanged += new EventHandler(this.useCardscheckBox_CheckedChanged);
            this.useObjscheckBox.AutoSize = true;
            this.useObjscheckBox.Checked = true;
            this.useObjscheckBox.CheckState = CheckState.Checked;
            this.useObjscheckBox.Location = new Point(0x16, 0x16f);
            this.useObjscheckBox.Name = "useObjscheckBox";
            this.useObjscheckBox.Size = new Size(0x88, 0x11);
            this.useObjscheckBox.TabIndex = 14;
            this.useObjscheckBox.Text = "Показывать объекты";
            this.useObjscheckBox.UseVisualStyleBackColor = true;
            this.showCardWindowcheckBox.AutoSize = true;
            this.showCardWindowcheckBox.Checked = true;
            this.showCardWindowcheckBox.CheckState = CheckState.Checked;
            this.showCardWindowcheckBox.Location = new Point(14, 0x33);
            this.showCardWindowcheckBox.Name = "showCardWindowcheckBox";
            this.showCardWindowcheckBox.Size = new Size(0xe4, 0x11);
            this.showCardWindowcheckBox.TabIndex = 15;
            this.showCardWindowcheckBox.Text = "Всплывающее окно для новых событий";
            this.showCardWindowcheckBox.UseVisualStyleBackColor = true;
            this.showCardTextcheckBox.AutoSize = true;
            this.showCardTextcheckBox.Location = new Point(14, 0x4a);
            this.showCardTextcheckBox.Name = "showCardTextcheckBox";
            this.showCardTextcheckBox.Size = new Size(180, 0x11);
            this.showCardTextcheckBox.TabIndex = 15;
            this.showCardTextcheckBox.Text = "Отображать подписи на карте";
            this.showCardTextcheckBox.UseVisualStyleBackColor = true;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x15a, 0x1b4);
            base.Controls.Add(this.useObjscheckBox);
            base.Controls.Add(this.useCardscheckBox);
            base.Controls.Add(this.cardsgroupBox);
            base.Controls.Add(this.useCamscheckBox);
            base.Controls.Add(this.camsgroupBox);
            base.Controls.Add(this.closeButton);
            base.Controls.Add(this.saveButton);
            base.Controls.Add(this.minScalenumericUpDown);
            base.Controls.Add(this.maxScalenumericUpDown);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.label1);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.Name = "fmTelriNixOptionsForm";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Настройки";
            base.Load += new EventHandler(this.fmTelriNixOptionsForm_Load);
            this.maxScalenumericUpDown.EndInit();
            this.minScalenumericUpDown.EndInit();
            this.cardTimenumericUpDown.EndInit();
            this.portNumericUpDown.EndInit();
            this.camsgroupBox.ResumeLayout(false);
            this.camsgroupBox.PerformLayout();
            this.cardsgroupBox.ResumeLayout(false);
            this.cardsgroupBox.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
