using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZenlaTor
{
    /// <summary>
    /// Выбор одной из открытых карт (окна карт главного окна, как в MainForm.getCurrentMap).
    /// </summary>
    public class OpenedMapsForm : Form
    {
        private ListBox MapsListBox;
        private Button OkButton;
        private Button CancelButton1;
        private MainForm mainForm;

        public OpenedMapsForm(MainForm main)
        {
            this.InitializeComponent();
            mainForm = main;
            // Only these four map window types are offered. The exact type is compared, so other
            // MDI children and subclasses of these forms are left out.
            foreach (Form f in mainForm.MdiChildren)
                if (f.GetType() == typeof(GMForm) ||
                    f.GetType() == typeof(GMO_Form) ||
                    f.GetType() == typeof(WinGISForm) ||
                    f.GetType() == typeof(IngitForm))
                {
                    MapsListBox.Items.Add(new MapItem(f));
                }
            // The active map window is offered first.
            for (int i = 0; i < MapsListBox.Items.Count; i++)
                if (((MapItem)MapsListBox.Items[i]).form == mainForm.ActiveMdiChild) MapsListBox.SelectedIndex = i;
            // With no active map window, the first entry is preselected so OK returns a map. An
            // empty list keeps no selection.
            if (MapsListBox.SelectedIndex < 0 && MapsListBox.Items.Count > 0) MapsListBox.SelectedIndex = 0;
            // An empty list leaves OK disabled, so the dialog can only be cancelled.
            OkButton.Enabled = MapsListBox.Items.Count > 0;
        }

        /// <summary>
        /// List entry; the list shows the window's caption through ToString.
        /// </summary>
        class MapItem
        {
            public Form form;
            public MapItem(Form f) { form = f; }
            public override string ToString() { return form.Text; }
        }

        /// <summary>
        /// Выбранное окно карты или null.
        /// </summary>
        public Form getSelectedForm()
        {
            if (MapsListBox.SelectedItem == null) return null;
            return ((MapItem)MapsListBox.SelectedItem).form;
        }

        private void MapsListBox_DoubleClick(object sender, EventArgs e)
        {
            // A double-click with nothing selected leaves the dialog open.
            if (MapsListBox.SelectedItem == null) return;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void InitializeComponent()
        {
            this.MapsListBox = new ListBox();
            this.OkButton = new Button();
            this.CancelButton1 = new Button();
            this.SuspendLayout();
            // 
            // MapsListBox
            // 
            this.MapsListBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.MapsListBox.Location = new Point(12, 12);
            this.MapsListBox.Name = "MapsListBox";
            this.MapsListBox.Size = new Size(260, 160);
            this.MapsListBox.DoubleClick += new EventHandler(this.MapsListBox_DoubleClick);
            // 
            // OkButton
            // 
            this.OkButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.OkButton.DialogResult = DialogResult.OK;
            this.OkButton.Location = new Point(116, 182);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new Size(75, 23);
            this.OkButton.Text = "OK";
            // 
            // CancelButton1
            // 
            this.CancelButton1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.CancelButton1.DialogResult = DialogResult.Cancel;
            this.CancelButton1.Location = new Point(197, 182);
            this.CancelButton1.Name = "CancelButton1";
            this.CancelButton1.Size = new Size(75, 23);
            this.CancelButton1.Text = "Отмена";
            // 
            // OpenedMapsForm
            // 
            this.AcceptButton = this.OkButton;
            this.CancelButton = this.CancelButton1;
            this.ClientSize = new Size(284, 217);
            this.Controls.Add(this.MapsListBox);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.CancelButton1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OpenedMapsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Выбор карты";
            this.ResumeLayout(false);
        }
    }
}
