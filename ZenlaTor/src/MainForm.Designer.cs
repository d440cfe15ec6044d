namespace ZenlaTor
{
    partial class MainForm
    {
        /// <summary>
        /// Designer half of MainForm: every control, column, timer and menu item the MainForm code
        /// uses, and each handler wired to the control its name gives.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.ConnectionStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.CoordStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.ScaleStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripContainer2 = new System.Windows.Forms.ToolStripContainer();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.toolStrip3 = new System.Windows.Forms.ToolStrip();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.telriNixPanel = new System.Windows.Forms.Panel();
            this.panel6 = new System.Windows.Forms.Panel();
            this.toolStrip5 = new System.Windows.Forms.ToolStrip();
            this.toolStrip6 = new System.Windows.Forms.ToolStrip();
            this.toolStrip7 = new System.Windows.Forms.ToolStrip();
            this.toolStrip8 = new System.Windows.Forms.ToolStrip();
            this.toolStrip9 = new System.Windows.Forms.ToolStrip();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.textBox3 = new System.Windows.Forms.TextBox();
            this.button2 = new System.Windows.Forms.Button();
            this.LeftPanel = new System.Windows.Forms.Panel();
            this.splitter2 = new System.Windows.Forms.Splitter();
            this.ObjectsTreeView = new System.Windows.Forms.TreeView();
            this.ObjectsImageList = new System.Windows.Forms.ImageList(this.components);
            this.SinceDate = new System.Windows.Forms.DateTimePicker();
            this.SinceTime = new System.Windows.Forms.DateTimePicker();
            this.ToDate = new System.Windows.Forms.DateTimePicker();
            this.ToTime = new System.Windows.Forms.DateTimePicker();
            this.ObjectsInfoGridView = new System.Windows.Forms.DataGridView();
            this.ParamColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ValueColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AlarmsTabControl = new System.Windows.Forms.TabControl();
            this.CurrentTabPage = new System.Windows.Forms.TabPage();
            this.CerberTabPage = new System.Windows.Forms.TabPage();
            this.EventDataGridView = new System.Windows.Forms.DataGridView();
            this.EventCerberDataGridView = new System.Windows.Forms.DataGridView();
            this.UidColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CheckColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.MessageColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PriorityColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ObjectColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SensorColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AEndColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ZEndColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cerberUidColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cerberCheckColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.cerberMessageColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cerberPriorityColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cerberObjectColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cerberSensorColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cerberAEndColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cerberZEndColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cerberOperatorColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cerberAlarmGroupColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AlarmsMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.FiltersContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.SearchFieldsImageList = new System.Windows.Forms.ImageList(this.components);
            this.PingTimer = new System.Windows.Forms.Timer(this.components);
            this.RefreshInfoTimer = new System.Windows.Forms.Timer(this.components);
            this.telriNixTimer = new System.Windows.Forms.Timer(this.components);
            this.serverToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ConnectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.работатьOnLineToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.mapToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newMapToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.LoadMapToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gmoMapToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveMapToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SaveMapAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.layParamsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showAllMapToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.работатьOnLineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ObjectsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newObjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.EditObjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DelObjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.AddgroupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editGroupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.delGroupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.driverCardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sensActivityToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fuelgraphsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.журналДатчиковновыйToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fillLocalStorageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.observeObjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stopObserveObjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.changeIMEIToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fmFirmwareUpdateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.journalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.списокЗаданийToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.multZonesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.voiceStopsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.driversToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fmDriverCardsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.regDriverJournalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.маршрутныйТранспортToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.маршрутыToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.перевозчикиToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.планПеревозокToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reportsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.отчетПоЗаданиямToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fmMozTaskWayToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.userObjReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.shiftReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rfidreportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.motorepToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fmWeightReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fuelReportNewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fullFuelReportNewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fmWorkReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fmDriversRepToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fmDevStatReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fmDisconnRepToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fmDiagrReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tempReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sensActivToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fmAgroZonesReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fmDriverIdentReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.avtoNavZonesReporttoolStripMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.altsProblemReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.маршрутныйТранспортToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.routeReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.routePointReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.electroReportsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.electroIdentRepToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.svoElecIdentReporttoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.electroLateRepToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.operatorRepsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.operZoneReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cerberGroupActRepToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.instrumentsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.agroToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.agroZonesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.agroCultToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.agroTilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.regTilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setObjToZonesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.telriNixToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.allcamsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.allDivisToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.allTelriNixEventsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cardTypesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.camToolStripItem = new System.Windows.Forms.ToolStripMenuItem();
            this.дляРазработчиковToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.windowsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cascToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.vertToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.horToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.LoadMaptoolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.NonetoolStripButton = new System.Windows.Forms.ToolStripButton();
            this.PantoolStripButton = new System.Windows.Forms.ToolStripButton();
            this.ZoomIntoolStripButton = new System.Windows.Forms.ToolStripButton();
            this.ZoomOuttoolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.AddrrtoolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton4 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton7 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton8 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton17 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton18 = new System.Windows.Forms.ToolStripButton();
            this.SearchSplitButton = new System.Windows.Forms.ToolStripSplitButton();
            this.stateNumberToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.vINcodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.descriptionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripButton15 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton16 = new System.Windows.Forms.ToolStripButton();
            this.telriNixMenuButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.telriNixReports = new System.Windows.Forms.ToolStripMenuItem();
            this.telriNixStatisttoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.telriNixOptionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.telriNixConfigToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.telriNixTimebutton = new System.Windows.Forms.ToolStripButton();
            this.telriNixSearchToolButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.telriNixSearchAddressButton = new System.Windows.Forms.ToolStripMenuItem();
            this.telriNixSearchCamButton = new System.Windows.Forms.ToolStripMenuItem();
            this.telriNixSearchObjectButton = new System.Windows.Forms.ToolStripMenuItem();
            this.telriNixSearchEventButton = new System.Windows.Forms.ToolStripMenuItem();
            this.telriNixZoomInButton = new System.Windows.Forms.ToolStripButton();
            this.telriNixZoomOutButton = new System.Windows.Forms.ToolStripButton();
            this.telriNixAllObjectsButton = new System.Windows.Forms.ToolStripButton();
            this.telriNixAllPolicButton = new System.Windows.Forms.ToolStripButton();
            this.telriNixAllCamsButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.telriNixAllEventsButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.telriNixDivision = new System.Windows.Forms.ToolStripButton();
            this.telriNixExceBatButton = new System.Windows.Forms.ToolStripButton();
            this.telriNixLastEventButton = new System.Windows.Forms.ToolStripButton();
            this.telriNixAddCamera = new System.Windows.Forms.ToolStripButton();
            this.showTaskToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showTaskFiltToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.toolStrip3.SuspendLayout();
            this.toolStrip5.SuspendLayout();
            this.toolStrip6.SuspendLayout();
            this.toolStrip7.SuspendLayout();
            this.toolStrip8.SuspendLayout();
            this.toolStrip9.SuspendLayout();
            this.AlarmsMenuStrip.SuspendLayout();
            this.FiltersContextMenu.SuspendLayout();
            this.LeftPanel.SuspendLayout();
            this.telriNixPanel.SuspendLayout();
            this.panel6.SuspendLayout();
            this.AlarmsTabControl.SuspendLayout();
            this.CurrentTabPage.SuspendLayout();
            this.CerberTabPage.SuspendLayout();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.toolStripContainer2.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ObjectsInfoGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventDataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventCerberDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.serverToolStripMenuItem,
                this.mapToolStripMenuItem,
                this.ObjectsToolStripMenuItem,
                this.journalToolStripMenuItem,
                this.reportsToolStripMenuItem,
                this.instrumentsToolStripMenuItem,
                this.windowsToolStripMenuItem,
                this.helpToolStripMenuItem});
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Size = new System.Drawing.Size(1024, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.MdiWindowListItem = this.windowsToolStripMenuItem;
            // 
            // serverToolStripMenuItem
            // 
            this.serverToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.ConnectToolStripMenuItem,
                this.работатьOnLineToolStripMenuItem1});
            this.serverToolStripMenuItem.Name = "serverToolStripMenuItem";
            this.serverToolStripMenuItem.Text = "Сервер";
            // 
            // ConnectToolStripMenuItem
            // 
            this.ConnectToolStripMenuItem.Name = "ConnectToolStripMenuItem";
            this.ConnectToolStripMenuItem.Text = "Подключиться к серверу";
            this.ConnectToolStripMenuItem.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // работатьOnLineToolStripMenuItem1
            // 
            this.работатьOnLineToolStripMenuItem1.Name = "работатьOnLineToolStripMenuItem1";
            this.работатьOnLineToolStripMenuItem1.Text = "Работать OnLine";
            this.работатьOnLineToolStripMenuItem1.Click += new System.EventHandler(this.работатьOnLineToolStripMenuItem_Click);
            // 
            // mapToolStripMenuItem
            // 
            this.mapToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.newMapToolStripMenuItem,
                this.LoadMapToolStripMenuItem,
                this.gmoMapToolStripMenuItem,
                this.saveMapToolStripMenuItem,
                this.SaveMapAsToolStripMenuItem,
                this.toolStripSeparator10,
                this.layParamsToolStripMenuItem,
                this.showAllMapToolStripMenuItem,
                this.работатьOnLineToolStripMenuItem});
            this.mapToolStripMenuItem.Name = "mapToolStripMenuItem";
            this.mapToolStripMenuItem.Text = "Карта";
            // 
            // newMapToolStripMenuItem
            // 
            this.newMapToolStripMenuItem.Name = "newMapToolStripMenuItem";
            this.newMapToolStripMenuItem.Text = "Новая карта";
            this.newMapToolStripMenuItem.Click += new System.EventHandler(this.newMapToolStripMenuItem_Click);
            // 
            // LoadMapToolStripMenuItem
            // 
            this.LoadMapToolStripMenuItem.Name = "LoadMapToolStripMenuItem";
            this.LoadMapToolStripMenuItem.Text = "Открыть карту...";
            this.LoadMapToolStripMenuItem.Click += new System.EventHandler(this.LoadMapToolStripMenuItem_Click);
            // 
            // gmoMapToolStripMenuItem
            // 
            this.gmoMapToolStripMenuItem.Name = "gmoMapToolStripMenuItem";
            this.gmoMapToolStripMenuItem.Text = "Карта GMO";
            this.gmoMapToolStripMenuItem.Click += new System.EventHandler(this.gmoMapToolStripMenuItem_Click);
            // 
            // saveMapToolStripMenuItem
            // 
            this.saveMapToolStripMenuItem.Name = "saveMapToolStripMenuItem";
            this.saveMapToolStripMenuItem.Text = "Сохранить карту";
            this.saveMapToolStripMenuItem.Click += new System.EventHandler(this.saveMapToolStripMenuItem_Click);
            // 
            // SaveMapAsToolStripMenuItem
            // 
            this.SaveMapAsToolStripMenuItem.Name = "SaveMapAsToolStripMenuItem";
            this.SaveMapAsToolStripMenuItem.Text = "Сохранить карту как...";
            this.SaveMapAsToolStripMenuItem.Click += new System.EventHandler(this.SaveMapAsToolStripMenuItem_Click);
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            // 
            // layParamsToolStripMenuItem
            // 
            this.layParamsToolStripMenuItem.Name = "layParamsToolStripMenuItem";
            this.layParamsToolStripMenuItem.Text = "Параметры слоев";
            this.layParamsToolStripMenuItem.Click += new System.EventHandler(this.layParamsToolStripMenuItem_Click);
            // 
            // showAllMapToolStripMenuItem
            // 
            this.showAllMapToolStripMenuItem.Name = "showAllMapToolStripMenuItem";
            this.showAllMapToolStripMenuItem.Text = "Вся карта";
            this.showAllMapToolStripMenuItem.Click += new System.EventHandler(this.showAllMapToolStripMenuItem_Click);
            // 
            // работатьOnLineToolStripMenuItem
            // 
            this.работатьOnLineToolStripMenuItem.Name = "работатьOnLineToolStripMenuItem";
            this.работатьOnLineToolStripMenuItem.Text = "Работать OnLine";
            this.работатьOnLineToolStripMenuItem.Click += new System.EventHandler(this.работатьOnLineToolStripMenuItem_Click);
            // 
            // ObjectsToolStripMenuItem
            // 
            this.ObjectsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.newObjectToolStripMenuItem,
                this.EditObjectToolStripMenuItem,
                this.DelObjectToolStripMenuItem,
                this.toolStripSeparator1,
                this.AddgroupToolStripMenuItem,
                this.editGroupToolStripMenuItem,
                this.delGroupToolStripMenuItem,
                this.toolStripSeparator2,
                this.driverCardToolStripMenuItem,
                this.sensActivityToolStripMenuItem,
                this.fuelgraphsToolStripMenuItem,
                this.журналДатчиковновыйToolStripMenuItem,
                this.fillLocalStorageToolStripMenuItem,
                this.observeObjectToolStripMenuItem,
                this.stopObserveObjectToolStripMenuItem,
                this.toolStripSeparator3,
                this.changeIMEIToolStripMenuItem,
                this.fmFirmwareUpdateToolStripMenuItem});
            this.ObjectsToolStripMenuItem.Name = "ObjectsToolStripMenuItem";
            this.ObjectsToolStripMenuItem.Text = "Объекты";
            // 
            // newObjectToolStripMenuItem
            // 
            this.newObjectToolStripMenuItem.Name = "newObjectToolStripMenuItem";
            this.newObjectToolStripMenuItem.Text = "Новый объект...";
            this.newObjectToolStripMenuItem.Click += new System.EventHandler(this.newObjectToolStripMenuItem_Click);
            // 
            // EditObjectToolStripMenuItem
            // 
            this.EditObjectToolStripMenuItem.Name = "EditObjectToolStripMenuItem";
            this.EditObjectToolStripMenuItem.Text = "Изменить объект...";
            this.EditObjectToolStripMenuItem.Click += new System.EventHandler(this.EditObjectToolStripMenuItem_Click);
            // 
            // DelObjectToolStripMenuItem
            // 
            this.DelObjectToolStripMenuItem.Name = "DelObjectToolStripMenuItem";
            this.DelObjectToolStripMenuItem.Text = "Удалить объект";
            this.DelObjectToolStripMenuItem.Click += new System.EventHandler(this.DelObjectToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // AddgroupToolStripMenuItem
            // 
            this.AddgroupToolStripMenuItem.Name = "AddgroupToolStripMenuItem";
            this.AddgroupToolStripMenuItem.Text = "Новая группа...";
            this.AddgroupToolStripMenuItem.Click += new System.EventHandler(this.AddgroupToolStripMenuItem_Click);
            // 
            // editGroupToolStripMenuItem
            // 
            this.editGroupToolStripMenuItem.Name = "editGroupToolStripMenuItem";
            this.editGroupToolStripMenuItem.Text = "Изменить группу...";
            this.editGroupToolStripMenuItem.Click += new System.EventHandler(this.editGroupToolStripMenuItem_Click);
            // 
            // delGroupToolStripMenuItem
            // 
            this.delGroupToolStripMenuItem.Name = "delGroupToolStripMenuItem";
            this.delGroupToolStripMenuItem.Text = "Удалить группу";
            this.delGroupToolStripMenuItem.Click += new System.EventHandler(this.delGroupToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // driverCardToolStripMenuItem
            // 
            this.driverCardToolStripMenuItem.Name = "driverCardToolStripMenuItem";
            this.driverCardToolStripMenuItem.Text = "Карточка водителя";
            this.driverCardToolStripMenuItem.Click += new System.EventHandler(this.driverCardToolStripMenuItem_Click);
            // 
            // sensActivityToolStripMenuItem
            // 
            this.sensActivityToolStripMenuItem.Name = "sensActivityToolStripMenuItem";
            this.sensActivityToolStripMenuItem.Text = "Активность датчиков";
            this.sensActivityToolStripMenuItem.Click += new System.EventHandler(this.sensActivityToolStripMenuItem_Click);
            // 
            // fuelgraphsToolStripMenuItem
            // 
            this.fuelgraphsToolStripMenuItem.Name = "fuelgraphsToolStripMenuItem";
            this.fuelgraphsToolStripMenuItem.Text = "Графики топлива";
            this.fuelgraphsToolStripMenuItem.Click += new System.EventHandler(this.fuelgraphsToolStripMenuItem_Click);
            // 
            // журналДатчиковновыйToolStripMenuItem
            // 
            this.журналДатчиковновыйToolStripMenuItem.Name = "журналДатчиковновыйToolStripMenuItem";
            this.журналДатчиковновыйToolStripMenuItem.Text = "Журнал датчиков";
            this.журналДатчиковновыйToolStripMenuItem.Click += new System.EventHandler(this.журналДатчиковновыйToolStripMenuItem_Click);
            // 
            // fillLocalStorageToolStripMenuItem
            // 
            this.fillLocalStorageToolStripMenuItem.Name = "fillLocalStorageToolStripMenuItem";
            this.fillLocalStorageToolStripMenuItem.Text = "Заполнить локальное хранилище";
            this.fillLocalStorageToolStripMenuItem.Click += new System.EventHandler(this.fillLocalStorageToolStripMenuItem_Click);
            // 
            // observeObjectToolStripMenuItem
            // 
            this.observeObjectToolStripMenuItem.Name = "observeObjectToolStripMenuItem";
            this.observeObjectToolStripMenuItem.Text = "Следить за объектом";
            this.observeObjectToolStripMenuItem.Click += new System.EventHandler(this.observeObjectToolStripMenuItem_Click);
            // 
            // stopObserveObjectToolStripMenuItem
            // 
            this.stopObserveObjectToolStripMenuItem.Name = "stopObserveObjectToolStripMenuItem";
            this.stopObserveObjectToolStripMenuItem.Text = "Не следить за объектом";
            this.stopObserveObjectToolStripMenuItem.Click += new System.EventHandler(this.stopObserveObjectToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            // 
            // changeIMEIToolStripMenuItem
            // 
            this.changeIMEIToolStripMenuItem.Name = "changeIMEIToolStripMenuItem";
            this.changeIMEIToolStripMenuItem.Text = "Сменить IMEI...";
            this.changeIMEIToolStripMenuItem.Visible = false;
            this.changeIMEIToolStripMenuItem.Click += new System.EventHandler(this.changeIMEIToolStripMenuItem_Click);
            // 
            // fmFirmwareUpdateToolStripMenuItem
            // 
            this.fmFirmwareUpdateToolStripMenuItem.Name = "fmFirmwareUpdateToolStripMenuItem";
            this.fmFirmwareUpdateToolStripMenuItem.Text = "Обновление прошивки";
            this.fmFirmwareUpdateToolStripMenuItem.Visible = false;
            this.fmFirmwareUpdateToolStripMenuItem.Click += new System.EventHandler(this.fmFirmwareUpdateToolStripMenuItem_Click);
            // 
            // journalToolStripMenuItem
            // 
            this.journalToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.списокЗаданийToolStripMenuItem,
                this.multZonesToolStripMenuItem,
                this.voiceStopsToolStripMenuItem,
                this.driversToolStripMenuItem,
                this.маршрутныйТранспортToolStripMenuItem});
            this.journalToolStripMenuItem.Name = "journalToolStripMenuItem";
            this.journalToolStripMenuItem.Text = "Журналы";
            // 
            // списокЗаданийToolStripMenuItem
            // 
            this.списокЗаданийToolStripMenuItem.Name = "списокЗаданийToolStripMenuItem";
            this.списокЗаданийToolStripMenuItem.Text = "Список заданий";
            this.списокЗаданийToolStripMenuItem.Click += new System.EventHandler(this.списокЗаданийToolStripMenuItem_Click);
            // 
            // multZonesToolStripMenuItem
            // 
            this.multZonesToolStripMenuItem.Name = "multZonesToolStripMenuItem";
            this.multZonesToolStripMenuItem.Text = "Мультизоны";
            this.multZonesToolStripMenuItem.Click += new System.EventHandler(this.multZonesToolStripMenuItem_Click);
            // 
            // voiceStopsToolStripMenuItem
            // 
            this.voiceStopsToolStripMenuItem.Name = "voiceStopsToolStripMenuItem";
            this.voiceStopsToolStripMenuItem.Text = "Голосовые остановки";
            this.voiceStopsToolStripMenuItem.Click += new System.EventHandler(this.voiceStopsToolStripMenuItem_Click);
            // 
            // driversToolStripMenuItem
            // 
            this.driversToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.fmDriverCardsToolStripMenuItem,
                this.regDriverJournalToolStripMenuItem});
            this.driversToolStripMenuItem.Name = "driversToolStripMenuItem";
            this.driversToolStripMenuItem.Text = "Водители";
            // 
            // fmDriverCardsToolStripMenuItem
            // 
            this.fmDriverCardsToolStripMenuItem.Name = "fmDriverCardsToolStripMenuItem";
            this.fmDriverCardsToolStripMenuItem.Text = "Карточки водителей";
            this.fmDriverCardsToolStripMenuItem.Click += new System.EventHandler(this.fmDriverCardsToolStripMenuItem_Click);
            // 
            // regDriverJournalToolStripMenuItem
            // 
            this.regDriverJournalToolStripMenuItem.Name = "regDriverJournalToolStripMenuItem";
            this.regDriverJournalToolStripMenuItem.Text = "Журнал регистрации водителей";
            this.regDriverJournalToolStripMenuItem.Click += new System.EventHandler(this.regDriverJournalToolStripMenuItem_Click);
            // 
            // маршрутныйТранспортToolStripMenuItem
            // 
            this.маршрутныйТранспортToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.маршрутыToolStripMenuItem1,
                this.перевозчикиToolStripMenuItem1,
                this.планПеревозокToolStripMenuItem});
            this.маршрутныйТранспортToolStripMenuItem.Name = "маршрутныйТранспортToolStripMenuItem";
            this.маршрутныйТранспортToolStripMenuItem.Text = "Маршрутный транспорт";
            // 
            // маршрутыToolStripMenuItem1
            // 
            this.маршрутыToolStripMenuItem1.Name = "маршрутыToolStripMenuItem1";
            this.маршрутыToolStripMenuItem1.Text = "Маршруты";
            this.маршрутыToolStripMenuItem1.Click += new System.EventHandler(this.маршрутыToolStripMenuItem1_Click);
            // 
            // перевозчикиToolStripMenuItem1
            // 
            this.перевозчикиToolStripMenuItem1.Name = "перевозчикиToolStripMenuItem1";
            this.перевозчикиToolStripMenuItem1.Text = "Перевозчики";
            this.перевозчикиToolStripMenuItem1.Click += new System.EventHandler(this.перевозчикиToolStripMenuItem1_Click);
            // 
            // планПеревозокToolStripMenuItem
            // 
            this.планПеревозокToolStripMenuItem.Name = "планПеревозокToolStripMenuItem";
            this.планПеревозокToolStripMenuItem.Text = "План перевозок";
            this.планПеревозокToolStripMenuItem.Click += new System.EventHandler(this.планПеревозокToolStripMenuItem_Click);
            // 
            // reportsToolStripMenuItem
            // 
            this.reportsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.отчетПоЗаданиямToolStripMenuItem,
                this.fmMozTaskWayToolStripMenuItem,
                this.userObjReportToolStripMenuItem,
                this.shiftReportToolStripMenuItem,
                this.rfidreportToolStripMenuItem,
                this.motorepToolStripMenuItem,
                this.fmWeightReportToolStripMenuItem,
                this.fuelReportNewToolStripMenuItem,
                this.fullFuelReportNewToolStripMenuItem,
                this.fmWorkReportToolStripMenuItem,
                this.fmDriversRepToolStripMenuItem,
                this.fmDevStatReportToolStripMenuItem,
                this.fmDisconnRepToolStripMenuItem,
                this.fmDiagrReportToolStripMenuItem,
                this.tempReportToolStripMenuItem,
                this.sensActivToolStripMenuItem,
                this.fmAgroZonesReportToolStripMenuItem,
                this.fmDriverIdentReportToolStripMenuItem,
                this.avtoNavZonesReporttoolStripMenu,
                this.altsProblemReportToolStripMenuItem,
                this.маршрутныйТранспортToolStripMenuItem1,
                this.electroReportsToolStripMenuItem,
                this.operatorRepsToolStripMenuItem});
            this.reportsToolStripMenuItem.Name = "reportsToolStripMenuItem";
            this.reportsToolStripMenuItem.Text = "Отчеты";
            // 
            // отчетПоЗаданиямToolStripMenuItem
            // 
            this.отчетПоЗаданиямToolStripMenuItem.Name = "отчетПоЗаданиямToolStripMenuItem";
            this.отчетПоЗаданиямToolStripMenuItem.Text = "Отчет по заданиям";
            this.отчетПоЗаданиямToolStripMenuItem.Click += new System.EventHandler(this.отчетПоЗаданиямToolStripMenuItem_Click);
            // 
            // fmMozTaskWayToolStripMenuItem
            // 
            this.fmMozTaskWayToolStripMenuItem.Name = "fmMozTaskWayToolStripMenuItem";
            this.fmMozTaskWayToolStripMenuItem.Text = "Отчет по заданиям (1С)";
            this.fmMozTaskWayToolStripMenuItem.Click += new System.EventHandler(this.fmMozTaskWayToolStripMenuItem_Click);
            // 
            // userObjReportToolStripMenuItem
            // 
            this.userObjReportToolStripMenuItem.Name = "userObjReportToolStripMenuItem";
            this.userObjReportToolStripMenuItem.Text = "Отчет по объектам пользователя";
            this.userObjReportToolStripMenuItem.Click += new System.EventHandler(this.userObjReportToolStripMenuItem_Click);
            // 
            // shiftReportToolStripMenuItem
            // 
            this.shiftReportToolStripMenuItem.Name = "shiftReportToolStripMenuItem";
            this.shiftReportToolStripMenuItem.Text = "Отчет по сменам";
            this.shiftReportToolStripMenuItem.Click += new System.EventHandler(this.shiftReportToolStripMenuItem_Click);
            // 
            // rfidreportToolStripMenuItem
            // 
            this.rfidreportToolStripMenuItem.Name = "rfidreportToolStripMenuItem";
            this.rfidreportToolStripMenuItem.Text = "Отчет RFID";
            this.rfidreportToolStripMenuItem.Click += new System.EventHandler(this.rfidreportToolStripMenuItem_Click);
            // 
            // motorepToolStripMenuItem
            // 
            this.motorepToolStripMenuItem.Name = "motorepToolStripMenuItem";
            this.motorepToolStripMenuItem.Text = "Отчет по моточасам";
            this.motorepToolStripMenuItem.Click += new System.EventHandler(this.motorepToolStripMenuItem_Click);
            // 
            // fmWeightReportToolStripMenuItem
            // 
            this.fmWeightReportToolStripMenuItem.Name = "fmWeightReportToolStripMenuItem";
            this.fmWeightReportToolStripMenuItem.Text = "Отчет по весу";
            this.fmWeightReportToolStripMenuItem.Click += new System.EventHandler(this.fmWeightReportToolStripMenuItem_Click);
            // 
            // fuelReportNewToolStripMenuItem
            // 
            this.fuelReportNewToolStripMenuItem.Name = "fuelReportNewToolStripMenuItem";
            this.fuelReportNewToolStripMenuItem.Text = "Отчет по топливу";
            this.fuelReportNewToolStripMenuItem.Click += new System.EventHandler(this.fuelReportNewToolStripMenuItem_Click);
            // 
            // fullFuelReportNewToolStripMenuItem
            // 
            this.fullFuelReportNewToolStripMenuItem.Name = "fullFuelReportNewToolStripMenuItem";
            this.fullFuelReportNewToolStripMenuItem.Text = "Полный отчет по топливу";
            this.fullFuelReportNewToolStripMenuItem.Click += new System.EventHandler(this.fullFuelReportNewToolStripMenuItem_Click);
            // 
            // fmWorkReportToolStripMenuItem
            // 
            this.fmWorkReportToolStripMenuItem.Name = "fmWorkReportToolStripMenuItem";
            this.fmWorkReportToolStripMenuItem.Text = "Отчет о работе";
            this.fmWorkReportToolStripMenuItem.Click += new System.EventHandler(this.fmWorkReportToolStripMenuItem_Click);
            // 
            // fmDriversRepToolStripMenuItem
            // 
            this.fmDriversRepToolStripMenuItem.Name = "fmDriversRepToolStripMenuItem";
            this.fmDriversRepToolStripMenuItem.Text = "Отчет по водителям";
            this.fmDriversRepToolStripMenuItem.Click += new System.EventHandler(this.fmDriversRepToolStripMenuItem_Click);
            // 
            // fmDevStatReportToolStripMenuItem
            // 
            this.fmDevStatReportToolStripMenuItem.Name = "fmDevStatReportToolStripMenuItem";
            this.fmDevStatReportToolStripMenuItem.Text = "Состояние устройств";
            this.fmDevStatReportToolStripMenuItem.Click += new System.EventHandler(this.fmDevStatReportToolStripMenuItem_Click);
            // 
            // fmDisconnRepToolStripMenuItem
            // 
            this.fmDisconnRepToolStripMenuItem.Name = "fmDisconnRepToolStripMenuItem";
            this.fmDisconnRepToolStripMenuItem.Text = "Отчет о потере связи";
            this.fmDisconnRepToolStripMenuItem.Click += new System.EventHandler(this.fmDisconnRepToolStripMenuItem_Click);
            // 
            // fmDiagrReportToolStripMenuItem
            // 
            this.fmDiagrReportToolStripMenuItem.Name = "fmDiagrReportToolStripMenuItem";
            this.fmDiagrReportToolStripMenuItem.Text = "Диаграмма работы";
            this.fmDiagrReportToolStripMenuItem.Click += new System.EventHandler(this.fmDiagrReportToolStripMenuItem_Click);
            // 
            // tempReportToolStripMenuItem
            // 
            this.tempReportToolStripMenuItem.Name = "tempReportToolStripMenuItem";
            this.tempReportToolStripMenuItem.Text = "Отчет по температуре";
            this.tempReportToolStripMenuItem.Click += new System.EventHandler(this.tempReportToolStripMenuItem_Click);
            // 
            // sensActivToolStripMenuItem
            // 
            this.sensActivToolStripMenuItem.Name = "sensActivToolStripMenuItem";
            this.sensActivToolStripMenuItem.Text = "Активность датчиков";
            this.sensActivToolStripMenuItem.Click += new System.EventHandler(this.sensActivToolStripMenuItem_Click);
            // 
            // fmAgroZonesReportToolStripMenuItem
            // 
            this.fmAgroZonesReportToolStripMenuItem.Name = "fmAgroZonesReportToolStripMenuItem";
            this.fmAgroZonesReportToolStripMenuItem.Text = "Отчет по агрозонам";
            this.fmAgroZonesReportToolStripMenuItem.Click += new System.EventHandler(this.fmAgroZonesReportToolStripMenuItem_Click);
            // 
            // fmDriverIdentReportToolStripMenuItem
            // 
            this.fmDriverIdentReportToolStripMenuItem.Name = "fmDriverIdentReportToolStripMenuItem";
            this.fmDriverIdentReportToolStripMenuItem.Text = "Отчет по идентификации водителей";
            this.fmDriverIdentReportToolStripMenuItem.Click += new System.EventHandler(this.fmDriverIdentReportToolStripMenuItem_Click);
            // 
            // avtoNavZonesReporttoolStripMenu
            // 
            this.avtoNavZonesReporttoolStripMenu.Name = "avtoNavZonesReporttoolStripMenu";
            this.avtoNavZonesReporttoolStripMenu.Text = "Отчет по зонам";
            this.avtoNavZonesReporttoolStripMenu.Click += new System.EventHandler(this.avtoNavZonesReporttoolStripMenu_Click);
            // 
            // altsProblemReportToolStripMenuItem
            // 
            this.altsProblemReportToolStripMenuItem.Name = "altsProblemReportToolStripMenuItem";
            this.altsProblemReportToolStripMenuItem.Text = "Отчет о проблемах";
            this.altsProblemReportToolStripMenuItem.Click += new System.EventHandler(this.altsProblemReportToolStripMenuItem_Click);
            // 
            // маршрутныйТранспортToolStripMenuItem1
            // 
            this.маршрутныйТранспортToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.routeReportToolStripMenuItem,
                this.routePointReportToolStripMenuItem});
            this.маршрутныйТранспортToolStripMenuItem1.Name = "маршрутныйТранспортToolStripMenuItem1";
            this.маршрутныйТранспортToolStripMenuItem1.Text = "Маршрутный транспорт";
            // 
            // routeReportToolStripMenuItem
            // 
            this.routeReportToolStripMenuItem.Name = "routeReportToolStripMenuItem";
            this.routeReportToolStripMenuItem.Text = "Отчет по маршрутам";
            this.routeReportToolStripMenuItem.Click += new System.EventHandler(this.routeReportToolStripMenuItem_Click);
            // 
            // routePointReportToolStripMenuItem
            // 
            this.routePointReportToolStripMenuItem.Name = "routePointReportToolStripMenuItem";
            this.routePointReportToolStripMenuItem.Text = "Отчет по остановкам";
            this.routePointReportToolStripMenuItem.Click += new System.EventHandler(this.routePointReportToolStripMenuItem_Click);
            // 
            // electroReportsToolStripMenuItem
            // 
            this.electroReportsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.electroIdentRepToolStripMenuItem,
                this.svoElecIdentReporttoolStripMenuItem,
                this.electroLateRepToolStripMenuItem});
            this.electroReportsToolStripMenuItem.Name = "electroReportsToolStripMenuItem";
            this.electroReportsToolStripMenuItem.Text = "Электронная идентификация";
            // 
            // electroIdentRepToolStripMenuItem
            // 
            this.electroIdentRepToolStripMenuItem.Name = "electroIdentRepToolStripMenuItem";
            this.electroIdentRepToolStripMenuItem.Text = "Отчет по идентификации";
            this.electroIdentRepToolStripMenuItem.Click += new System.EventHandler(this.electroIdentRepToolStripMenuItem_Click);
            // 
            // svoElecIdentReporttoolStripMenuItem
            // 
            this.svoElecIdentReporttoolStripMenuItem.Name = "svoElecIdentReporttoolStripMenuItem";
            this.svoElecIdentReporttoolStripMenuItem.Text = "Сводный отчет по идентификации";
            this.svoElecIdentReporttoolStripMenuItem.Click += new System.EventHandler(this.svoElecIdentReporttoolStripMenuItem_Click);
            // 
            // electroLateRepToolStripMenuItem
            // 
            this.electroLateRepToolStripMenuItem.Name = "electroLateRepToolStripMenuItem";
            this.electroLateRepToolStripMenuItem.Text = "Отчет по опозданиям";
            this.electroLateRepToolStripMenuItem.Click += new System.EventHandler(this.electroLateRepToolStripMenuItem_Click);
            // 
            // operatorRepsToolStripMenuItem
            // 
            this.operatorRepsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.operZoneReportToolStripMenuItem,
                this.cerberGroupActRepToolStripMenuItem});
            this.operatorRepsToolStripMenuItem.Name = "operatorRepsToolStripMenuItem";
            this.operatorRepsToolStripMenuItem.Text = "Отчеты операторов";
            // 
            // operZoneReportToolStripMenuItem
            // 
            this.operZoneReportToolStripMenuItem.Name = "operZoneReportToolStripMenuItem";
            this.operZoneReportToolStripMenuItem.Text = "Зоны операторов";
            this.operZoneReportToolStripMenuItem.Click += new System.EventHandler(this.operZoneReportToolStripMenuItem_Click);
            // 
            // cerberGroupActRepToolStripMenuItem
            // 
            this.cerberGroupActRepToolStripMenuItem.Name = "cerberGroupActRepToolStripMenuItem";
            this.cerberGroupActRepToolStripMenuItem.Text = "Действия групп";
            this.cerberGroupActRepToolStripMenuItem.Click += new System.EventHandler(this.cerberGroupActRepToolStripMenuItem_Click);
            // 
            // instrumentsToolStripMenuItem
            // 
            this.instrumentsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.agroToolStripMenuItem,
                this.telriNixToolStripMenuItem,
                this.дляРазработчиковToolStripMenuItem});
            this.instrumentsToolStripMenuItem.Name = "instrumentsToolStripMenuItem";
            this.instrumentsToolStripMenuItem.Text = "Инструменты";
            // 
            // agroToolStripMenuItem
            // 
            this.agroToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.agroZonesToolStripMenuItem,
                this.agroCultToolStripMenuItem,
                this.agroTilesToolStripMenuItem,
                this.regTilesToolStripMenuItem,
                this.setObjToZonesToolStripMenuItem});
            this.agroToolStripMenuItem.Name = "agroToolStripMenuItem";
            this.agroToolStripMenuItem.Text = "Агро";
            // 
            // agroZonesToolStripMenuItem
            // 
            this.agroZonesToolStripMenuItem.Name = "agroZonesToolStripMenuItem";
            this.agroZonesToolStripMenuItem.Text = "Агрозоны";
            this.agroZonesToolStripMenuItem.Click += new System.EventHandler(this.agroZonesToolStripMenuItem_Click);
            // 
            // agroCultToolStripMenuItem
            // 
            this.agroCultToolStripMenuItem.Name = "agroCultToolStripMenuItem";
            this.agroCultToolStripMenuItem.Text = "Культуры";
            this.agroCultToolStripMenuItem.Click += new System.EventHandler(this.agroCultToolStripMenuItem_Click);
            // 
            // agroTilesToolStripMenuItem
            // 
            this.agroTilesToolStripMenuItem.Name = "agroTilesToolStripMenuItem";
            this.agroTilesToolStripMenuItem.Text = "Обработки";
            this.agroTilesToolStripMenuItem.Click += new System.EventHandler(this.agroTilesToolStripMenuItem_Click);
            // 
            // regTilesToolStripMenuItem
            // 
            this.regTilesToolStripMenuItem.Name = "regTilesToolStripMenuItem";
            this.regTilesToolStripMenuItem.Text = "Журнал обработок";
            this.regTilesToolStripMenuItem.Click += new System.EventHandler(this.regTilesToolStripMenuItem_Click);
            // 
            // setObjToZonesToolStripMenuItem
            // 
            this.setObjToZonesToolStripMenuItem.Name = "setObjToZonesToolStripMenuItem";
            this.setObjToZonesToolStripMenuItem.Text = "Объекты в агрозонах";
            this.setObjToZonesToolStripMenuItem.Click += new System.EventHandler(this.setObjToZonesToolStripMenuItem_Click);
            // 
            // telriNixToolStripMenuItem
            // 
            this.telriNixToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.allcamsToolStripMenuItem,
                this.allDivisToolStripMenuItem,
                this.allTelriNixEventsToolStripMenuItem,
                this.cardTypesToolStripMenuItem,
                this.camToolStripItem});
            this.telriNixToolStripMenuItem.Name = "telriNixToolStripMenuItem";
            this.telriNixToolStripMenuItem.Text = "TelriNix";
            this.telriNixToolStripMenuItem.Visible = false;
            // 
            // allcamsToolStripMenuItem
            // 
            this.allcamsToolStripMenuItem.Name = "allcamsToolStripMenuItem";
            this.allcamsToolStripMenuItem.Text = "Все камеры";
            this.allcamsToolStripMenuItem.Click += new System.EventHandler(this.allcamsToolStripMenuItem_Click);
            // 
            // allDivisToolStripMenuItem
            // 
            this.allDivisToolStripMenuItem.Name = "allDivisToolStripMenuItem";
            this.allDivisToolStripMenuItem.Text = "Подразделения";
            this.allDivisToolStripMenuItem.Click += new System.EventHandler(this.allDivisToolStripMenuItem_Click);
            // 
            // allTelriNixEventsToolStripMenuItem
            // 
            this.allTelriNixEventsToolStripMenuItem.Name = "allTelriNixEventsToolStripMenuItem";
            this.allTelriNixEventsToolStripMenuItem.Text = "Все события";
            this.allTelriNixEventsToolStripMenuItem.Click += new System.EventHandler(this.allTelriNixEventsToolStripMenuItem_Click);
            // 
            // cardTypesToolStripMenuItem
            // 
            this.cardTypesToolStripMenuItem.Name = "cardTypesToolStripMenuItem";
            this.cardTypesToolStripMenuItem.Text = "Типы карточек";
            this.cardTypesToolStripMenuItem.Click += new System.EventHandler(this.cardTypesToolStripMenuItem_Click);
            // 
            // camToolStripItem
            // 
            this.camToolStripItem.Name = "camToolStripItem";
            this.camToolStripItem.Text = "Камеры на карте";
            this.camToolStripItem.Click += new System.EventHandler(this.camToolStripItem_Click);
            // 
            // дляРазработчиковToolStripMenuItem
            // 
            this.дляРазработчиковToolStripMenuItem.Name = "дляРазработчиковToolStripMenuItem";
            this.дляРазработчиковToolStripMenuItem.Text = "Для разработчиков";
            this.дляРазработчиковToolStripMenuItem.Visible = false;
            this.дляРазработчиковToolStripMenuItem.Click += new System.EventHandler(this.дляРазработчиковToolStripMenuItem_Click);
            // 
            // windowsToolStripMenuItem
            // 
            this.windowsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.cascToolStripMenuItem,
                this.vertToolStripMenuItem1,
                this.horToolStripMenuItem});
            this.windowsToolStripMenuItem.Name = "windowsToolStripMenuItem";
            this.windowsToolStripMenuItem.Text = "Окна";
            // 
            // cascToolStripMenuItem
            // 
            this.cascToolStripMenuItem.Name = "cascToolStripMenuItem";
            this.cascToolStripMenuItem.Text = "Каскадом";
            this.cascToolStripMenuItem.Click += new System.EventHandler(this.cascToolStripMenuItem_Click);
            // 
            // vertToolStripMenuItem1
            // 
            this.vertToolStripMenuItem1.Name = "vertToolStripMenuItem1";
            this.vertToolStripMenuItem1.Text = "Вертикально";
            this.vertToolStripMenuItem1.Click += new System.EventHandler(this.vertToolStripMenuItem1_Click);
            // 
            // horToolStripMenuItem
            // 
            this.horToolStripMenuItem.Name = "horToolStripMenuItem";
            this.horToolStripMenuItem.Text = "Горизонтально";
            this.horToolStripMenuItem.Click += new System.EventHandler(this.horToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Text = "Справка";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Text = "О программе";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.ConnectionStatusLabel, this.CoordStatusLabel, this.ScaleStatusLabel });
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(1024, 22);
            this.statusStrip1.TabIndex = 1;
            // 
            // ConnectionStatusLabel
            // 
            this.ConnectionStatusLabel.Name = "ConnectionStatusLabel";
            this.ConnectionStatusLabel.BackColor = System.Drawing.Color.Red;
            this.ConnectionStatusLabel.Text = "Нет соединения с сервером.";
            this.ConnectionStatusLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ConnectionStatusLabel_MouseDown);
            // 
            // CoordStatusLabel
            // 
            this.CoordStatusLabel.Name = "CoordStatusLabel";
            this.CoordStatusLabel.Spring = true;
            this.CoordStatusLabel.Text = "";
            // 
            // ScaleStatusLabel
            // 
            this.ScaleStatusLabel.Name = "ScaleStatusLabel";
            this.ScaleStatusLabel.Text = "";
            // 
            // toolStripContainer2
            // 
            this.toolStripContainer2.Dock = System.Windows.Forms.DockStyle.Top;
            this.toolStripContainer2.Name = "toolStripContainer2";
            this.toolStripContainer2.Size = new System.Drawing.Size(1024, 25);
            this.toolStripContainer2.ContentPanel.Size = new System.Drawing.Size(1024, 0);
            this.toolStripContainer2.TopToolStripPanel.Controls.Add(this.toolStrip3);
            this.toolStripContainer2.TopToolStripPanel.Controls.Add(this.toolStrip2);
            this.toolStripContainer2.TabIndex = 2;
            // 
            // toolStrip2
            // 
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.toolStripButton1,
                this.LoadMaptoolStripButton,
                this.toolStripSeparator4,
                this.NonetoolStripButton,
                this.PantoolStripButton,
                this.ZoomIntoolStripButton,
                this.ZoomOuttoolStripButton,
                this.toolStripButton2,
                this.AddrrtoolStripButton,
                this.toolStripButton4,
                this.toolStripSeparator5,
                this.toolStripButton7,
                this.toolStripButton8,
                this.toolStripButton17,
                this.toolStripButton18});
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip2.Location = new System.Drawing.Point(3, 0);
            this.toolStrip2.TabIndex = 0;
            this.toolStrip2.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStrip2_ItemClicked);
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Text = "";
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton1.Image = global::ZenlaTor.Properties.Resources.ADC_Login;
            this.toolStripButton1.ToolTipText = "Подключиться к серверу";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // LoadMaptoolStripButton
            // 
            this.LoadMaptoolStripButton.Name = "LoadMaptoolStripButton";
            this.LoadMaptoolStripButton.Text = "";
            this.LoadMaptoolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.LoadMaptoolStripButton.Image = global::ZenlaTor.Properties.Resources.AddLayer;
            this.LoadMaptoolStripButton.ToolTipText = "Открыть карту";
            this.LoadMaptoolStripButton.Click += new System.EventHandler(this.LoadMaptoolStripButton_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            // 
            // NonetoolStripButton
            // 
            this.NonetoolStripButton.Name = "NonetoolStripButton";
            this.NonetoolStripButton.Text = "";
            this.NonetoolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.NonetoolStripButton.Image = global::ZenlaTor.Properties.Resources.px;
            this.NonetoolStripButton.ToolTipText = "Выбор";
            this.NonetoolStripButton.Click += new System.EventHandler(this.NonetoolStripButton_Click);
            // 
            // PantoolStripButton
            // 
            this.PantoolStripButton.Name = "PantoolStripButton";
            this.PantoolStripButton.Text = "";
            this.PantoolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.PantoolStripButton.Image = global::ZenlaTor.Properties.Resources.side;
            this.PantoolStripButton.ToolTipText = "Перемещение";
            this.PantoolStripButton.Click += new System.EventHandler(this.PantoolStripButton_Click);
            // 
            // ZoomIntoolStripButton
            // 
            this.ZoomIntoolStripButton.Name = "ZoomIntoolStripButton";
            this.ZoomIntoolStripButton.Text = "";
            this.ZoomIntoolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ZoomIntoolStripButton.Image = global::ZenlaTor.Properties.Resources.zoom_in_normal;
            this.ZoomIntoolStripButton.ToolTipText = "Увеличить";
            this.ZoomIntoolStripButton.Click += new System.EventHandler(this.ZoomIntoolStripButton_Click);
            // 
            // ZoomOuttoolStripButton
            // 
            this.ZoomOuttoolStripButton.Name = "ZoomOuttoolStripButton";
            this.ZoomOuttoolStripButton.Text = "";
            this.ZoomOuttoolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ZoomOuttoolStripButton.Image = global::ZenlaTor.Properties.Resources.zoom_out_normal;
            this.ZoomOuttoolStripButton.ToolTipText = "Уменьшить";
            this.ZoomOuttoolStripButton.Click += new System.EventHandler(this.ZoomOuttoolStripButton_Click);
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Text = "";
            this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton2.Image = global::ZenlaTor.Properties.Resources.PropertiesHS;
            this.toolStripButton2.ToolTipText = "Вся карта";
            this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton2_Click);
            // 
            // AddrrtoolStripButton
            // 
            this.AddrrtoolStripButton.Name = "AddrrtoolStripButton";
            this.AddrrtoolStripButton.Text = "";
            this.AddrrtoolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.AddrrtoolStripButton.Image = global::ZenlaTor.Properties.Resources.search_normal;
            this.AddrrtoolStripButton.ToolTipText = "Адрес";
            this.AddrrtoolStripButton.Click += new System.EventHandler(this.AddrrtoolStripButton_Click);
            // 
            // toolStripButton4
            // 
            this.toolStripButton4.Name = "toolStripButton4";
            this.toolStripButton4.Text = "";
            this.toolStripButton4.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton4.BackColor = System.Drawing.Color.Blue;
            this.toolStripButton4.ToolTipText = "Цвет трека";
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            // 
            // toolStripButton7
            // 
            this.toolStripButton7.Name = "toolStripButton7";
            this.toolStripButton7.Text = "";
            this.toolStripButton7.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton7.Image = global::ZenlaTor.Properties.Resources.moveLeft;
            this.toolStripButton7.ToolTipText = "Скрыть панели";
            this.toolStripButton7.Click += new System.EventHandler(this.toolStripButton7_Click);
            // 
            // toolStripButton8
            // 
            this.toolStripButton8.Name = "toolStripButton8";
            this.toolStripButton8.Text = "";
            this.toolStripButton8.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton8.Image = global::ZenlaTor.Properties.Resources._in;
            this.toolStripButton8.ToolTipText = "Голосовые остановки";
            this.toolStripButton8.Click += new System.EventHandler(this.toolStripButton8_Click);
            // 
            // toolStripButton17
            // 
            this.toolStripButton17.Name = "toolStripButton17";
            this.toolStripButton17.Text = "";
            this.toolStripButton17.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton17.Image = global::ZenlaTor.Properties.Resources.grad;
            this.toolStripButton17.ToolTipText = "Адрес по координатам";
            this.toolStripButton17.Click += new System.EventHandler(this.toolStripButton17_Click);
            // 
            // toolStripButton18
            // 
            this.toolStripButton18.Name = "toolStripButton18";
            this.toolStripButton18.Text = "";
            this.toolStripButton18.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton18.Image = global::ZenlaTor.Properties.Resources.moveRight;
            this.toolStripButton18.ToolTipText = "Скрыть панель инструментов";
            this.toolStripButton18.Click += new System.EventHandler(this.toolStripButton18_Click);
            // 
            // toolStrip3
            // 
            this.toolStrip3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.SearchSplitButton,
                this.toolStripButton15,
                this.toolStripButton16});
            this.toolStrip3.Name = "toolStrip3";
            this.toolStrip3.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip3.Location = new System.Drawing.Point(400, 0);
            this.toolStrip3.TabIndex = 1;
            this.toolStrip3.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStrip3_ItemClicked);
            // 
            // SearchSplitButton
            // 
            this.SearchSplitButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.stateNumberToolStripMenuItem,
                this.vINcodeToolStripMenuItem,
                this.descriptionToolStripMenuItem});
            this.SearchSplitButton.Name = "SearchSplitButton";
            this.SearchSplitButton.Text = "";
            this.SearchSplitButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.SearchSplitButton.ToolTipText = "Поле поиска";
            this.SearchSplitButton.ButtonClick += new System.EventHandler(this.SearchSplitButton_ButtonClick);
            // 
            // stateNumberToolStripMenuItem
            // 
            this.stateNumberToolStripMenuItem.Name = "stateNumberToolStripMenuItem";
            this.stateNumberToolStripMenuItem.Text = "Гос. номер";
            this.stateNumberToolStripMenuItem.Image = global::ZenlaTor.Properties.Resources._1_1;
            this.stateNumberToolStripMenuItem.Click += new System.EventHandler(this.stateNumberToolStripMenuItem_Click);
            // 
            // vINcodeToolStripMenuItem
            // 
            this.vINcodeToolStripMenuItem.Name = "vINcodeToolStripMenuItem";
            this.vINcodeToolStripMenuItem.Text = "VIN-код";
            this.vINcodeToolStripMenuItem.Click += new System.EventHandler(this.vINcodeToolStripMenuItem_Click);
            // 
            // descriptionToolStripMenuItem
            // 
            this.descriptionToolStripMenuItem.Name = "descriptionToolStripMenuItem";
            this.descriptionToolStripMenuItem.Text = "Описание";
            this.descriptionToolStripMenuItem.Click += new System.EventHandler(this.descriptionToolStripMenuItem_Click);
            // 
            // toolStripButton15
            // 
            this.toolStripButton15.Name = "toolStripButton15";
            this.toolStripButton15.Text = "";
            this.toolStripButton15.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton15.Image = global::ZenlaTor.Properties.Resources.event_normal;
            this.toolStripButton15.Visible = false;
            this.toolStripButton15.ToolTipText = "События";
            this.toolStripButton15.Click += new System.EventHandler(this.toolStripButton15_Click);
            // 
            // toolStripButton16
            // 
            this.toolStripButton16.Name = "toolStripButton16";
            this.toolStripButton16.Text = "";
            this.toolStripButton16.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton16.Image = global::ZenlaTor.Properties.Resources.cam_normal;
            this.toolStripButton16.Visible = false;
            this.toolStripButton16.ToolTipText = "Камеры";
            this.toolStripButton16.Click += new System.EventHandler(this.toolStripButton16_Click);
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(1024, 3);
            this.splitter1.TabStop = false;
            // 
            // toolStripContainer1
            // 
            this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.Size = new System.Drawing.Size(1024, 40);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.telriNixPanel);
            this.toolStripContainer1.TopToolStripPanelVisible = false;
            this.toolStripContainer1.BottomToolStripPanelVisible = false;
            this.toolStripContainer1.LeftToolStripPanelVisible = false;
            this.toolStripContainer1.RightToolStripPanelVisible = false;
            this.toolStripContainer1.Visible = false;
            this.toolStripContainer1.TabIndex = 3;
            // 
            // telriNixPanel
            // 
            this.telriNixPanel.BackColor = System.Drawing.Color.FromArgb(46, 68, 100);
            this.telriNixPanel.Controls.Add(this.panel6);
            this.telriNixPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.telriNixPanel.Name = "telriNixPanel";
            this.telriNixPanel.Visible = false;
            this.telriNixPanel.Resize += new System.EventHandler(this.telriNixPanel_Resize);
            // 
            // panel6
            // 
            this.panel6.Controls.Add(this.button2);
            this.panel6.Controls.Add(this.textBox3);
            this.panel6.Controls.Add(this.textBox2);
            this.panel6.Controls.Add(this.textBox1);
            this.panel6.Controls.Add(this.toolStrip9);
            this.panel6.Controls.Add(this.toolStrip8);
            this.panel6.Controls.Add(this.toolStrip7);
            this.panel6.Controls.Add(this.toolStrip6);
            this.panel6.Controls.Add(this.toolStrip5);
            this.panel6.Location = new System.Drawing.Point(0, 0);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(1024, 40);
            // 
            // toolStrip5
            // 
            this.toolStrip5.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.telriNixMenuButton,
                this.telriNixTimebutton});
            this.toolStrip5.Name = "toolStrip5";
            this.toolStrip5.Dock = System.Windows.Forms.DockStyle.Left;
            this.toolStrip5.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip5.TabIndex = 0;
            // 
            // telriNixMenuButton
            // 
            this.telriNixMenuButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.telriNixReports,
                this.telriNixStatisttoolStripMenuItem,
                this.telriNixOptionsToolStripMenuItem,
                this.telriNixConfigToolStripMenuItem});
            this.telriNixMenuButton.Name = "telriNixMenuButton";
            this.telriNixMenuButton.Text = "";
            this.telriNixMenuButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.telriNixMenuButton.Image = global::ZenlaTor.Properties.Resources.menu_normal1;
            this.telriNixMenuButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.telriNixMenuButton.DropDownOpened += new System.EventHandler(this.telriNixMenuButton_DropDownOpened);
            this.telriNixMenuButton.DropDownClosed += new System.EventHandler(this.telriNixMenuButton_DropDownClosed);
            this.telriNixMenuButton.MouseHover += new System.EventHandler(this.telriNixMenuButton_MouseHover);
            this.telriNixMenuButton.MouseLeave += new System.EventHandler(this.telriNixMenuButton_MouseLeave);
            this.telriNixMenuButton.MouseEnter += new System.EventHandler(this.telriNixMenuButton_MouseEnter);
            // 
            // telriNixReports
            // 
            this.telriNixReports.Name = "telriNixReports";
            this.telriNixReports.Text = "Отчеты";
            // 
            // telriNixStatisttoolStripMenuItem
            // 
            this.telriNixStatisttoolStripMenuItem.Name = "telriNixStatisttoolStripMenuItem";
            this.telriNixStatisttoolStripMenuItem.Text = "Статистика";
            this.telriNixStatisttoolStripMenuItem.Click += new System.EventHandler(this.telriNixStatisttoolStripMenuItem_Click);
            // 
            // telriNixOptionsToolStripMenuItem
            // 
            this.telriNixOptionsToolStripMenuItem.Name = "telriNixOptionsToolStripMenuItem";
            this.telriNixOptionsToolStripMenuItem.Text = "Вид";
            this.telriNixOptionsToolStripMenuItem.Click += new System.EventHandler(this.telriNixOptionsToolStripMenuItem_Click);
            // 
            // telriNixConfigToolStripMenuItem
            // 
            this.telriNixConfigToolStripMenuItem.Name = "telriNixConfigToolStripMenuItem";
            this.telriNixConfigToolStripMenuItem.Text = "Настройки";
            this.telriNixConfigToolStripMenuItem.Click += new System.EventHandler(this.telriNixConfigToolStripMenuItem_Click);
            // 
            // telriNixTimebutton
            // 
            this.telriNixTimebutton.Name = "telriNixTimebutton";
            this.telriNixTimebutton.Text = "00:00";
            // 
            // toolStrip6
            // 
            this.toolStrip6.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.telriNixSearchToolButton});
            this.toolStrip6.Name = "toolStrip6";
            this.toolStrip6.Dock = System.Windows.Forms.DockStyle.Left;
            this.toolStrip6.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip6.TabIndex = 1;
            // 
            // telriNixSearchToolButton
            // 
            this.telriNixSearchToolButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.telriNixSearchAddressButton,
                this.telriNixSearchCamButton,
                this.telriNixSearchObjectButton,
                this.telriNixSearchEventButton});
            this.telriNixSearchToolButton.Name = "telriNixSearchToolButton";
            this.telriNixSearchToolButton.Text = "";
            this.telriNixSearchToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.telriNixSearchToolButton.Image = global::ZenlaTor.Properties.Resources.search_normal;
            this.telriNixSearchToolButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.telriNixSearchToolButton.DropDownOpened += new System.EventHandler(this.telriNixSearchToolButton_DropDownOpened);
            this.telriNixSearchToolButton.DropDownClosed += new System.EventHandler(this.telriNixSearchToolButton_DropDownClosed);
            // 
            // telriNixSearchAddressButton
            // 
            this.telriNixSearchAddressButton.Name = "telriNixSearchAddressButton";
            this.telriNixSearchAddressButton.Text = "Поиск адреса";
            this.telriNixSearchAddressButton.Click += new System.EventHandler(this.telriNixSearchAddressButton_Click);
            // 
            // telriNixSearchCamButton
            // 
            this.telriNixSearchCamButton.Name = "telriNixSearchCamButton";
            this.telriNixSearchCamButton.Text = "Поиск камеры";
            this.telriNixSearchCamButton.Click += new System.EventHandler(this.telriNixSearchCamButton_Click);
            // 
            // telriNixSearchObjectButton
            // 
            this.telriNixSearchObjectButton.Name = "telriNixSearchObjectButton";
            this.telriNixSearchObjectButton.Text = "Поиск объекта";
            this.telriNixSearchObjectButton.Click += new System.EventHandler(this.telriNixSearchObjectButton_Click);
            // 
            // telriNixSearchEventButton
            // 
            this.telriNixSearchEventButton.Name = "telriNixSearchEventButton";
            this.telriNixSearchEventButton.Text = "Поиск события";
            this.telriNixSearchEventButton.Click += new System.EventHandler(this.telriNixSearchEventButton_Click);
            // 
            // toolStrip7
            // 
            this.toolStrip7.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.telriNixZoomInButton,
                this.telriNixZoomOutButton,
                this.telriNixAllObjectsButton,
                this.telriNixAllPolicButton,
                this.telriNixAllCamsButton,
                this.telriNixAllEventsButton,
                this.telriNixDivision});
            this.toolStrip7.Name = "toolStrip7";
            this.toolStrip7.Dock = System.Windows.Forms.DockStyle.Left;
            this.toolStrip7.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip7.TabIndex = 2;
            // 
            // telriNixZoomInButton
            // 
            this.telriNixZoomInButton.Name = "telriNixZoomInButton";
            this.telriNixZoomInButton.Text = "";
            this.telriNixZoomInButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.telriNixZoomInButton.Image = global::ZenlaTor.Properties.Resources.zoom_in_normal;
            this.telriNixZoomInButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.telriNixZoomInButton.Click += new System.EventHandler(this.telriNixZoomInButton_Click);
            this.telriNixZoomInButton.CheckedChanged += new System.EventHandler(this.telriNixZoomInButton_CheckedChanged);
            // 
            // telriNixZoomOutButton
            // 
            this.telriNixZoomOutButton.Name = "telriNixZoomOutButton";
            this.telriNixZoomOutButton.Text = "";
            this.telriNixZoomOutButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.telriNixZoomOutButton.Image = global::ZenlaTor.Properties.Resources.zoom_out_normal;
            this.telriNixZoomOutButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.telriNixZoomOutButton.Click += new System.EventHandler(this.telriNixZoomOutButton_Click);
            this.telriNixZoomOutButton.CheckedChanged += new System.EventHandler(this.telriNixZoomOutButton_CheckedChanged);
            // 
            // telriNixAllObjectsButton
            // 
            this.telriNixAllObjectsButton.Name = "telriNixAllObjectsButton";
            this.telriNixAllObjectsButton.Text = "";
            this.telriNixAllObjectsButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.telriNixAllObjectsButton.CheckOnClick = true;
            this.telriNixAllObjectsButton.Image = global::ZenlaTor.Properties.Resources.auto_normal;
            this.telriNixAllObjectsButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.telriNixAllObjectsButton.Click += new System.EventHandler(this.telriNixAllObjectsButton_Click);
            this.telriNixAllObjectsButton.CheckedChanged += new System.EventHandler(this.telriNixAllObjectsButton_CheckedChanged);
            // 
            // telriNixAllPolicButton
            // 
            this.telriNixAllPolicButton.Name = "telriNixAllPolicButton";
            this.telriNixAllPolicButton.Text = "";
            this.telriNixAllPolicButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.telriNixAllPolicButton.CheckOnClick = true;
            this.telriNixAllPolicButton.Image = global::ZenlaTor.Properties.Resources.gp_normal;
            this.telriNixAllPolicButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.telriNixAllPolicButton.CheckedChanged += new System.EventHandler(this.telriNixAllPolicButton_CheckedChanged);
            // 
            // telriNixAllCamsButton
            // 
            this.telriNixAllCamsButton.Name = "telriNixAllCamsButton";
            this.telriNixAllCamsButton.Text = "";
            this.telriNixAllCamsButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.telriNixAllCamsButton.Image = global::ZenlaTor.Properties.Resources.cam_normal1;
            this.telriNixAllCamsButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.telriNixAllCamsButton.DropDownOpened += new System.EventHandler(this.telriNixAllCamsButton_DropDownOpened);
            this.telriNixAllCamsButton.DropDownClosed += new System.EventHandler(this.telriNixAllCamsButton_DropDownClosed);
            // 
            // telriNixAllEventsButton
            // 
            this.telriNixAllEventsButton.Name = "telriNixAllEventsButton";
            this.telriNixAllEventsButton.Text = "";
            this.telriNixAllEventsButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.telriNixAllEventsButton.Image = global::ZenlaTor.Properties.Resources.event_normal;
            this.telriNixAllEventsButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            // 
            // telriNixDivision
            // 
            this.telriNixDivision.Name = "telriNixDivision";
            this.telriNixDivision.Text = "";
            this.telriNixDivision.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.telriNixDivision.CheckOnClick = true;
            this.telriNixDivision.Image = global::ZenlaTor.Properties.Resources.dtp;
            this.telriNixDivision.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.telriNixDivision.CheckedChanged += new System.EventHandler(this.telriNixDivision_CheckedChanged);
            // 
            // toolStrip8
            // 
            this.toolStrip8.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.telriNixExceBatButton,
                this.telriNixLastEventButton});
            this.toolStrip8.Name = "toolStrip8";
            this.toolStrip8.Dock = System.Windows.Forms.DockStyle.Left;
            this.toolStrip8.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip8.TabIndex = 3;
            // 
            // telriNixExceBatButton
            // 
            this.telriNixExceBatButton.Name = "telriNixExceBatButton";
            this.telriNixExceBatButton.Text = "";
            this.telriNixExceBatButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.telriNixExceBatButton.Image = global::ZenlaTor.Properties.Resources.monitor_normal;
            this.telriNixExceBatButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.telriNixExceBatButton.Click += new System.EventHandler(this.telriNixExceBatButton_Click);
            this.telriNixExceBatButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.telriNixExceBatButton_MouseDown);
            this.telriNixExceBatButton.MouseUp += new System.Windows.Forms.MouseEventHandler(this.telriNixExceBatButton_MouseUp);
            // 
            // telriNixLastEventButton
            // 
            this.telriNixLastEventButton.Name = "telriNixLastEventButton";
            this.telriNixLastEventButton.Text = "";
            this.telriNixLastEventButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.telriNixLastEventButton.Image = global::ZenlaTor.Properties.Resources.event_new_normal;
            this.telriNixLastEventButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.telriNixLastEventButton.Click += new System.EventHandler(this.telriNixLastEventButton_Click);
            this.telriNixLastEventButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.telriNixLastEventButton_MouseDown);
            this.telriNixLastEventButton.MouseUp += new System.Windows.Forms.MouseEventHandler(this.telriNixLastEventButton_MouseUp);
            // 
            // toolStrip9
            // 
            this.toolStrip9.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.telriNixAddCamera});
            this.toolStrip9.Name = "toolStrip9";
            this.toolStrip9.Dock = System.Windows.Forms.DockStyle.Left;
            this.toolStrip9.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip9.TabIndex = 4;
            // 
            // telriNixAddCamera
            // 
            this.telriNixAddCamera.Name = "telriNixAddCamera";
            this.telriNixAddCamera.Text = "";
            this.telriNixAddCamera.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.telriNixAddCamera.Image = global::ZenlaTor.Properties.Resources.cam_normal_edit;
            this.telriNixAddCamera.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.telriNixAddCamera.Click += new System.EventHandler(this.telriNixAddCamera_Click);
            // 
            // textBox1 .. textBox3, button2: address to coordinates through the server (button2_Click)
            // 
            this.textBox1.Dock = System.Windows.Forms.DockStyle.Left;
            this.textBox1.Name = "textBox1";
            this.textBox1.Visible = false;
            this.textBox2.Dock = System.Windows.Forms.DockStyle.Left;
            this.textBox2.Name = "textBox2";
            this.textBox2.Visible = false;
            this.textBox3.Dock = System.Windows.Forms.DockStyle.Left;
            this.textBox3.Name = "textBox3";
            this.textBox3.Visible = false;
            this.button2.Dock = System.Windows.Forms.DockStyle.Left;
            this.button2.Name = "button2";
            this.button2.Text = "Координаты";
            this.button2.Visible = false;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // LeftPanel
            // 
            this.LeftPanel.Controls.Add(this.ObjectsTreeView);
            this.LeftPanel.Controls.Add(this.ObjectsInfoGridView);
            this.LeftPanel.Controls.Add(this.ToTime);
            this.LeftPanel.Controls.Add(this.ToDate);
            this.LeftPanel.Controls.Add(this.SinceTime);
            this.LeftPanel.Controls.Add(this.SinceDate);
            this.LeftPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.LeftPanel.Name = "LeftPanel";
            this.LeftPanel.Size = new System.Drawing.Size(270, 500);
            this.LeftPanel.TabIndex = 4;
            // 
            // SinceDate
            // 
            this.SinceDate.Dock = System.Windows.Forms.DockStyle.Top;
            this.SinceDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.SinceDate.Name = "SinceDate";
            // 
            // SinceTime
            // 
            this.SinceTime.Dock = System.Windows.Forms.DockStyle.Top;
            this.SinceTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.SinceTime.Name = "SinceTime";
            this.SinceTime.ShowUpDown = true;
            // 
            // ToDate
            // 
            this.ToDate.Dock = System.Windows.Forms.DockStyle.Top;
            this.ToDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.ToDate.Name = "ToDate";
            // 
            // ToTime
            // 
            this.ToTime.Dock = System.Windows.Forms.DockStyle.Top;
            this.ToTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.ToTime.Name = "ToTime";
            this.ToTime.ShowUpDown = true;
            // 
            // ObjectsTreeView
            // 
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectsTreeView.HideSelection = false;
            this.ObjectsTreeView.ImageIndex = 6;
            this.ObjectsTreeView.ImageList = this.ObjectsImageList;
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.SelectedImageIndex = 6;
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.TabIndex = 0;
            this.ObjectsTreeView.TreeViewNodeSorter = new MyNodeSorter();
            this.ObjectsTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.ObjectsTreeView_AfterSelect);
            this.ObjectsTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.ObjectsTreeView_AfterCheck);
            // 
            // ObjectsImageList: one image per fmPriorityEnum value (0..6); 6 is also a group or an object without data
            // 
            this.ObjectsImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.ObjectsImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.ObjectsImageList.Images.AddRange(statusImages());
            // 
            // ObjectsInfoGridView
            // 
            this.ObjectsInfoGridView.AllowUserToAddRows = false;
            this.ObjectsInfoGridView.AllowUserToDeleteRows = false;
            this.ObjectsInfoGridView.AllowUserToResizeRows = false;
            this.ObjectsInfoGridView.BackgroundColor = System.Drawing.Color.White;
            this.ObjectsInfoGridView.ColumnHeadersVisible = false;
            this.ObjectsInfoGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.ParamColumn, this.ValueColumn });
            this.ObjectsInfoGridView.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ObjectsInfoGridView.Name = "ObjectsInfoGridView";
            this.ObjectsInfoGridView.ReadOnly = true;
            this.ObjectsInfoGridView.RowHeadersVisible = false;
            this.ObjectsInfoGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.ObjectsInfoGridView.Size = new System.Drawing.Size(270, 280);
            this.ObjectsInfoGridView.TabIndex = 1;
            this.ObjectsInfoGridView.Paint += new System.Windows.Forms.PaintEventHandler(this.ObjectsInfoGridView_Paint);
            // 
            // ParamColumn
            // 
            this.ParamColumn.HeaderText = "Параметр";
            this.ParamColumn.Name = "ParamColumn";
            this.ParamColumn.Width = 120;
            // 
            // ValueColumn
            // 
            this.ValueColumn.HeaderText = "Значение";
            this.ValueColumn.Name = "ValueColumn";
            this.ValueColumn.Width = 140;
            // 
            // splitter2
            // 
            this.splitter2.Dock = System.Windows.Forms.DockStyle.Left;
            this.splitter2.Name = "splitter2";
            this.splitter2.Size = new System.Drawing.Size(3, 500);
            this.splitter2.TabStop = false;
            // 
            // AlarmsTabControl
            // 
            this.AlarmsTabControl.Controls.Add(this.CurrentTabPage);
            this.AlarmsTabControl.Controls.Add(this.CerberTabPage);
            this.AlarmsTabControl.ContextMenuStrip = this.FiltersContextMenu;
            this.AlarmsTabControl.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.AlarmsTabControl.Name = "AlarmsTabControl";
            this.AlarmsTabControl.Size = new System.Drawing.Size(1024, 190);
            this.AlarmsTabControl.TabIndex = 5;
            // 
            // CurrentTabPage
            // 
            this.CurrentTabPage.Controls.Add(this.EventDataGridView);
            this.CurrentTabPage.Name = "CurrentTabPage";
            this.CurrentTabPage.Text = "Текущие события";
            this.CurrentTabPage.UseVisualStyleBackColor = true;
            // 
            // CerberTabPage
            // 
            this.CerberTabPage.Controls.Add(this.EventCerberDataGridView);
            this.CerberTabPage.Name = "CerberTabPage";
            this.CerberTabPage.Text = "События операторов";
            this.CerberTabPage.UseVisualStyleBackColor = true;
            // 
            // EventDataGridView
            // 
            this.EventDataGridView.AllowUserToAddRows = false;
            this.EventDataGridView.AllowUserToDeleteRows = false;
            this.EventDataGridView.AllowUserToResizeRows = false;
            this.EventDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.EventDataGridView.BackgroundColor = System.Drawing.Color.White;
            this.EventDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.UidColumn, this.CheckColumn, this.MessageColumn, this.PriorityColumn, this.ObjectColumn, this.SensorColumn, this.AEndColumn, this.ZEndColumn });
            this.EventDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.EventDataGridView.MultiSelect = true;
            this.EventDataGridView.Name = "EventDataGridView";
            this.EventDataGridView.RowHeadersVisible = false;
            this.EventDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.EventDataGridView.ContextMenuStrip = this.AlarmsMenuStrip;
            this.EventDataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.EventDataGridView_CellDoubleClick);
            this.EventDataGridView.Paint += new System.Windows.Forms.PaintEventHandler(this.EventDataGridView_Paint);
            // 
            // UidColumn
            // 
            this.UidColumn.HeaderText = "Uid";
            this.UidColumn.Name = "UidColumn";
            this.UidColumn.ReadOnly = true;
            this.UidColumn.Visible = false;
            this.UidColumn.ValueType = typeof(long);
            // 
            // CheckColumn
            // 
            this.CheckColumn.HeaderText = "Просмотрено";
            this.CheckColumn.Name = "CheckColumn";
            this.CheckColumn.TrueValue = "true";
            this.CheckColumn.FalseValue = "false";
            // 
            // MessageColumn
            // 
            this.MessageColumn.HeaderText = "Сообщение";
            this.MessageColumn.Name = "MessageColumn";
            this.MessageColumn.ReadOnly = true;
            // 
            // PriorityColumn
            // 
            this.PriorityColumn.HeaderText = "Приоритет";
            this.PriorityColumn.Name = "PriorityColumn";
            this.PriorityColumn.ReadOnly = true;
            // 
            // ObjectColumn
            // 
            this.ObjectColumn.HeaderText = "Объект";
            this.ObjectColumn.Name = "ObjectColumn";
            this.ObjectColumn.ReadOnly = true;
            // 
            // SensorColumn
            // 
            this.SensorColumn.HeaderText = "Датчик / зона";
            this.SensorColumn.Name = "SensorColumn";
            this.SensorColumn.ReadOnly = true;
            // 
            // AEndColumn
            // 
            this.AEndColumn.HeaderText = "Начало";
            this.AEndColumn.Name = "AEndColumn";
            this.AEndColumn.ReadOnly = true;
            this.AEndColumn.ValueType = typeof(System.DateTime);
            // 
            // ZEndColumn
            // 
            this.ZEndColumn.HeaderText = "Окончание";
            this.ZEndColumn.Name = "ZEndColumn";
            this.ZEndColumn.ReadOnly = true;
            this.ZEndColumn.ValueType = typeof(System.DateTime);
            // 
            // EventCerberDataGridView
            // 
            this.EventCerberDataGridView.AllowUserToAddRows = false;
            this.EventCerberDataGridView.AllowUserToDeleteRows = false;
            this.EventCerberDataGridView.AllowUserToResizeRows = false;
            this.EventCerberDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.EventCerberDataGridView.BackgroundColor = System.Drawing.Color.White;
            this.EventCerberDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.cerberUidColumn, this.cerberCheckColumn, this.cerberMessageColumn, this.cerberPriorityColumn, this.cerberObjectColumn, this.cerberSensorColumn, this.cerberAEndColumn, this.cerberZEndColumn, this.cerberOperatorColumn, this.cerberAlarmGroupColumn });
            this.EventCerberDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.EventCerberDataGridView.MultiSelect = true;
            this.EventCerberDataGridView.Name = "EventCerberDataGridView";
            this.EventCerberDataGridView.RowHeadersVisible = false;
            this.EventCerberDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // cerberUidColumn
            // 
            this.cerberUidColumn.HeaderText = "Uid";
            this.cerberUidColumn.Name = "cerberUidColumn";
            this.cerberUidColumn.ReadOnly = true;
            this.cerberUidColumn.Visible = false;
            this.cerberUidColumn.ValueType = typeof(long);
            // 
            // cerberCheckColumn
            // 
            this.cerberCheckColumn.HeaderText = "Просмотрено";
            this.cerberCheckColumn.Name = "cerberCheckColumn";
            this.cerberCheckColumn.TrueValue = "true";
            this.cerberCheckColumn.FalseValue = "false";
            // 
            // cerberMessageColumn
            // 
            this.cerberMessageColumn.HeaderText = "Сообщение";
            this.cerberMessageColumn.Name = "cerberMessageColumn";
            this.cerberMessageColumn.ReadOnly = true;
            // 
            // cerberPriorityColumn
            // 
            this.cerberPriorityColumn.HeaderText = "Приоритет";
            this.cerberPriorityColumn.Name = "cerberPriorityColumn";
            this.cerberPriorityColumn.ReadOnly = true;
            // 
            // cerberObjectColumn
            // 
            this.cerberObjectColumn.HeaderText = "Объект";
            this.cerberObjectColumn.Name = "cerberObjectColumn";
            this.cerberObjectColumn.ReadOnly = true;
            // 
            // cerberSensorColumn
            // 
            this.cerberSensorColumn.HeaderText = "Датчик";
            this.cerberSensorColumn.Name = "cerberSensorColumn";
            this.cerberSensorColumn.ReadOnly = true;
            // 
            // cerberAEndColumn
            // 
            this.cerberAEndColumn.HeaderText = "Начало";
            this.cerberAEndColumn.Name = "cerberAEndColumn";
            this.cerberAEndColumn.ReadOnly = true;
            this.cerberAEndColumn.ValueType = typeof(System.DateTime);
            // 
            // cerberZEndColumn
            // 
            this.cerberZEndColumn.HeaderText = "Окончание";
            this.cerberZEndColumn.Name = "cerberZEndColumn";
            this.cerberZEndColumn.ReadOnly = true;
            this.cerberZEndColumn.ValueType = typeof(System.DateTime);
            // 
            // cerberOperatorColumn
            // 
            this.cerberOperatorColumn.HeaderText = "Оператор";
            this.cerberOperatorColumn.Name = "cerberOperatorColumn";
            this.cerberOperatorColumn.ReadOnly = true;
            // 
            // cerberAlarmGroupColumn
            // 
            this.cerberAlarmGroupColumn.HeaderText = "Группа";
            this.cerberAlarmGroupColumn.Name = "cerberAlarmGroupColumn";
            this.cerberAlarmGroupColumn.ReadOnly = true;
            // 
            // AlarmsMenuStrip
            // 
            this.AlarmsMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.showTaskToolStripMenuItem});
            this.AlarmsMenuStrip.Name = "AlarmsMenuStrip";
            this.AlarmsMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.AlarmsMenuStrip_Opening);
            // 
            // showTaskToolStripMenuItem
            // 
            this.showTaskToolStripMenuItem.Name = "showTaskToolStripMenuItem";
            this.showTaskToolStripMenuItem.Text = "Показать задание";
            this.showTaskToolStripMenuItem.Click += new System.EventHandler(this.showTaskToolStripMenuItem_Click);
            // 
            // FiltersContextMenu
            // 
            this.FiltersContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.showTaskFiltToolStripMenuItem});
            this.FiltersContextMenu.Name = "FiltersContextMenu";
            this.FiltersContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.FiltersContextMenu_Opening);
            // 
            // showTaskFiltToolStripMenuItem
            // 
            this.showTaskFiltToolStripMenuItem.Name = "showTaskFiltToolStripMenuItem";
            this.showTaskFiltToolStripMenuItem.Text = "Показать задание";
            this.showTaskFiltToolStripMenuItem.Click += new System.EventHandler(this.showTaskFiltToolStripMenuItem_Click);
            // 
            // SearchFieldsImageList: one image per searchFieldEnum value
            // 
            this.SearchFieldsImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.SearchFieldsImageList.Images.AddRange(new System.Drawing.Image[] { global::ZenlaTor.Properties.Resources.search_normal, global::ZenlaTor.Properties.Resources.ADC_Login, global::ZenlaTor.Properties.Resources._1_1, global::ZenlaTor.Properties.Resources._02_1, global::ZenlaTor.Properties.Resources._02_2, global::ZenlaTor.Properties.Resources._1_2, global::ZenlaTor.Properties.Resources.PropertiesHS });
            // 
            // PingTimer
            // 
            this.PingTimer.Interval = 30000;
            this.PingTimer.Tick += new System.EventHandler(this.PingTimer_Tick);
            // 
            // RefreshInfoTimer: its Interval is the refresh period of r_Timer (time.cfg "refresh=" overrides it)
            // 
            this.RefreshInfoTimer.Interval = 10000;
            // 
            // telriNixTimer
            // 
            this.telriNixTimer.Enabled = true;
            this.telriNixTimer.Interval = 1000;
            this.telriNixTimer.Tick += new System.EventHandler(this.telriNixTimer_Tick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1024, 740);
            this.Controls.Add(this.splitter2);
            this.Controls.Add(this.LeftPanel);
            this.Controls.Add(this.AlarmsTabControl);
            this.Controls.Add(this.toolStripContainer1);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.toolStripContainer2);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.IsMdiContainer = true;
            this.KeyPreview = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "MainForm";
            this.Text = "ZenlaTor";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.MdiChildActivate += new System.EventHandler(this.MainForm_MdiChildActivate);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.MainForm_KeyPress);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyUp);
            ((System.ComponentModel.ISupportInitialize)(this.ObjectsInfoGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventDataGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventCerberDataGridView)).EndInit();
            this.CerberTabPage.ResumeLayout(false);
            this.CerberTabPage.PerformLayout();
            this.CurrentTabPage.ResumeLayout(false);
            this.CurrentTabPage.PerformLayout();
            this.AlarmsTabControl.ResumeLayout(false);
            this.AlarmsTabControl.PerformLayout();
            this.panel6.ResumeLayout(false);
            this.panel6.PerformLayout();
            this.telriNixPanel.ResumeLayout(false);
            this.telriNixPanel.PerformLayout();
            this.LeftPanel.ResumeLayout(false);
            this.LeftPanel.PerformLayout();
            this.FiltersContextMenu.ResumeLayout(false);
            this.FiltersContextMenu.PerformLayout();
            this.AlarmsMenuStrip.ResumeLayout(false);
            this.AlarmsMenuStrip.PerformLayout();
            this.toolStrip9.ResumeLayout(false);
            this.toolStrip9.PerformLayout();
            this.toolStrip8.ResumeLayout(false);
            this.toolStrip8.PerformLayout();
            this.toolStrip7.ResumeLayout(false);
            this.toolStrip7.PerformLayout();
            this.toolStrip6.ResumeLayout(false);
            this.toolStrip6.PerformLayout();
            this.toolStrip5.ResumeLayout(false);
            this.toolStrip5.PerformLayout();
            this.toolStrip3.ResumeLayout(false);
            this.toolStrip3.PerformLayout();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.toolStripContainer2.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer2.TopToolStripPanel.PerformLayout();
            this.toolStripContainer2.ResumeLayout(false);
            this.toolStripContainer2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel ConnectionStatusLabel;
        public System.Windows.Forms.ToolStripStatusLabel CoordStatusLabel;
        public System.Windows.Forms.ToolStripStatusLabel ScaleStatusLabel;
        private System.Windows.Forms.ToolStripContainer toolStripContainer2;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStrip toolStrip3;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private System.Windows.Forms.Panel telriNixPanel;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.ToolStrip toolStrip5;
        private System.Windows.Forms.ToolStrip toolStrip6;
        private System.Windows.Forms.ToolStrip toolStrip7;
        private System.Windows.Forms.ToolStrip toolStrip8;
        private System.Windows.Forms.ToolStrip toolStrip9;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.TextBox textBox2;
        private System.Windows.Forms.TextBox textBox3;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Panel LeftPanel;
        private System.Windows.Forms.Splitter splitter2;
        private System.Windows.Forms.ImageList ObjectsImageList;
        public System.Windows.Forms.DateTimePicker SinceDate;
        public System.Windows.Forms.DateTimePicker SinceTime;
        public System.Windows.Forms.DateTimePicker ToDate;
        public System.Windows.Forms.DateTimePicker ToTime;
        private System.Windows.Forms.DataGridView ObjectsInfoGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn ParamColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ValueColumn;
        private System.Windows.Forms.TabControl AlarmsTabControl;
        private System.Windows.Forms.TabPage CurrentTabPage;
        private System.Windows.Forms.TabPage CerberTabPage;
        public System.Windows.Forms.DataGridView EventDataGridView;
        private System.Windows.Forms.DataGridView EventCerberDataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn UidColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn CheckColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn MessageColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn PriorityColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ObjectColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn SensorColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn AEndColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ZEndColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn cerberUidColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn cerberCheckColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn cerberMessageColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn cerberPriorityColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn cerberObjectColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn cerberSensorColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn cerberAEndColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn cerberZEndColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn cerberOperatorColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn cerberAlarmGroupColumn;
        private System.Windows.Forms.ContextMenuStrip AlarmsMenuStrip;
        private System.Windows.Forms.ContextMenuStrip FiltersContextMenu;
        private System.Windows.Forms.ImageList SearchFieldsImageList;
        public System.Windows.Forms.Timer PingTimer;
        public System.Windows.Forms.Timer RefreshInfoTimer;
        private System.Windows.Forms.Timer telriNixTimer;
        private System.Windows.Forms.ToolStripMenuItem serverToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ConnectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem работатьOnLineToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem mapToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newMapToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem LoadMapToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem gmoMapToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveMapToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem SaveMapAsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator10;
        private System.Windows.Forms.ToolStripMenuItem layParamsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showAllMapToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem работатьOnLineToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ObjectsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newObjectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem EditObjectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem DelObjectToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem AddgroupToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editGroupToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem delGroupToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem driverCardToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sensActivityToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fuelgraphsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem журналДатчиковновыйToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fillLocalStorageToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem observeObjectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem stopObserveObjectToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem changeIMEIToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fmFirmwareUpdateToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem journalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem списокЗаданийToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem multZonesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem voiceStopsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem driversToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fmDriverCardsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem regDriverJournalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem маршрутныйТранспортToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem маршрутыToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem перевозчикиToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem планПеревозокToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reportsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem отчетПоЗаданиямToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fmMozTaskWayToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem userObjReportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem shiftReportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rfidreportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem motorepToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fmWeightReportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fuelReportNewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fullFuelReportNewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fmWorkReportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fmDriversRepToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fmDevStatReportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fmDisconnRepToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fmDiagrReportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tempReportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sensActivToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fmAgroZonesReportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fmDriverIdentReportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem avtoNavZonesReporttoolStripMenu;
        private System.Windows.Forms.ToolStripMenuItem altsProblemReportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem маршрутныйТранспортToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem routeReportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem routePointReportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem electroReportsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem electroIdentRepToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem svoElecIdentReporttoolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem electroLateRepToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem operatorRepsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem operZoneReportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cerberGroupActRepToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem instrumentsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem agroToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem agroZonesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem agroCultToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem agroTilesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem regTilesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem setObjToZonesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem telriNixToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem allcamsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem allDivisToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem allTelriNixEventsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cardTypesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem camToolStripItem;
        private System.Windows.Forms.ToolStripMenuItem дляРазработчиковToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem windowsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cascToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem vertToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem horToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripButton LoadMaptoolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton NonetoolStripButton;
        private System.Windows.Forms.ToolStripButton PantoolStripButton;
        private System.Windows.Forms.ToolStripButton toolStripButton2;
        private System.Windows.Forms.ToolStripButton AddrrtoolStripButton;
        public System.Windows.Forms.ToolStripButton toolStripButton4;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripButton toolStripButton7;
        private System.Windows.Forms.ToolStripButton toolStripButton8;
        private System.Windows.Forms.ToolStripButton toolStripButton17;
        private System.Windows.Forms.ToolStripButton toolStripButton18;
        private System.Windows.Forms.ToolStripSplitButton SearchSplitButton;
        private System.Windows.Forms.ToolStripMenuItem stateNumberToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem vINcodeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem descriptionToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton toolStripButton15;
        private System.Windows.Forms.ToolStripButton toolStripButton16;
        private System.Windows.Forms.ToolStripMenuItem telriNixReports;
        private System.Windows.Forms.ToolStripMenuItem telriNixStatisttoolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem telriNixOptionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem telriNixConfigToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton telriNixTimebutton;
        private System.Windows.Forms.ToolStripMenuItem telriNixSearchAddressButton;
        private System.Windows.Forms.ToolStripMenuItem telriNixSearchCamButton;
        private System.Windows.Forms.ToolStripMenuItem telriNixSearchObjectButton;
        private System.Windows.Forms.ToolStripMenuItem telriNixSearchEventButton;
        private System.Windows.Forms.ToolStripButton telriNixDivision;
        private System.Windows.Forms.ToolStripButton telriNixExceBatButton;
        private System.Windows.Forms.ToolStripButton telriNixLastEventButton;
        private System.Windows.Forms.ToolStripButton telriNixAddCamera;
        private System.Windows.Forms.ToolStripMenuItem showTaskToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showTaskFiltToolStripMenuItem;
    }
}
