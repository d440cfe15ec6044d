/*
 * Edits the layers of a WinGIS map window. The tree holds layer names in each node's Tag.
 * Selecting a node loads that layer's LayerParameters into the controls, and leaving it writes
 * them back. BeforeSelect saves before AfterSelect shows the next layer, so the layer field always
 * matches what the controls display. Add, Up, Down, Apply and Close save first. Delete does not
 * save, and after Add or Delete the controls are cleared. Every save calls the map window's
 * extents handler, so the changes appear at once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AxMapWinGIS;

namespace ZenlaTor
{
    /// <summary>
    /// Слои карты WinGIS: добавление, удаление, порядок и параметры отображения выбранного слоя
    /// (видимость и подписи по масштабу, цвета, толщина линии, шрифт).
    /// </summary>
    public class LayersOptionsForm : Form
    {
        private AxMap map;
        private WinGISForm mapForm;
        /// <summary>
        /// This is the layer the controls belong to; while it is null, saveLayer does nothing and
        /// the parameter group is disabled.
        /// </summary>
        private WinGisLayerClass layer;

        private TreeView LayersTreeView;
        private Button AddButton, DeleteButton, UpButton, DownButton, ApplyButton, CloseButton;
        private GroupBox ParamsGroupBox;
        private CheckBox VisibleCheckBox, LabelVisibleCheckBox;
        private NumericUpDown MinScaleNumeric, MaxScaleNumeric, MinLabelScaleNumeric, MaxLabelScaleNumeric;
        private NumericUpDown LabelColumnNumeric, LineWidthNumeric, FontSizeNumeric;
        private Button FillColorButton, LineColorButton, TextColorButton;
        private ColorDialog colorDialog1;

        public LayersOptionsForm(ref AxMap MainMap, WinGISForm form)
        {
            this.InitializeComponent();
            map = MainMap;
            mapForm = form;
            WinGISClass.FillLayersTree(mapForm, LayersTreeView);
            // No layer is selected yet, so the group starts disabled.
            showLayer(null);
        }

        /// <summary>
        /// Shows the parameters of the layer (none: the group is disabled).
        /// </summary>
        private void showLayer(WinGisLayerClass l)
        {
            layer = l;
            ParamsGroupBox.Enabled = l != null;
            if (l == null) return;
            LayerParameters p = l.LayerParams;
            VisibleCheckBox.Checked = p.Visible;
            // NumericUpDown throws when Value exceeds Maximum, so values are clamped. A stored
            // 500000000 shows as 100000000, and a later save writes 100000000 back.
            MinScaleNumeric.Value = (decimal)Math.Min(p.MinScaleVisible, (double)MinScaleNumeric.Maximum);
            MaxScaleNumeric.Value = (decimal)Math.Min(p.MaxScaleVisible, (double)MaxScaleNumeric.Maximum);
            LabelVisibleCheckBox.Checked = p.LabelVisible;
            MinLabelScaleNumeric.Value = (decimal)Math.Min(p.MinLabelScaleVisible, (double)MinLabelScaleNumeric.Maximum);
            MaxLabelScaleNumeric.Value = (decimal)Math.Min(p.MaxLabelScaleVisible, (double)MaxLabelScaleNumeric.Maximum);
            // These three are not clamped, so stored values must lie within -1..1000, 0..20 and
            // 1..72.
            LabelColumnNumeric.Value = p.LabelColumn;
            LineWidthNumeric.Value = (decimal)p.lineWidth;
            FontSizeNumeric.Value = (decimal)p.fontSize;
            FillColorButton.BackColor = p.fillColor;
            LineColorButton.BackColor = p.lineStokeColor;
            TextColorButton.BackColor = p.textColor;
        }

        private void saveLayer()
        {
            if (layer == null) return;
            LayerParameters p = layer.LayerParams;
            p.Visible = VisibleCheckBox.Checked;
            p.MinScaleVisible = (double)MinScaleNumeric.Value;
            p.MaxScaleVisible = (double)MaxScaleNumeric.Value;
            p.LabelVisible = LabelVisibleCheckBox.Checked;
            p.MinLabelScaleVisible = (double)MinLabelScaleNumeric.Value;
            p.MaxLabelScaleVisible = (double)MaxLabelScaleNumeric.Value;
            p.LabelColumn = (int)LabelColumnNumeric.Value;
            p.lineWidth = (float)LineWidthNumeric.Value;
            p.fontSize = (float)FontSizeNumeric.Value;
            p.fillColor = FillColorButton.BackColor;
            p.lineStokeColor = LineColorButton.BackColor;
            // The outline colour and the stroke colour both take the line button's colour.
            p.lineOutlineColor = LineColorButton.BackColor;
            p.textColor = TextColorButton.BackColor;
            // Visibility by scale is applied by the map window on every change of the view.
            mapForm.MainMap_ExtentsChanged(map, EventArgs.Empty);
        }

        private void LayersTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            string name = (string)e.Node.Tag;
            // A tag not found in MapLayers gives null, which clears and disables the group.
            showLayer(mapForm.CurrentMap.MapLayers.ContainsKey(name) ? (WinGisLayerClass)mapForm.CurrentMap.MapLayers[name] : null);
        }

        private void LayersTreeView_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            // Saving here writes the edits into the old layer before AfterSelect replaces the
            // field.
            saveLayer();
        }

        private void AddButton_Click(object sender, EventArgs e)
        {
            saveLayer();
            MapsPattern.LoadLayerFromFile(mapForm, LayersTreeView);
            // Clearing the field stops a later save from writing into a layer that is no longer
            // shown.
            showLayer(null);
        }

        private void DeleteButton_Click(object sender, EventArgs e)
        {
            // Delete does not save first; the following showLayer(null) keeps saveLayer from
            // touching the removed layer.
            MapsPattern.DeleteLayer(mapForm, LayersTreeView);
            showLayer(null);
        }

        private void UpButton_Click(object sender, EventArgs e)
        {
            saveLayer();
            MapsPattern.MoveUpLayer(mapForm, LayersTreeView);
        }

        private void DownButton_Click(object sender, EventArgs e)
        {
            saveLayer();
            MapsPattern.MoveDownLayer(mapForm, LayersTreeView);
        }

        private void ApplyButton_Click(object sender, EventArgs e)
        {
            saveLayer();
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            saveLayer();
            Close();
        }

        private void ColorButton_Click(object sender, EventArgs e)
        {
            // All three colour buttons share this handler. Each button's BackColor holds its
            // colour until saveLayer reads it, and cancelling the dialog leaves it unchanged.
            colorDialog1.Color = ((Button)sender).BackColor;
            if (colorDialog1.ShowDialog(this) == DialogResult.OK) ((Button)sender).BackColor = colorDialog1.Color;
        }

        /// <summary>
        /// Minimum stays at the default 0 unless the caller changes it afterwards.
        /// </summary>
        private static NumericUpDown Numeric(decimal max, int decimals)
        {
            NumericUpDown n = new NumericUpDown();
            n.Maximum = max;
            n.DecimalPlaces = decimals;
            n.Width = 90;
            return n;
        }

        /// <summary>
        /// The four tree buttons form a 2×2 grid, with column i % 2 and row i / 2; e.g. i = 3 lands
        /// at (114, 345). Each label sits 3 pixels below the top of its control.
        /// </summary>
        private void InitializeComponent()
        {
            this.LayersTreeView = new TreeView();
            this.AddButton = new Button();
            this.DeleteButton = new Button();
            this.UpButton = new Button();
            this.DownButton = new Button();
            this.ApplyButton = new Button();
            this.CloseButton = new Button();
            this.ParamsGroupBox = new GroupBox();
            this.VisibleCheckBox = new CheckBox();
            this.LabelVisibleCheckBox = new CheckBox();
            this.MinScaleNumeric = Numeric(100000000, 0);
            this.MaxScaleNumeric = Numeric(100000000, 0);
            this.MinLabelScaleNumeric = Numeric(100000000, 0);
            this.MaxLabelScaleNumeric = Numeric(100000000, 0);
            this.LabelColumnNumeric = Numeric(1000, 0);
            this.LabelColumnNumeric.Minimum = -1;
            this.LineWidthNumeric = Numeric(20, 1);
            this.FontSizeNumeric = Numeric(72, 1);
            this.FontSizeNumeric.Minimum = 1;
            this.FillColorButton = new Button();
            this.LineColorButton = new Button();
            this.TextColorButton = new Button();
            this.colorDialog1 = new ColorDialog();
            this.SuspendLayout();
            // 
            // LayersTreeView
            // 
            this.LayersTreeView.HideSelection = false;
            this.LayersTreeView.Location = new Point(12, 12);
            this.LayersTreeView.Name = "LayersTreeView";
            this.LayersTreeView.Size = new Size(200, 300);
            this.LayersTreeView.BeforeSelect += new TreeViewCancelEventHandler(this.LayersTreeView_BeforeSelect);
            this.LayersTreeView.AfterSelect += new TreeViewEventHandler(this.LayersTreeView_AfterSelect);
            // 
            // buttons under the tree
            // 
            Button[] tb = { AddButton, DeleteButton, UpButton, DownButton };
            string[] tt = { "Добавить", "Удалить", "Выше", "Ниже" };
            EventHandler[] th = { AddButton_Click, DeleteButton_Click, UpButton_Click, DownButton_Click };
            for (int i = 0; i < tb.Length; i++)
            {
                tb[i].Location = new Point(12 + (i % 2) * 102, 318 + (i / 2) * 27);
                tb[i].Size = new Size(98, 23);
                tb[i].Text = tt[i];
                tb[i].Click += th[i];
                this.Controls.Add(tb[i]);
            }
            this.AddButton.Name = "AddButton";
            this.DeleteButton.Name = "DeleteButton";
            this.UpButton.Name = "UpButton";
            this.DownButton.Name = "DownButton";
            // 
            // ParamsGroupBox
            // 
            this.ParamsGroupBox.Location = new Point(224, 12);
            this.ParamsGroupBox.Name = "ParamsGroupBox";
            this.ParamsGroupBox.Size = new Size(300, 329);
            this.ParamsGroupBox.Text = "Параметры слоя";
            this.VisibleCheckBox.Text = "Показывать слой";
            this.VisibleCheckBox.Location = new Point(10, 20);
            this.VisibleCheckBox.Width = 200;
            this.LabelVisibleCheckBox.Text = "Показывать подписи";
            this.LabelVisibleCheckBox.Location = new Point(10, 100);
            this.LabelVisibleCheckBox.Width = 200;
            this.ParamsGroupBox.Controls.Add(this.VisibleCheckBox);
            this.ParamsGroupBox.Controls.Add(this.LabelVisibleCheckBox);
            object[,] rows = {
                { "Масштаб от, м/см", MinScaleNumeric, 46 }, { "Масштаб до, м/см", MaxScaleNumeric, 72 },
                { "Подписи от, м/см", MinLabelScaleNumeric, 126 }, { "Подписи до, м/см", MaxLabelScaleNumeric, 152 },
                { "Поле подписи", LabelColumnNumeric, 178 }, { "Толщина линии", LineWidthNumeric, 204 },
                { "Размер шрифта", FontSizeNumeric, 230 } };
            for (int i = 0; i < rows.GetLength(0); i++)
            {
                Label l = new Label();
                l.Text = (string)rows[i, 0];
                l.Location = new Point(10, (int)rows[i, 2] + 3);
                l.Width = 150;
                Control c = (Control)rows[i, 1];
                c.Location = new Point(170, (int)rows[i, 2]);
                this.ParamsGroupBox.Controls.Add(l);
                this.ParamsGroupBox.Controls.Add(c);
            }
            Button[] cb = { FillColorButton, LineColorButton, TextColorButton };
            string[] ct = { "Заливка", "Линия", "Текст" };
            for (int i = 0; i < cb.Length; i++)
            {
                cb[i].Location = new Point(10 + i * 95, 262);
                cb[i].Size = new Size(90, 23);
                cb[i].Text = ct[i];
                cb[i].Click += new EventHandler(this.ColorButton_Click);
                this.ParamsGroupBox.Controls.Add(cb[i]);
            }
            this.FillColorButton.Name = "FillColorButton";
            this.LineColorButton.Name = "LineColorButton";
            this.TextColorButton.Name = "TextColorButton";
            // 
            // ApplyButton, CloseButton
            // 
            this.ApplyButton.Location = new Point(368, 350);
            this.ApplyButton.Name = "ApplyButton";
            this.ApplyButton.Size = new Size(75, 23);
            this.ApplyButton.Text = "Применить";
            this.ApplyButton.Click += new EventHandler(this.ApplyButton_Click);
            this.CloseButton.Location = new Point(449, 350);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new Size(75, 23);
            this.CloseButton.Text = "Закрыть";
            this.CloseButton.Click += new EventHandler(this.CloseButton_Click);
            // 
            // LayersOptionsForm
            // 
            this.ClientSize = new Size(536, 385);
            this.Controls.Add(this.LayersTreeView);
            this.Controls.Add(this.ParamsGroupBox);
            this.Controls.Add(this.ApplyButton);
            this.Controls.Add(this.CloseButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LayersOptionsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Слои карты";
            this.ResumeLayout(false);
        }
    }
}
