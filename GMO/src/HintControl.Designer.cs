using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using PopupControl;

namespace GMO
{
    class HintControl : System.Windows.Forms.UserControl
    {

        internal System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Timer HiderTimer;
        private List<TreeNode> NodesCar;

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

        #region Код, автоматически созданный конструктором компонентов

        /// <summary>
        /// Обязательный метод для поддержки конструктора - не изменяйте
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HintControl));
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.HiderTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // treeView1
            // 
            this.treeView1.BackColor = System.Drawing.SystemColors.Control;
            this.treeView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.ImageIndex = 0;
            this.treeView1.ImageList = this.imageList1;
            this.treeView1.Indent = 11;
            this.treeView1.ItemHeight = 18;
            this.treeView1.Location = new System.Drawing.Point(0, 0);
            this.treeView1.MaximumSize = new System.Drawing.Size(280, 320);
            this.treeView1.Name = "treeView1";
            this.treeView1.SelectedImageIndex = 0;
            this.treeView1.ShowNodeToolTips = true;
            this.treeView1.Size = new System.Drawing.Size(148, 148);
            this.treeView1.TabIndex = 1;
            this.treeView1.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterExpand);
            this.treeView1.MouseEnter += new System.EventHandler(this.treeView1_MouseEnter);
            this.treeView1.MouseLeave += new System.EventHandler(this.treeView1_MouseLeave);
            this.treeView1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.treeView1_MouseMove);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "free.png");
            this.imageList1.Images.SetKeyName(1, "no_signal.png");
            this.imageList1.Images.SetKeyName(2, "norm.png");
            this.imageList1.Images.SetKeyName(3, "alarm.png");
            this.imageList1.Images.SetKeyName(4, "yellow.png");
            this.imageList1.Images.SetKeyName(5, "orange.png");
            this.imageList1.Images.SetKeyName(6, "blue.png");
            this.imageList1.Images.SetKeyName(7, "route_report.png");
            this.imageList1.Images.SetKeyName(8, "user_points.png");
            this.imageList1.Images.SetKeyName(9, "zone.png");
            this.imageList1.Images.SetKeyName(10, "1267266849_wheel.png");
            this.imageList1.Images.SetKeyName(11, "flag.png");
            this.imageList1.Images.SetKeyName(12, "parking.png");
            this.imageList1.Images.SetKeyName(13, "parking_report.png");
            this.imageList1.Images.SetKeyName(14, "route.png");
            this.imageList1.Images.SetKeyName(15, "route_new.png");
            this.imageList1.Images.SetKeyName(16, "track.png");
            this.imageList1.Images.SetKeyName(17, "home.png");
            this.imageList1.Images.SetKeyName(18, "speed.png");
            this.imageList1.Images.SetKeyName(19, "ruler.png");
            this.imageList1.Images.SetKeyName(20, "satellite.png");
            this.imageList1.Images.SetKeyName(21, "alert.png");
            this.imageList1.Images.SetKeyName(22, "disks-black.png");
            this.imageList1.Images.SetKeyName(23, "rss.png");
            this.imageList1.Images.SetKeyName(24, "date_next.png");
            this.imageList1.Images.SetKeyName(25, "date_time.png");
            this.imageList1.Images.SetKeyName(26, "xclock.png");
            this.imageList1.Images.SetKeyName(27, "list.ico");
            this.imageList1.Images.SetKeyName(28, "zone_no.png");
            // 
            // HiderTimer
            // 
            this.HiderTimer.Interval = 1000;
            this.HiderTimer.Tick += new System.EventHandler(this.HiderTimer_Tick);
            // 
            // HintControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.treeView1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.MaximumSize = new System.Drawing.Size(280, 320);
            this.Name = "HintControl";
            this.Size = new System.Drawing.Size(148, 148);
            this.MouseLeave += new System.EventHandler(this.HintControl_MouseLeave);
            this.ResumeLayout(false);

        }
        #endregion

        System.ComponentModel.IContainer components = null;
        internal Popup host = null;
        internal List<mapObject> objects = new List<mapObject>();
        internal List<Car> cars = new List<Car>();
        internal List<TrackPoint> Tpoints = new List<TrackPoint>();
        private int hash = 0;
        private Rectangle rect = new Rectangle(0, 0, 0, 0);

        public bool mousein = false;

        internal HintControl()
        {
            InitializeComponent();
            this.ResizeRedraw = true;
            this.DoubleBuffered = true;
        }

        internal void HintShow()
        {
           try 
            { 
                if (hash == getH()) return;

            treeView1.BeginUpdate();
            treeView1.Nodes.Clear();

            NodesCar = new List<TreeNode>();

            //пошли считать размеры
            int w = 12;
            int h = 0;
            Graphics g;

            //Для начала - объекты
            TreeNode np, nch, nn;
            foreach (TrackPoint s in Tpoints)
            {
                np = null;
                foreach (TreeNode n in NodesCar)
                {
                    nch = (TreeNode)n;
                    if (((long)nch.Tag) == s.car.obj.Uid) np = nch;
                }
                nn = null;
                if (s.StopUnit != null)
                {
                    if (s==s.StopUnit.StopPoints[0]) nn = s.StopUnit.getTreeNode();
                    else {
                        if (s.Location.X!=s.StopUnit.StopPoints[0].Location.X 
                            || s.Location.Y != s.StopUnit.StopPoints[0].Location.Y) 
                            nn = s.getTreeNode();
                    }
                }
                else nn = s.getTreeNode();
                if (nn != null)
                {
                    if (np == null)
                    {
                        np = new TreeNode("Объект: " + s.car.obj.Name);
                        np.Tag = s.car.obj.Uid;
                        NodesCar.Add(np);
                    }
                    np.Nodes.Add(nn);
                }
            }
            //Теперь машинки
            foreach (Car s in cars)
            {
                nn = s.getTreeNode();
                np = null;
                foreach (TreeNode n in NodesCar)
                {
                    nch = (TreeNode)n;
                    if (((long)nch.Tag) == s.obj.Uid) np = nch;
                }
                if (np!=null) { np.Text = "Точки движения под курсором:"; 
                    np.ImageKey = "route.png"; np.SelectedImageKey = "route.png"; 
                    nn.Nodes.Add(np); if (np.Nodes.Count == 1) np.Expand(); NodesCar.Remove(np); 
                }
                treeView1.Nodes.Add(nn);
                if (cars.Count == 1) nn.Expand();
            }

            foreach (TreeNode n in NodesCar)
            {
                nch = (TreeNode)n;
                nch.ImageKey = "route.png"; nch.SelectedImageKey = "route.png"; 
                treeView1.Nodes.Add(nch);
                if (NodesCar.Count == 1) nch.Expand();
                if (nch.Nodes.Count == 1) nch.Nodes[0].Expand();
            }

            //И на последок - остальные объекты
            foreach (mapObject s in objects)
            {
                nn = s.getTreeNode();
                if (nn != null)
                {
                    treeView1.Nodes.Add(nn);
                }
                else
                {
                    if (s.ToString() == "GMO.GMO_UserPoint")
                    {
                        treeView1.Nodes.Add("", s.getHint(), "flag.png", "flag.png");
                    }

                }
            }

            //И только от корня - пересчитаем размеры хинта
            g = treeView1.CreateGraphics();
            foreach (TreeNode tn in treeView1.Nodes)
            {
                int t = (int)g.MeasureString(tn.Text, treeView1.Font).Width;
                if (w < tn.Bounds.X + t) w = tn.Bounds.X + t;
                h += 18;
                if (tn.IsExpanded)
                {
                    foreach (TreeNode tn2 in tn.Nodes)
                    {
                        int t2 = (int)g.MeasureString(tn2.Text, treeView1.Font).Width;
                        if (w < tn2.Bounds.X + t2) w = tn2.Bounds.X + t2;
                        h += 18;
                        if (tn2.IsExpanded)
                        {
                            foreach (TreeNode tn3 in tn2.Nodes)
                            {
                                int t3 = (int)g.MeasureString(tn3.Text, treeView1.Font).Width;
                                if (w < tn3.Bounds.X + t3) w = tn3.Bounds.X + t3;
                                h += 18;
                                if (tn3.IsExpanded)
                                {
                                    foreach (TreeNode tn4 in tn3.Nodes)
                                    {
                                        int t4 = (int)g.MeasureString(tn4.Text, treeView1.Font).Width;
                                        if (w < tn4.Bounds.X + t4) w = tn4.Bounds.X + t4;
                                        h += 18;
                                    }
                                }
                            }
                        }
                    }
                }

            }
            if (w + 20 > 280)
            {
                host.Width = 280;
                h += 20;
            }
            else
                host.Width = w + 20;
            if (h + 20 > 320)
            {
                host.Height = 320;
            }
            else
                host.Height = h + 20;

            hash = getH();
            treeView1.EndUpdate();
        }
        catch (Exception e)
        {
            logg.errorr("HintShow", e);
            treeView1.EndUpdate();
        }
        }
        //Generate hash
        private int getH()
        {
            int h = 0;
            mapObject m;

            foreach (mapObject o in objects)
            {
                m = (mapObject)o;
                h ^= m.GetHashCode();
            }
            foreach (Car o in cars)
            {
                m = (mapObject)o;
                h ^= m.GetHashCode();
            }
            foreach (TrackPoint o in Tpoints)
            {
                m = (mapObject)o;
                h ^= m.GetHashCode();
            }
            return h;
        }


        private void treeView1_AfterExpand(object sender, TreeViewEventArgs e)
        {
            int w = 12;
            int h = 0;
            Graphics g = treeView1.CreateGraphics();
            foreach (TreeNode tn in treeView1.Nodes)
            {
                int t = (int)g.MeasureString(tn.Text, treeView1.Font).Width;
                if (w < tn.Bounds.X + t) w = tn.Bounds.X + t;
                h += 18;
                if (tn.IsExpanded)
                {
                    foreach (TreeNode tn2 in tn.Nodes)
                    {
                        int t2 = (int)g.MeasureString(tn2.Text, treeView1.Font).Width;
                        if (w < tn2.Bounds.X + t2) w = tn2.Bounds.X + t2;
                        h += 18;
                        if (tn2.IsExpanded)
                        {
                            foreach (TreeNode tn3 in tn2.Nodes)
                            {
                                int t3 = (int)g.MeasureString(tn3.Text, treeView1.Font).Width;
                                if (w < tn3.Bounds.X + t3) w = tn3.Bounds.X + t3;
                                h += 18;
                                if (tn3.IsExpanded)
                                {
                                    foreach (TreeNode tn4 in tn3.Nodes)
                                    {
                                        int t4 = (int)g.MeasureString(tn4.Text, treeView1.Font).Width;
                                        if (w < tn4.Bounds.X + t4) w = tn4.Bounds.X + t4;
                                        h += 18;
                                    }
                                }
                            }
                        }
                    }
                }

            }
            if (w + 20 > 280)
            {
                host.Width = 280;
                h += 20;
            }
            else
                host.Width = w + 20;
            if (h + 20 > 320)
            {
                host.Height = 320;
            }
            else
                host.Height = h + 20;
        }
        
        private void treeView1_MouseLeave(object sender, EventArgs e)
        {
            HiderTimer.Interval = 1000;
            HiderTimer.Start();
        }

        private void treeView1_MouseEnter(object sender, EventArgs e)
        {
            mousein = true;
        }

        private void HintControl_MouseLeave(object sender, EventArgs e)
        {
            HiderTimer.Interval = 100;
            HiderTimer.Start();
        }

        internal void Hider500()
        {
            HiderTimer.Interval = 500;
            HiderTimer.Start();
        }

        private void treeView1_MouseMove(object sender, MouseEventArgs e)
        {
            HiderTimer.Stop();
        }

        private void HiderTimer_Tick(object sender, EventArgs e)
        {
            //Хинт видим - закроем его аккуратно
            try
            {
                if (RectangleToScreen(new Rectangle(new Point(0, 0), this.Size))
                    .Contains(System.Windows.Forms.Cursor.Position))
                { HiderTimer.Interval = 1000; return; } //курсор в хинте - не закрываем
            }
            catch
            {
            }
            HiderTimer.Stop();
            host.Close();
            mousein = false;
        }
    }
}
