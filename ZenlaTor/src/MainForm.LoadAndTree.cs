/*
 * Sets the main window up at start-up from marker and config files beside the executable, then
 * keeps the object tree and info grids in step with the loaded groups and objects. The load
 * handler applies its steps in a fixed order: optional panel mode, menu visibility, icons,
 * branding text, the serialized settings, reopening saved maps and finally connecting. The closing
 * handler writes the settings back, including the titles of open map windows that the next start
 * reopens. Tree filling, status refresh and check handling all work from the shared AllGroups,
 * UserLoginInfo and per-object ShowOnMap state, and both tree methods re-run themselves on the UI
 * thread when called from another thread.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace ZenlaTor
{
    public partial class MainForm : Form
    {
        
        /// <summary>
        /// Each stage writes a "start X" line and a matching "start X ok" line to load.log. A
        /// missing "ok" line shows the stage where loading stopped. Most stages swallow their own
        /// errors, so a bad file skips that stage and loading goes on.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            string[] l;
            // The marker file turns the extra panel mode on; its contents, read below, only tune
            // that mode.
            if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + "\\telrinix.cfg"))
            {
                this.telriNixPanel.Visible = true;
                isTelriNix = true;
                this.toolStripButton15.Visible = true;
                this.toolStripButton16.Visible = true;
                this.telriNixToolStripMenuItem.Visible = true;
                // Both handlers are called directly so that the button action and one timer pass
                // run once at start-up, before any click or tick.
                this.toolStripButton7_Click(this, new EventArgs());
                this.telriNixTimer_Tick(this, new EventArgs());
                this.telriNixReports.DropDownItems.Clear();
                // Adding an item takes it out of the reports menu, so the items are copied out first.
                ToolStripItem[] reportItems = new ToolStripItem[this.reportsToolStripMenuItem.DropDownItems.Count];
                this.reportsToolStripMenuItem.DropDownItems.CopyTo(reportItems, 0);
                this.telriNixReports.DropDownItems.AddRange(reportItems);


                // These drop-downs open upward and to the right instead of in the default
                // direction.
                this.telriNixMenuButton.DropDownDirection = ToolStripDropDownDirection.AboveRight;
                this.telriNixSearchToolButton.DropDownDirection = ToolStripDropDownDirection.AboveRight;
                this.telriNixAllCamsButton.DropDownDirection = ToolStripDropDownDirection.AboveRight;
                this.telriNixAllEventsButton.DropDownDirection = ToolStripDropDownDirection.AboveRight;


                this.telriNixPanel.Margin = new Padding(0);
                this.telriNixPanel.Padding = new Padding(0);
                // The tool strips take the panel's colour, and most also take its background
                // image, so the bars look like part of the panel.
                this.toolStrip5.BackColor = this.telriNixPanel.BackColor;
                this.toolStrip6.BackColor = this.telriNixPanel.BackColor;
                this.toolStrip7.BackColor = this.telriNixPanel.BackColor;
                this.toolStrip8.BackColor = this.telriNixPanel.BackColor;
                this.toolStrip9.BackColor = this.telriNixPanel.BackColor;
                this.toolStrip5.BackgroundImage = this.telriNixPanel.BackgroundImage;
                this.toolStrip8.BackgroundImage = this.telriNixPanel.BackgroundImage;
                this.toolStrip9.BackgroundImage = this.telriNixPanel.BackgroundImage;
                this.telriNixTimebutton.BackColor = System.Drawing.Color.FromArgb(46, 68, 100);               
                this.telriNixTimebutton.ForeColor = System.Drawing.Color.White;
                try
                {
                    l = System.IO.File.ReadAllLines(System.Windows.Forms.Application.StartupPath + "\\telrinix.cfg");
                    // Keys are matched case-insensitively with Contains, so a key may appear
                    // anywhere on the line. For example, "CARD_HOURS=12" sets the hour value to
                    // 12. A value that Convert rejects, such as "use_cams=yes", throws and ends
                    // the loop, so lines after it are not read while earlier values stay set.
                    foreach (string s1 in l)
                    {
                        if (s1.ToLower().Contains("card_hours=")) telriNixHours = Convert.ToInt32(s1.ToLower().Replace("card_hours=", ""));
                        if (s1.ToLower().Contains("use_cams")) telriNixUseCams = Convert.ToBoolean(s1.Split('=')[1]);
                        if (s1.ToLower().Contains("use_objs")) telriNixUseObjects = Convert.ToBoolean(s1.Split('=')[1]);
                        if (s1.ToLower().Contains("use_cards"))telriNixUseCards = Convert.ToBoolean(s1.Split('=')[1]);
                        if (s1.ToLower().Contains("show_window")) showCardWindow = Convert.ToBoolean(s1.Split('=')[1]);
                    }
                }
                catch
                {
                }
                // This runs after the parse so that it sees the values just read. If the file
                // could not be read, it sees whatever values were set before.
                applyTelriNixConfig();
            }
            else
            {
                // Without the marker, the mode flags are cleared and the panel timer is stopped so
                // that no panel updates run.
                isTelriNix = false;
                telriNixClient = false;
                this.telriNixPanel.Visible = false;
                this.telriNixTimer.Stop();
            }
            if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + "\\svan.cfg"))
            {
                isSVAN = true;
            }
            // The three driver and report menu items are shown only when this marker file exists.
            // Both branches set them, so the result does not depend on the designer defaults.
            if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + "\\elec.cfg")) 
            {
                regDriverJournalToolStripMenuItem.Visible = true;
                fmDriverIdentReportToolStripMenuItem.Visible = true;   
                electroReportsToolStripMenuItem.Visible = true;
            }
            else
            {
                regDriverJournalToolStripMenuItem.Visible = false;
                fmDriverIdentReportToolStripMenuItem.Visible = false;
                electroReportsToolStripMenuItem.Visible = false;
            } 

            // Deleting the log first means each start leaves a log of that run only.
            if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + "\\load.log")) System.IO.File.Delete(System.Windows.Forms.Application.StartupPath + "\\load.log"); 
            System.IO.File.AppendAllText(System.Windows.Forms.Application.StartupPath + "\\load.log", String.Format("[{0}]start load icons\r\n", DateTime.Now));
            try
            {
                // The five icons go into slots 0 to 4 of ic_arr. Because the try wraps the whole
                // loop, the first file that fails to load stops the loop, and the later slots keep
                // their earlier contents.
                for (int j = 0; j < 5; j++)
                {
                    switch (j)
                    {
                        case 0:
                            ic_arr[j] = new System.Drawing.Icon(System.Windows.Forms.Application.StartupPath + "\\icons\\a.ico");
                            break;
                        case 1:
                            ic_arr[j] = new System.Drawing.Icon(System.Windows.Forms.Application.StartupPath + "\\icons\\b.ico");
                            break;
                        case 2:
                            ic_arr[j] = new System.Drawing.Icon(System.Windows.Forms.Application.StartupPath + "\\icons\\c.ico");
                            break;
                        case 3:
                            ic_arr[j] = new System.Drawing.Icon(System.Windows.Forms.Application.StartupPath + "\\icons\\d.ico");
                            break;
                        case 4:
                            ic_arr[j] = new System.Drawing.Icon(System.Windows.Forms.Application.StartupPath + "\\icons\\e.ico");
                            break;
                        
                    }
                }
            }
            catch
            {

            } 

            System.IO.File.AppendAllText(System.Windows.Forms.Application.StartupPath + "\\load.log", String.Format("[{0}]start load icons ok\r\n", DateTime.Now));

            // check integr1c
            if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + "\\integr1c.cfg"))
            {
                отчетПоЗаданиямToolStripMenuItem.Visible = false;  
                fmMozTaskWayToolStripMenuItem.Visible = true;
            }
            else 
            {
                fmMozTaskWayToolStripMenuItem.Visible = false;
            }


            System.IO.File.AppendAllText(System.Windows.Forms.Application.StartupPath + "\\load.log", String.Format("[{0}]start load form icon\r\n", DateTime.Now));
            try
            {
                if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + "\\form_ico.ico"))
                {
                    formIcon = new System.Drawing.Icon(System.Windows.Forms.Application.StartupPath + "\\form_ico.ico");
                    // An icon taller than 32 pixels is loaded again at 16×16. Whatever icon ends
                    // up in formIcon is assigned to the window later, after the branding checks.
                    if (formIcon.Height > 32) formIcon = new System.Drawing.Icon(System.Windows.Forms.Application.StartupPath + "\\form_ico.ico", new System.Drawing.Size(16, 16));
                }
            }
            catch
            {

            }


            System.IO.File.AppendAllText(System.Windows.Forms.Application.StartupPath + "\\load.log", String.Format("[{0}]start load form icon ok\r\n", DateTime.Now));

            System.IO.File.AppendAllText(System.Windows.Forms.Application.StartupPath + "\\load.log", String.Format("[{0}]start fill exe.name\r\n", DateTime.Now));
            try
            {
                // The file is rewritten with the full path of the running executable on each
                // start.
                if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + "\\exe.name")) System.IO.File.Delete(System.Windows.Forms.Application.StartupPath + "\\exe.name");
                System.Diagnostics.Process p = System.Diagnostics.Process.GetCurrentProcess();
                System.IO.File.WriteAllText(System.Windows.Forms.Application.StartupPath + "\\exe.name", p.MainModule.FileName);
            }
            catch
            {

            }
            System.IO.File.AppendAllText(System.Windows.Forms.Application.StartupPath + "\\load.log", String.Format("[{0}]start fill exe.name ok\r\n", DateTime.Now));

            System.IO.File.AppendAllText(System.Windows.Forms.Application.StartupPath + "\\load.log", String.Format("[{0}]start load custo,ize.txt\r\n", DateTime.Now));
            if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + "\\customize.txt"))
            {
                try
                {
                    string[] strarr;
                    // Lines are read with the system default encoding and split on '='. A line
                    // whose key is not listed is ignored. A line with no '=' throws only if its
                    // key is listed, and that ends the loop. A value that itself contains '='
                    // keeps only the part before the second '='.
                    foreach (string s in System.IO.File.ReadAllLines(System.Windows.Forms.Application.StartupPath + "\\customize.txt", Encoding.Default))
                    {
                        strarr = s.Split(new char[] { '=' });
                        switch (strarr[0].ToLower())
                        {
                            case "caption":
                                if (!String.IsNullOrEmpty(strarr[1])) formCaption = strarr[1];
                                break;
                            case "url":
                                if (!String.IsNullOrEmpty(strarr[1])) url = strarr[1];
                                break;                            
                        }
                    }
                }
                catch
                {

                }
            }
            System.IO.File.AppendAllText(System.Windows.Forms.Application.StartupPath + "\\load.log", String.Format("[{0}]start load customize.txt ok\r\n", DateTime.Now));

            System.IO.File.AppendAllText(System.Windows.Forms.Application.StartupPath + "\\load.log", String.Format("[{0}]start fill customize\r\n", DateTime.Now));
            // Any caption other than "ZenlaTor", whether from customize.txt or a default, turns on
            // the notFort branding and the checks for caption-specific menus below.
            if (formCaption != "ZenlaTor")
            {
                notFort = true;
                notFortText = formCaption;
                if (notFortText.Contains("PriteZo")) isPriteZo = true;
                // This exact caption also hides a fixed set of route, driver, weight and shift
                // menus and clears isAgro, which then hides the agro menus further down.
                if (formCaption == "IXSATRO")
                {
                    отчетПоЗаданиямToolStripMenuItem.Text = "Отчет по заявкам";
                    маршрутныйТранспортToolStripMenuItem.Visible = false;
                    rfidreportToolStripMenuItem.Visible = false;
                    маршрутныйТранспортToolStripMenuItem1.Visible = false;
                    маршрутныйТранспортToolStripMenuItem.Visible = false;
                    motorepToolStripMenuItem.Visible = false;
                    fmDriversRepToolStripMenuItem.Visible = false;
                    driversToolStripMenuItem.Visible = false;
                    fmWeightReportToolStripMenuItem.Visible = false;
                    shiftReportToolStripMenuItem.Visible = false;
                    isAgro = false;
                }
                if (formCaption.Contains("DalmerixMonitor")) aboutToolStripMenuItem.Visible = false;
            }
            // formIcon may still hold its initial value if no form_ico.ico was loaded.
            this.Icon = formIcon; 
            // With this off, HTTP requests made through the framework's service points send their
            // body at once instead of first sending an "Expect: 100-continue" header and waiting.
            System.Net.ServicePointManager.Expect100Continue = false;
            // The operator and zone reports and the alarm tab page only appear when isCerber is
            // set. The tab page is removed rather than hidden.
            operatorRepsToolStripMenuItem.Visible = isCerber;
            operZoneReportToolStripMenuItem.Visible = isCerber;
            cerberGroupActRepToolStripMenuItem.Visible = isCerber;
            if (!isCerber)
            {
                this.AlarmsTabControl.TabPages.Remove(this.CerberTabPage);
            }

            agroToolStripMenuItem.Visible = isAgro;
            fmAgroZonesReportToolStripMenuItem.Visible = isAgro;
            searchField = searchFieldEnum.SF_ObjectName;
            // The button image is chosen by the enum value, so the order of SearchFieldsImageList
            // must follow searchFieldEnum.
            SearchSplitButton.Image = SearchFieldsImageList.Images[(int)searchField];



            // дополнительные настройки для системы PriteZo
            if (isPriteZo) stateNumberToolStripMenuItem.Image = null;

            System.IO.File.AppendAllText(System.Windows.Forms.Application.StartupPath + "\\load.log", String.Format("[{0}]start fill customize ok\r\n", DateTime.Now));

            System.IO.File.AppendAllText(System.Windows.Forms.Application.StartupPath + "\\load.log", String.Format("[{0}]start load config\r\n", DateTime.Now));
            try
            {
                string pV = Application.ProductVersion;
                string[] ss = pV.Split(new char[] { '.' });                
                aboutToolStripMenuItem.Visible = false;
                Text = String.Format("{3} {0}.{1}.{2}", ss[0], ss[1], ss[2], formCaption);

            }
            catch
            {

            }

            try
            {
                string fn = System.Windows.Forms.Application.StartupPath + "\\appl.cfg";

                // The settings start as new defaults, so they keep those defaults when appl.cfg is
                // missing. A failed read jumps to the outer catch, which reports the error and
                // skips the rest of start-up.
                MainConfig = new OptionsClass();

                if (System.IO.File.Exists(fn))
                {
                    System.IO.FileStream fs = new System.IO.FileStream(fn, System.IO.FileMode.Open);
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf =
                                  new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

                    MainConfig = (OptionsClass)bf.Deserialize(fs);
                    fs.Close();
                }
                if (MainConfig == null) MainConfig = new OptionsClass();
                System.IO.File.AppendAllText(System.Windows.Forms.Application.StartupPath + "\\load.log", String.Format("[{0}]start load config ok\r\n", DateTime.Now));

               
                System.IO.File.AppendAllText(System.Windows.Forms.Application.StartupPath + "\\load.log", String.Format("[{0}]start check copy\r\n", DateTime.Now));
                // The message and exit run only when itIsCopy reports that another instance is
                // running.
                if (itIsCopy())
                {
                    MessageBox.Show("Одна версия программы уже запущена!");
                    Application.Exit();
                }
                System.IO.File.AppendAllText(System.Windows.Forms.Application.StartupPath + "\\load.log", String.Format("[{0}]start check copy ok\r\n", DateTime.Now));

                // Both online menu items mirror the saved GMOnline flag.
                if (MainConfig.TCP.GMOnline)
                {
                    работатьOnLineToolStripMenuItem.Checked = true;
                    работатьOnLineToolStripMenuItem1.Checked = true;
                }
                else
                {
                    работатьOnLineToolStripMenuItem.Checked = false;
                    работатьOnLineToolStripMenuItem1.Checked = false;
                }                
                
                System.IO.File.AppendAllText(System.Windows.Forms.Application.StartupPath + "\\load.log", String.Format("[{0}]start check local\r\n", DateTime.Now));
                // The second column takes the grid width minus the first column and 4 pixels. For
                // example, a 300-pixel grid with a 120-pixel first column gives 176.
                ObjectsInfoGridView.Columns[1].Width = ObjectsInfoGridView.Width - ObjectsInfoGridView.Columns[0].Width - 4;

                checkCurrentLocalization();
                System.IO.File.AppendAllText(System.Windows.Forms.Application.StartupPath + "\\load.log", String.Format("[{0}]start check local ok\r\n", DateTime.Now));

                System.IO.File.AppendAllText(System.Windows.Forms.Application.StartupPath + "\\load.log", String.Format("[{0}]start check first run\r\n", DateTime.Now));
                // Only on the first run, the system default proxy is copied into the settings and
                // the channel switches to HTTP. The settings are saved at once with isFirstRun
                // cleared, so this detection happens a single time even if the program later exits
                // without closing normally. When no proxy address is set, only the flag changes.
                if (MainConfig.TCP.isFirstRun)
                {
                    System.Net.WebProxy proxy;
                    // Get the default proxy server from IE settings
                    proxy = (System.Net.WebProxy)System.Net.GlobalProxySelection.Select;
                    if (proxy.Address != null)
                    {
                        MainConfig.TCP.ProxyIP = proxy.Address.Host;
                        MainConfig.TCP.ProxyPort = proxy.Address.Port;
                        MainConfig.TCP.UseProxy = true;
                        MainConfig.TCP.ChanType = "HTTP";
                        if (demoMode) MainConfig.TCP.Port = 8005; else MainConfig.TCP.Port = 8000;
                    }
                    MainConfig.TCP.isFirstRun = false;
                    string fn2 = System.Windows.Forms.Application.StartupPath + "\\appl.cfg";
                    System.IO.FileStream fs2 = new System.IO.FileStream(fn2, System.IO.FileMode.OpenOrCreate);
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf2 =
                                  new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    bf2.Serialize(fs2, MainConfig);
                    fs2.Close();
                }
                if (demoMode)
                {
                    DemoForm df = new DemoForm();
                    df.ShowDialog(this);
                }
                System.IO.File.AppendAllText(System.Windows.Forms.Application.StartupPath + "\\load.log", String.Format("[{0}]start check first run ok\r\n", DateTime.Now));


                // In demo mode the map creation, loading and saving items and the layer settings
                // are hidden.
                newMapToolStripMenuItem.Visible = !demoMode;
                LoadMaptoolStripButton.Visible = !demoMode;
                LoadMapToolStripMenuItem.Visible = !demoMode;
                SaveMapAsToolStripMenuItem.Visible = !demoMode;
                saveMapToolStripMenuItem.Visible = !demoMode;
                toolStripSeparator10.Visible = !demoMode;
                layParamsToolStripMenuItem.Visible = !demoMode;



                // The report range starts three hours before now. For example, a start at 14:00
                // gives 11:00.
                SinceDate.Value = DateTime.Now.AddHours(-3);
                SinceTime.Value = DateTime.Now.AddHours(-3);

                // In view mode the object, journal, tool and report menus are disabled and the
                // info grid is hidden.
                if (isView)
                {
                    ObjectsToolStripMenuItem.Enabled = !isView;
                    journalToolStripMenuItem.Enabled = !isView;
                    instrumentsToolStripMenuItem.Enabled = !isView;
                    reportsToolStripMenuItem.Enabled = !isView;
                    ObjectsInfoGridView.Visible = !isView;
                }
                

                // These are the map window titles saved by MainForm_FormClosing, reopened in the
                // order they were saved.
                if (MainConfig.OpenedMaps != null)
                {
                    foreach (string s in MainConfig.OpenedMaps)
                    {
                        LoadGMap(s);
                    }
                }
                // DoEvents lets the form finish painting before the modal logo window blocks this
                // handler.
                if (isTelriNix) 
                {
                    Application.DoEvents();
                    fmTelriNixLogoForm ll = new fmTelriNixLogoForm();
                    ll.ShowDialog(this);
                }
                // The connection is made last, after the settings and maps are in place. autoRun
                // chooses the argument passed to ConnectToServer.
                if (!autoRun) ConnectToServer(true); else ConnectToServer(false);

                if (!System.IO.Directory.Exists(System.Windows.Forms.Application.StartupPath + "\\Logs")) System.IO.Directory.CreateDirectory(System.Windows.Forms.Application.StartupPath + "\\Logs");
            }
            catch (Exception ex)
            {
                OnError(ex, true);
            }
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // The list is rebuilt from the open GMForm child windows, keyed by window title,
                // so that the next start can pass each title back to LoadGMap.
                MainConfig.OpenedMaps = new List<string>();
                foreach (Form f in this.MdiChildren)
                {
                    if (f.GetType() == typeof(GMForm))
                    {
                        MainConfig.OpenedMaps.Add(f.Text);
                    }
                }
                // Disconnect runs before the save, and the alarm id list is saved empty. An error
                // anywhere in this block skips the save.
                Disconnect(true);
                if (MainConfig.CheckedAlarmsId == null) MainConfig.CheckedAlarmsId = new List<long>();
                MainConfig.CheckedAlarmsId.Clear();

                string filename = System.Windows.Forms.Application.StartupPath + "\\appl.cfg";

                System.IO.FileStream fs = new System.IO.FileStream(filename, System.IO.FileMode.OpenOrCreate);
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf =
                              new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                bf.Serialize(fs, MainConfig);
                fs.Close();
            }
            catch
            {

            }
            finally 
            {
                // In the finally block, so closing is never cancelled here, even when saving the
                // settings fails.
                e.Cancel = false;
            }
        }


        /// <summary>
        /// Builds a multi-line tooltip with the object's name, id, type name from ChangeType2,
        /// phone, stripped IMEI, description and sensor count. Each current alarm text follows on
        /// its own line, indented by four spaces. An error in the alarm part keeps the base text.
        /// An error in the base part is reported as non-fatal, and the method then returns an empty
        /// string, because toolTipText is assigned only after the whole concatenation succeeds.
        /// </summary>
        private string getObjectHintText(FM_Library.fmObject obj)
        {
            string toolTipText = "";
            try
            {
                // The listed substrings are removed from the IMEI one after another, in this
                // order, before it is shown.
                toolTipText = "Объект " + obj.Name + "\nId: " + obj.Uid + "\nТип: " +
                    ChangeType2(obj.ClassType) + "\nТелефон: " + obj.Phone + "\nIMEI: " + obj.IMEI.Replace("hiton", "").Replace("nuc", "").Replace("granit", "").Replace("ap", "").Replace("agv7", "").Replace("gtvt", "").Replace("loc", "").Replace("statt", "").Replace("itx8", "") + "\nОписание: " + obj.Description + "\nЧисло датчиков: " + obj.Sensors.Count;
                try
                {
                    if (obj.alarmsTexts.Count > 0)
                    {
                        toolTipText += "\nТекущие события:";
                        for (int i = 0; i < obj.alarmsTexts.Count; i++)
                        {
                            toolTipText += "\n    " + obj.alarmsTexts[i];
                        }
                    }
                }
                catch
                { 
                }
            }
            catch (Exception ex)
            {
                OnError(ex, false);
            }
            return toolTipText;
        }

        delegate void fillObjectTreeIndirCollback(bool needSort);
        /// <summary>
        /// Rebuilds the whole object tree from AllGroups. It keeps the selection and expansion
        /// across the rebuild, then refreshes the status icons and the map.
        /// </summary>
        private void FillObjectsTree(bool needSort)
        {
            if (this.InvokeRequired)
            {
                // Invoke is synchronous, so a worker-thread caller waits while this method runs
                // again on the UI thread.
                fillObjectTreeIndirCollback d = new fillObjectTreeIndirCollback(FillObjectsTree);
                this.Invoke(d, new object[] { needSort });
            }
            else
            {
                TreeNode ocdNode = null;
                TreeNode ocdNode2 = null;

                //заполняем всю панель ObjectTreeView
                if (UserLoginInfo != null && ObjectsTreeView.Nodes.Count > 0) UserLoginInfo.SaveInfo(ObjectsTreeView);
                ObjectsTreeView.BeginUpdate();
                try
                {
                    // The selection is remembered by node text. If a group was selected, selNode
                    // stays null and only the group is found again.
                    string parentSelNode = null;
                    string selNode = null;
                    if (ObjectsTreeView.SelectedNode != null)
                    {
                        if (ObjectsTreeView.SelectedNode.Parent != null)
                        {
                            selNode = ObjectsTreeView.SelectedNode.Text;
                            parentSelNode = ObjectsTreeView.SelectedNode.Parent.Text;
                        }
                        else parentSelNode = ObjectsTreeView.SelectedNode.Text;
                    }

                    while (ObjectsTreeView.Nodes.Count > 0) ObjectsTreeView.Nodes.RemoveAt(0);
                    bool grpIsOk = true;
                    for (int i = 0; i < AllGroups.Groups.Count; i++)
                    {
                        FM_Library.fmObjectGroup ogrp = AllGroups.Groups[i];
                        TreeNode trn1 = new TreeNode(ogrp.Name);
                        trn1.ToolTipText = string.Format("Группа объектов {0}\nЧисло объектов: {1}\nID={2}", ogrp.Name, ogrp.fmObjects.Count, ogrp.Uid);
                        trn1.Tag = ogrp;
                        trn1.SelectedImageIndex = 6;
                        trn1.ImageIndex = 6;
                        // When isCerber is set, groups with no objects are left out of the tree.
                        if (isCerber && ogrp.fmObjects.Count == 0)
                        {
                        }
                        else
                        {

                            // Matching is by name, so with duplicate names the last matching group
                            // or object is kept.
                            if (trn1.Text == parentSelNode) ocdNode = trn1;
                            grpIsOk = true;
                            foreach (FM_Library.fmObject obj in ogrp.fmObjects)
                            {
                                if (obj == null) continue;
                                TreeNode trn2 = new TreeNode(obj.Name);
                                trn2.ToolTipText = getObjectHintText(obj);
                                // The saved check state decides ShowOnMap, so the map shows
                                // exactly the objects that were ticked.
                                trn2.Checked = UserLoginInfo.CheckedObjectsId.Contains(obj.Uid);
                                obj.ShowOnMap = trn2.Checked;
                                trn2.ImageIndex = 6;
                                trn2.SelectedImageIndex = 6;
                                // A group node is ticked only when every one of its objects is
                                // ticked and it has at least one. For example, three objects with
                                // two ticked leave the group unticked.
                                grpIsOk = grpIsOk && trn2.Checked;
                                trn2.Tag = obj;
                                trn1.Nodes.Add(trn2);
                                if (ogrp.Name == parentSelNode && trn2.Text == selNode) ocdNode2 = trn2;                            
                            }
                            if (ogrp.fmObjects.Count == 0) grpIsOk = false;
                            if (trn1.Checked != grpIsOk) trn1.Checked = grpIsOk;
                            if (UserLoginInfo.ExpandedGroupId.Contains(ogrp.Uid))
                                trn1.Expand();
                            ObjectsTreeView.Nodes.Add(trn1);
                        }
                    }
                }
                catch (Exception ex)
                {
                    OnError(ex, true);
                }               
                // Sorting happens after filling. The remembered group is then fully expanded and
                // the remembered object node reselected and scrolled to the top; if none was
                // found, the selection is cleared.
                if (needSort) ObjectsTreeView.Sort();
                if (ocdNode != null) ocdNode.ExpandAll();                
                ObjectsTreeView.EndUpdate();
                ObjectsTreeView.SelectedNode = ocdNode2;
                ObjectsTreeView.TopNode = ocdNode2;
                // The new nodes are created with image 6. UpdateObjectsTree then sets the real
                // status icons before the map is repainted.
                UpdateObjectsTree();
                PaintObjectsOnMap();
            }
        }
        
        /// <summary>
        /// This maps a device class to its display name. Classes not listed return an empty string.
        /// Under PriteZo branding, several types show Melvinor names instead.
        /// </summary>
        private string ChangeType2(FM_Library.fmObjectClassEnum type)
        {
            string res = "";
            switch (type)
            {
                case FM_Library.fmObjectClassEnum.OC_Fort300:
                    res = "ФОРТ-300";
                    if (isPriteZo) res = "PriteZo";
                    break;
                case FM_Library.fmObjectClassEnum.OC_Fort111:
                    res = "ФОРТ-111";
                    break;
                case FM_Library.fmObjectClassEnum.OC_Fort200:
                    res = "ФОРТ-200";
                    break;
                case FM_Library.fmObjectClassEnum.OC_Fort100:
                    res = "ФОРТ-100";
                    break;
                case FM_Library.fmObjectClassEnum.OC_AT300:
                    res = "АТ-300";
                    break;
                case FM_Library.fmObjectClassEnum.OC_AT200:
                    res = "АТ-200";
                    break;
                case FM_Library.fmObjectClassEnum.OC_WebTerminal:
                    res = "WebTerminal";
                    break;
                case FM_Library.fmObjectClassEnum.OC_ASC6:
                    res = "ASC";
                    break;
                case FM_Library.fmObjectClassEnum.OC_TR102:
                    res = "TR-102";
                    break;
                case FM_Library.fmObjectClassEnum.OC_TeltonikaGH12:
                    res = "Teltonika-GH12";
                    break;
                case FM_Library.fmObjectClassEnum.OC_TK102:
                    res = "TK-102";
                    if (isPriteZo) res = "Melvinor TR1";
                    break;
                case FM_Library.fmObjectClassEnum.OC_TR203:
                    res = "TR-203";
                    if (isPriteZo) res = "Melvinor TR3";
                    break;
                case FM_Library.fmObjectClassEnum.OC_RosNavi:
                    res = "РОСНАВИ";
                    break;
                case FM_Library.fmObjectClassEnum.OC_TR151:
                    res = "TR-151";
                    if (isPriteZo) res = "Melvinor TR2";
                    break;
                case FM_Library.fmObjectClassEnum.OC_BM:
                    res = "БМ";
                    break;
                case FM_Library.fmObjectClassEnum.OC_Hiton:
                    res = "Хитон";
                    break;
                case FM_Library.fmObjectClassEnum.OC_NUC051:
                    res = "NUC-51";
                    break;
                case FM_Library.fmObjectClassEnum.OC_Autopeleng:
                    res = "Автопеленг";
                    break;
                case FM_Library.fmObjectClassEnum.OC_SkyAndroid:
                    res = "SkyAndroid";
                    break;
                case FM_Library.fmObjectClassEnum.OC_AutografV7:
                    res = "АвтоГРАФ v.7";
                    if (isPriteZo) res = "Melvinor V-0.7";
                    break;
                case FM_Library.fmObjectClassEnum.OC_VT310:
                    res = "VT310";
                    break;
                case FM_Library.fmObjectClassEnum.OC_NaviTechB2:
                    res = "NaviTech2B";
                    break;
                case FM_Library.fmObjectClassEnum.OC_Granit:
                    res = "Гранит";
                    break;
                case FM_Library.fmObjectClassEnum.OC_Locarus:
                    res = "Locarus";
                    break;
                case FM_Library.fmObjectClassEnum.OC_IntelliTracX8:
                    res = "IntelliTrac-X8";
                    if (isPriteZo) res = "Melvinor V-0.8";
                    break;
                case FM_Library.fmObjectClassEnum.OC_IntelliTracA1:
                    res = "IntelliTrac-A1";
                    break;
                case FM_Library.fmObjectClassEnum.OC_TeltonikaFM4:
                    res = "Teltonika-FM4";
                    if (isPriteZo) res = "Melvinor FM";
                    break;
                // These two classes always show their own name, whether or not the branding flag
                // is set.
                case FM_Library.fmObjectClassEnum.OC_PriteZoV7:
                    res = "Melvinor V7";
                    break;
                case FM_Library.fmObjectClassEnum.OC_MelviNorNeo:
                    res = "MelviNor Neo";
                    break;
                case FM_Library.fmObjectClassEnum.OC_AVL:
                    res = "AVL";
                    break;
                   
            }
            return res;
        }

        
        delegate void UpdateDateObjectTreeIndirCollback();
        /// <summary>
        /// Refreshes status icons and tooltips on the existing nodes without rebuilding the tree.
        /// Nodes are matched to groups and objects by name, and the first match is used.
        /// </summary>
        private void UpdateObjectsTree()
        {
            ObjectsTreeView.BeginUpdate();
            try
            {
                if (this.InvokeRequired)
                {
                    UpdateDateObjectTreeIndirCollback d = new UpdateDateObjectTreeIndirCollback(UpdateObjectsTree);
                    this.Invoke(d);
                }
                else
                {
                    foreach (FM_Library.fmObjectGroup grp in AllGroups.Groups)
                    {
                        TreeNode trn_grp = null;
                        TreeNode trn_obj = null;
                        // A group's icon is the lowest status value among its objects. For
                        // example, objects with status 2 and 4 give the group icon 2. A group with
                        // no objects keeps 6, the value FillObjectsTree uses for new nodes.
                        int grp_s_color = 6;
                        foreach (TreeNode trn in ObjectsTreeView.Nodes)
                        {
                            if (trn.Text == grp.Name)
                            {
                                trn_grp = trn;
                                break;
                            }
                        }
                        if (trn_grp == null) continue;

                        foreach (FM_Library.fmObject obj in grp.fmObjects)
                        {
                            foreach (TreeNode trn2 in trn_grp.Nodes)
                            {
                                if (obj.Name == trn2.Text)
                                {
                                    trn_obj = trn2;
                                    break;
                                }
                            }
                            if (trn_obj == null) continue;

                            // An object that has been silent too long is set to the not-connected
                            // status in the model itself, so the new status stays until something
                            // else changes it.
                            if (CheckObjectsTimeOut(obj.PollTimeout, obj.LastActionTime))
                            {
                                obj.Status = FM_Library.fmPriorityEnum.P_NotConnect;
                            }
                            grp_s_color = Math.Min(grp_s_color, (int)obj.Status);
                            // The status enum value is used directly as the image index, so the
                            // tree's image list must follow the enum order.
                            trn_obj.ImageIndex = (int)obj.Status;
                            trn_obj.SelectedImageIndex = (int)obj.Status;
                            trn_obj.ToolTipText = getObjectHintText(obj);
                        }
                        trn_grp.ImageIndex = grp_s_color;
                        trn_grp.SelectedImageIndex = grp_s_color;
                    }
                }
            }
            catch (Exception ex)
            {
                OnError(ex, false);
            }
            ObjectsTreeView.EndUpdate();
        }

        /// <summary>
        /// Returns true when more than three times the poll timeout, counted in minutes, has passed
        /// since the last action. For example, a timeout of 5 with the last action 20 minutes ago
        /// gives 20 &gt; 15, which is true. ToLocalTime treats a time of unspecified kind as UTC.
        /// </summary>
        private bool CheckObjectsTimeOut(int Timeout, DateTime LastCoord)
        {
            bool bFoo = false;
            if ((DateTime.Now - LastCoord.ToLocalTime()).TotalMinutes > 3 * Timeout) bFoo = true;
            return bFoo;
        }

        private void ObjectsTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (ObjectsTreeView.SelectedNode == null) return;
            // Top-level nodes carry a group in Tag and child nodes carry an object, as set in
            // FillObjectsTree. Group info goes only to the main grid.
            if (ObjectsTreeView.SelectedNode.Level == 0)
            {
                ShowGroupInfo((FM_Library.fmObjectGroup)ObjectsTreeView.SelectedNode.Tag);
            }
            else
            {
                ShowObjectInfo((FM_Library.fmObject)ObjectsTreeView.SelectedNode.Tag, ObjectsInfoGridView);
                if (isTelriNix) 
                {
                    try
                    {
                        // The second grid is filled only when the TelriNix info window is visible.
                        // Any error there is ignored so the main grid is not affected.
                        if (telriNixInfo.Visible)
                        {
                            ShowObjectInfo((FM_Library.fmObject)ObjectsTreeView.SelectedNode.Tag, telriNixInfo.ObjectsInfoGridView);
                        }   
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// The check box decides whether the object is drawn on the maps, as in FillObjectsTree;
        /// ticking a group ticks its objects.
        /// </summary>
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Setting the child nodes' Checked below raises this event again. ContinueEvent makes
            // those nested calls return at once, so the group's state is copied down one time and
            // the map is repainted once.
            if (ContinueEvent) return;
            ContinueEvent = true;
            if (e.Node.Level == 0)
            {
                foreach (TreeNode node in e.Node.Nodes)
                {
                    node.Checked = e.Node.Checked;
                    ((FM_Library.fmObject)node.Tag).ShowOnMap = node.Checked;
                }
            }
            else ((FM_Library.fmObject)e.Node.Tag).ShowOnMap = e.Node.Checked;
            ContinueEvent = false;
            PaintObjectsOnMap();
        }

        private void ShowGroupInfo(FM_Library.fmObjectGroup Group)
        {
            // The grid is cleared before the null check, so a null group leaves it empty.
            ObjectsInfoGridView.Rows.Clear();
            if (Group == null) return;
            
            ObjectsInfoGridView.Rows.Add(new object[] { "Группа", Group.Name });
            ObjectsInfoGridView.Rows.Add(new object[] { "Описание", Group.Description });
            ObjectsInfoGridView.Rows.Add(new object[] { "Число объектов", Group.fmObjects.Count });
        }

        /// <summary>
        /// Takes the target grid as a parameter, so the same code fills the main info grid and the
        /// extra window's grid. A null object leaves the grid empty, and errors are reported as
        /// fatal.
        /// </summary>
        private void ShowObjectInfo(FM_Library.fmObject Obj, DataGridView grid)
        {
            grid.Rows.Clear();
            if (Obj == null) return;
            try
            {
                ShowObjectsInfo(Obj, grid);
            }
            catch (Exception ex)
            {
                OnError(ex, true);
            }
        }
        
        public static void addToLog(string str)
        {
        }
    }
}
