/*
 * Shows a report of vehicle visits to selected route stops. On load it fills a checkbox tree with
 * each route, its forward and optional backward direction, and their stops. The Create button
 * gathers the checked stops per route and asks the server for visits in the main window's period.
 * It then fills an in-memory DataSet that the embedded report reads under the name "Points".
 * CreateButton_Click depends on the Tag layout set by fillTree: the route object on top nodes, 0
 * or 1 on direction nodes, and the stop object on leaves.
 */
namespace ZenlaTor
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;
    using PerpetuumSoft.Reporting.DOM;
    using FM_Library;
    using System.Threading;


    /// <summary>
    /// fmNewRoutePointReportForm
    /// </summary>
    public class fmNewRoutePointReportForm : Form
    {
        /// <summary>
        /// Отчета вьювер
        /// </summary>
        private PerpetuumSoft.Reporting.View.ReportViewer reportViewer1;
        /// <summary>
        /// Не менять имя в нем таблица просмотра
        /// </summary>
        private TableLayoutPanel tableLayoutPanel1;
        /// <summary>
        /// Дерево объектов
        /// </summary>
        private TreeView ObjectsTreeView;
        /// <summary>
        /// Не менять имя в нем таблица 
        /// </summary>
        private TableLayoutPanel tableLayoutPanel2;
        /// <summary>
        /// Кнопка создать
        /// </summary>
        private Button CreateButton;
        /// <summary>
        /// Репорт менеджер
        /// </summary>
        private PerpetuumSoft.Reporting.Components.ReportManager reportManager;
        /// <summary>
        /// Вставной слот
        /// </summary>
        private PerpetuumSoft.Reporting.Components.InlineReportSlot inlineReportSlot1;
        /// <summary>
        /// Переменные экспорта фильтров
        /// </summary>
        private PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter pdfExportFilter1;
        /// <summary>
        /// Each export filter is created with this.components, so Dispose releases it along with
        /// the report manager and slot.
        /// </summary>
        private PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter emfExportFilter1;
        private PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter csvExportFilter1;
        private PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter excelExportFilter1;
        private PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter excelXmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter htmlExportFilter1;
        private PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter rtfExportFilter1;
        /// <summary>
        /// Дата сет1
        /// </summary>
        private System.Data.DataSet dataSet1;
        /// <summary>
        /// Holds the single header row of the report: company name, logo image and the period text.
        /// </summary>
        private System.Data.DataTable companyTable;
        private System.Data.DataColumn companyNameColumn;
        private System.Data.DataColumn companyLogoColumn;
        private System.Data.DataColumn periodColumn;
        /// <summary>
        /// Parent table. Its key is a composite string of point name, route name and direction, and
        /// Constraint1 keeps that key unique.
        /// </summary>
        private DataTable pointsTable;
        private DataColumn pointUidColumn;
        private DataColumn pointNameColumn;
        /// <summary>
        /// Child table of visit rows. point2VisitReferColumn repeats the parent's composite key,
        /// and Relation1 plus its foreign key constraint tie each visit to an existing point row.
        /// </summary>
        private DataTable visitsTable;
        private DataColumn point2VisitReferColumn;
        /// <summary>
        /// Колонка имени обектов
        /// </summary>
        private System.Data.DataColumn objNameColumn;
        /// <summary>
        /// Колонка для машин
        /// </summary>
        private System.Data.DataColumn objStateNumColumn;
        /// <summary>
        /// Колонка времени просмотра
        /// </summary>
        private System.Data.DataColumn visitTimeColumn;
        /// <summary>
        /// Перевозчик
        /// </summary>
        private System.Data.DataColumn carrierColumn;


        /// <summary>
        /// группы
        /// </summary>
        private fmObjectGroupsGroup Groups;
        /// <summary>
        /// Ссылка на осн клиент
        /// </summary>
        private fmServer Client;
        /// <summary>
        /// Переменная основного окна 
        /// </summary>
        MainForm mainForm;
        /// <summary>
        /// Список маршругов
        /// </summary>
        private List<fmRouteClass> routes;

        /// <summary>
        /// Очищает все используемы ресуры
        /// </summary>
        /// <param name="disposing">значение, укахывающее следует ли удалить все ресурсы</param>
        protected override void Dispose(bool disposing)
        {
            // components owns every component created with it in InitializeComponent, so one
            // Dispose call frees them all.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Инициализация формы создания отчета по посещению точек
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmNewRoutePointReportForm));
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters1 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters2 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters3 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters4 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters5 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters6 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            PerpetuumSoft.Reporting.Export.ExtraParameters extraParameters7 = new PerpetuumSoft.Reporting.Export.ExtraParameters();
            this.reportViewer1 = new PerpetuumSoft.Reporting.View.ReportViewer();
            this.inlineReportSlot1 = new PerpetuumSoft.Reporting.Components.InlineReportSlot(this.components);
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.ObjectsTreeView = new System.Windows.Forms.TreeView();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.CreateButton = new System.Windows.Forms.Button();
            this.reportManager = new PerpetuumSoft.Reporting.Components.ReportManager(this.components);
            this.dataSet1 = new System.Data.DataSet();
            this.pointsTable = new System.Data.DataTable();
            this.pointUidColumn = new System.Data.DataColumn();
            this.pointNameColumn = new System.Data.DataColumn();
            this.visitsTable = new System.Data.DataTable();
            this.point2VisitReferColumn = new System.Data.DataColumn();
            this.objNameColumn = new System.Data.DataColumn();
            this.objStateNumColumn = new System.Data.DataColumn();
            this.visitTimeColumn = new System.Data.DataColumn();
            this.carrierColumn = new System.Data.DataColumn();
            this.companyTable = new System.Data.DataTable();
            this.companyLogoColumn = new System.Data.DataColumn();
            this.companyNameColumn = new System.Data.DataColumn();
            this.periodColumn = new System.Data.DataColumn();
            this.pdfExportFilter1 = new PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter(this.components);
            this.emfExportFilter1 = new PerpetuumSoft.Reporting.Export.Graph.EmfExportFilter(this.components);
            this.csvExportFilter1 = new PerpetuumSoft.Reporting.Export.Csv.CsvExportFilter(this.components);
            this.excelExportFilter1 = new PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter(this.components);
            this.excelXmlExportFilter1 = new PerpetuumSoft.Reporting.Export.ExcelXml.ExcelXmlExportFilter(this.components);
            this.htmlExportFilter1 = new PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter(this.components);
            this.rtfExportFilter1 = new PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pointsTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.visitsTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.companyTable)).BeginInit();
            this.SuspendLayout();
            // 
            // reportViewer1
            // 
            this.reportViewer1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.reportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportViewer1.Location = new System.Drawing.Point(301, 0);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.PageIndex = 0;
            this.reportViewer1.ShowContent = false;
            this.reportViewer1.ShowDesigner = false;
            this.reportViewer1.ShowOpen = false;
            this.reportViewer1.ShowRefresh = false;
            this.reportViewer1.ShowSave = false;
            this.reportViewer1.ShowStatusBar = false;
            this.reportViewer1.Size = new System.Drawing.Size(674, 656);
            this.reportViewer1.Source = this.inlineReportSlot1;
            this.reportViewer1.StringRegKey = "{CDAADGAACZAADHAAC7AADAAADDAADKAAAKAAB4AACKAAB3AAB9AACBAACGAA}";
            this.reportViewer1.TabIndex = 12;
            this.reportViewer1.ViewMode = PerpetuumSoft.Reporting.View.ViewMode.Interactive;
            // 
            // inlineReportSlot1
            // 
            this.inlineReportSlot1.DocumentStream = resources.GetString("inlineReportSlot1.DocumentStream");
            this.inlineReportSlot1.ReportName = "";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 227F));
            this.tableLayoutPanel1.Controls.Add(this.ObjectsTreeView, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(301, 656);
            this.tableLayoutPanel1.TabIndex = 11;
            // 
            // ObjectsTreeView
            // 
            this.ObjectsTreeView.CheckBoxes = true;
            this.ObjectsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ObjectsTreeView.Location = new System.Drawing.Point(3, 40);
            this.ObjectsTreeView.Name = "ObjectsTreeView";
            this.ObjectsTreeView.ShowNodeToolTips = true;
            this.ObjectsTreeView.Size = new System.Drawing.Size(295, 613);
            this.ObjectsTreeView.TabIndex = 8;
            this.ObjectsTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.ObjectsTreeView_AfterCheck);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 111F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Controls.Add(this.CreateButton, 0, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(295, 31);
            this.tableLayoutPanel2.TabIndex = 7;
            // 
            // CreateButton
            // 
            this.CreateButton.Location = new System.Drawing.Point(3, 3);
            this.CreateButton.Name = "CreateButton";
            this.CreateButton.Size = new System.Drawing.Size(75, 22);
            this.CreateButton.TabIndex = 6;
            this.CreateButton.Text = "Создать";
            this.CreateButton.UseVisualStyleBackColor = true;
            this.CreateButton.Click += new System.EventHandler(this.CreateButton_Click);
            // 
            // reportManager
            // 
            this.reportManager.DataSources = new PerpetuumSoft.Reporting.Components.ObjectPointerCollection(new string[] {
            "Points"}, new object[] {
            this.dataSet1});
            this.reportManager.OwnerForm = this;
            this.reportManager.Reports.AddRange(new PerpetuumSoft.Reporting.Components.ReportSlot[] {
            this.inlineReportSlot1});
            this.reportManager.StringRegKey = "{CDAADGAACZAADHAAC7AADAAADDAADKAAAKAAB4AACKAAB3AAB9AACBAACGAA}";
            // 
            // dataSet1
            // 
            this.dataSet1.DataSetName = "NewDataSet";
            this.dataSet1.Relations.AddRange(new System.Data.DataRelation[] {
            new System.Data.DataRelation("Relation1", "pointsTable", "visitsTable", new string[] {
                        "pointUidColumn"}, new string[] {
                        "point2VisitReferColumn"}, false)});
            this.dataSet1.Tables.AddRange(new System.Data.DataTable[] {
            this.pointsTable,
            this.visitsTable,
            this.companyTable});
            // 
            // pointsTable
            // 
            this.pointsTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.pointUidColumn,
            this.pointNameColumn});
            this.pointsTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                        "pointUidColumn"}, false)});
            this.pointsTable.TableName = "pointsTable";
            // 
            // pointUidColumn
            // 
            this.pointUidColumn.ColumnName = "pointUidColumn";
            // 
            // pointNameColumn
            // 
            this.pointNameColumn.ColumnName = "pointNameColumn";
            // 
            // visitsTable
            // 
            this.visitsTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.point2VisitReferColumn,
            this.objNameColumn,
            this.objStateNumColumn,
            this.visitTimeColumn,
            this.carrierColumn});
            this.visitsTable.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.ForeignKeyConstraint("Relation1", "pointsTable", new string[] {
                        "pointUidColumn"}, new string[] {
                        "point2VisitReferColumn"}, System.Data.AcceptRejectRule.None, System.Data.Rule.None, System.Data.Rule.None)});
            this.visitsTable.TableName = "visitsTable";
            // 
            // point2VisitReferColumn
            // 
            this.point2VisitReferColumn.ColumnName = "point2VisitReferColumn";
            // 
            // objNameColumn
            // 
            this.objNameColumn.ColumnName = "objNameColumn";
            // 
            // objStateNumColumn
            // 
            this.objStateNumColumn.ColumnName = "objStateNumColumn";
            // 
            // visitTimeColumn
            // 
            this.visitTimeColumn.ColumnName = "visitTimeColumn";
            // 
            // carrierColumn
            // 
            this.carrierColumn.ColumnName = "carrierColumn";
            // 
            // companyTable
            // 
            this.companyTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.companyLogoColumn,
            this.companyNameColumn,
            this.periodColumn});
            this.companyTable.TableName = "companyTable";
            // 
            // companyLogoColumn
            // 
            this.companyLogoColumn.ColumnName = "companyLogoColumn";
            this.companyLogoColumn.DataType = typeof(object);
            // 
            // companyNameColumn
            // 
            this.companyNameColumn.ColumnName = "companyNameColumn";
            // 
            // periodColumn
            // 
            this.periodColumn.ColumnName = "periodColumn";
            // 
            // pdfExportFilter1
            // 
            this.pdfExportFilter1.Compress = true;
            this.pdfExportFilter1.ExtraParameters = extraParameters1;
            // 
            // emfExportFilter1
            // 
            this.emfExportFilter1.ExtraParameters = extraParameters2;
            // 
            // csvExportFilter1
            // 
            this.csvExportFilter1.ExtraParameters = extraParameters3;
            // 
            // excelExportFilter1
            // 
            this.excelExportFilter1.ExtraParameters = extraParameters4;
            // 
            // excelXmlExportFilter1
            // 
            this.excelXmlExportFilter1.ExtraParameters = extraParameters5;
            // 
            // htmlExportFilter1
            // 
            this.htmlExportFilter1.ExtraParameters = extraParameters6;
            this.htmlExportFilter1.Formatting = PerpetuumSoft.Reporting.Export.Html.Formatting.Relative;
            this.htmlExportFilter1.ImagesFormat = PerpetuumSoft.Reporting.Export.Html.ImagesFormat.Gif;
            this.htmlExportFilter1.InsertHyperLinks = false;
            // 
            // rtfExportFilter1
            // 
            this.rtfExportFilter1.ExtraParameters = extraParameters7;
            this.rtfExportFilter1.JpegQuality = 100;
            // 
            // fmNewRoutePointReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(975, 656);
            this.Controls.Add(this.reportViewer1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "fmNewRoutePointReportForm";
            this.Text = "Отчет по посещению точек маршрутов";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataSet1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pointsTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.visitsTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.companyTable)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Контейнер компонентов
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Переменные
        /// </summary>
        public DateTime PrevSinceDate = new DateTime(), PrevToDate = new DateTime();
        /// <summary>
        /// Список объектов
        /// </summary>
        private List<fmSourceforRoutePointReport> prev_obj = new List<fmSourceforRoutePointReport>();

        //Конструктор
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="fmNewRoutePointReportForm"/> class.
        /// </summary>
        /// <params name="groups">группы</params>
        /// <params name="client">клиент</params>
        /// <params name="main">переменная основной формы</params>
        /// <params name="_routes">список маршрутов </params>
        public fmNewRoutePointReportForm(fmObjectGroupsGroup groups, ref fmServer client, MainForm main, List<fmRouteClass> _routes)
        {
            // Controls and data tables must exist before anything else touches them; routes is
            // only read later, when OnLoad calls fillTree.
            InitializeComponent();
            Groups = groups;
            // The field copies the reference passed by ref, so a later reassignment of the
            // caller's variable is not seen here.
            Client = client;
            mainForm = main;
            routes = _routes;
        }

        /// <summary>
        /// Осуществляет событие <see cref="E:System.Windows.Forms.UserControl.Load"/>.
        /// </summary>
        /// <params name="e">эргументы события</params>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.Icon = MainForm.formIcon;

            // RegisterAdapter is called on the filter types rather than on this form's instances,
            // so the custom TextBox adapters take effect for exports of that filter type. These
            // calls run again on every load.
            PerpetuumSoft.Reporting.Export.Pdf.PdfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxPdfAdapter));
            PerpetuumSoft.Reporting.Export.Excel.ExcelExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxExcelAdapter));
            PerpetuumSoft.Reporting.Export.Html.HtmlExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxHTMLAdapter));
            PerpetuumSoft.Reporting.Export.Rtf.RtfExportFilter.RegisterAdapter(typeof(PerpetuumSoft.Reporting.DOM.TextBox), typeof(fmCustomTextBoxWordAdapter));

            // The tree is built after base.OnLoad, once the form handle and icon are set.
            fillTree();
        }

        /// <summary>
        /// Заполняет дерево по маршрутам - направлениям
        /// </summary>
        private void fillTree()
        {
            for (int i = 0; i < routes.Count; i++)
            {
                // Each route is handled separately. If one route throws, for example through
                // stopList[0] on an empty list, the error goes to MainForm.OnError and only that
                // route is skipped. Its node is added last, so no half-built node stays in the
                // tree.
                try
                {
                    TreeNode node = new TreeNode(routes[i].name);
                    node.Tag = routes[i];

                    // The direction label joins the first and last stop names; stops A, B, C give
                    // "A -> C". Tag 0 marks the forward direction for CreateButton_Click.
                    TreeNode direct1 = new TreeNode(routes[i].stopList[0].uoc.Name + " -> " + routes[i].stopList[routes[i].stopList.Count - 1].uoc.Name);
                    direct1.Tag = 0;
                    for (int j = 0; j < routes[i].stopList.Count; j++)
                    {
                        TreeNode dNode = new TreeNode(routes[i].stopList[j].uoc.Name);
                        dNode.Tag = routes[i].stopList[j];
                        direct1.Nodes.Add(dNode);
                    }
                    node.Nodes.Add(direct1);

                    // A backward direction node, tagged 1, is added only when backStopList has
                    // stops.
                    if (routes[i].backStopList.Count > 0)
                    {
                        TreeNode direct2 = new TreeNode(routes[i].backStopList[0].uoc.Name + " -> " + routes[i].backStopList[routes[i].backStopList.Count - 1].uoc.Name);
                        direct2.Tag = 1;
                        for (int j = 0; j < routes[i].backStopList.Count; j++)
                        {
                            TreeNode dNode = new TreeNode(routes[i].backStopList[j].uoc.Name);
                            dNode.Tag = routes[i].backStopList[j];
                            direct2.Nodes.Add(dNode);
                        }
                        node.Nodes.Add(direct2);
                    }

                    ObjectsTreeView.Nodes.Add(node);
                }
                catch (Exception e)
                {
                    MainForm.OnError(e, true);
                }
            }
        }

        /// <summary>
        /// Создает отчет 
        /// </summary>
        /// <params name="sender">Источник событий</params>
        /// <params name="e">Аргумент события</params>
        private void CreateButton_Click(object sender, EventArgs e)
        {
            // One source is built per route, and it is kept only if at least one of its stops is
            // checked.
            List<fmSourceforRoutePointReport> sources = new List<fmSourceforRoutePointReport>();
            for (int i = 0; i < ObjectsTreeView.Nodes.Count; i++)
            {
                fmSourceforRoutePointReport buff = new fmSourceforRoutePointReport();
                // Top-level Tags are always fmRouteClass objects, because fillTree adds nothing
                // else at that level.
                buff.routeId = ((fmRouteClass)ObjectsTreeView.Nodes[i].Tag).uid;
                bool reportErLoget = false;
                for (int j = 0; j < ObjectsTreeView.Nodes[i].Nodes.Count; j++)
                {
                    // The Tag is a boxed int, so it is compared through its text "0" or "1". The
                    // direction label is stored even when none of its stops are checked.
                    if (ObjectsTreeView.Nodes[i].Nodes[j].Tag.ToString() == "0")
                    {
                        buff.direction = ObjectsTreeView.Nodes[i].Nodes[j].Text;
                        for (int k = 0; k < ObjectsTreeView.Nodes[i].Nodes[j].Nodes.Count; k++)
                        {
                            if (ObjectsTreeView.Nodes[i].Nodes[j].Nodes[k].Checked)
                            {
                                // Leaf Tags hold the stop entries from stopList, and only their
                                // uoc part is sent to the server.
                                buff.points.Add(((UserObjAndDriving)ObjectsTreeView.Nodes[i].Nodes[j].Nodes[k].Tag).uoc);
                                reportErLoget = true;
                            }
                        }
                    }
                    if (ObjectsTreeView.Nodes[i].Nodes[j].Tag.ToString() == "1")
                    {
                        buff.backDirection = ObjectsTreeView.Nodes[i].Nodes[j].Text;
                        for (int k = 0; k < ObjectsTreeView.Nodes[i].Nodes[j].Nodes.Count; k++)
                            if (ObjectsTreeView.Nodes[i].Nodes[j].Nodes[k].Checked)
                            {
                                buff.backPoints.Add(((UserObjAndDriving)ObjectsTreeView.Nodes[i].Nodes[j].Nodes[k].Tag).uoc);
                                reportErLoget = true;
                            }
                    }
                }
                // Checking just a route node also counts, because AfterCheck has already checked
                // all of its stops.
                if (reportErLoget)
                    sources.Add(buff);
            }

            if (sources.Count == 0)
            {
                MessageBox.Show("Не выбрано ни одного пункта маршрута");
                return;
            }

            // The report period comes from the main window's time pickers.
            DateTime from_date = mainForm.getSinceTime();
            DateTime to_date = mainForm.getToTime();
            List<fmRoutePointInfo> reportData = new List<fmRoutePointInfo>();
            // The server is queried only when the period differs from the last successful one.
            // Otherwise reportData stays an empty list.
            if ((PrevSinceDate != from_date) || (PrevToDate != to_date))
            {
                TimeSpan tSpan = from_date - from_date.ToUniversalTime();
                // The wait form is modeless and owned by this form; the finally block always
                // closes it.
                WaitForm wform = new WaitForm();
                wform.Show(this);
                string errStr = null;
                try
                {
                    // While the request runs, the main window's ping and refresh timers are paused
                    // and its refresh thread is stopped, waiting up to 3000 ms for it to end. The
                    // empty catch ignores any failure while stopping.
                    if (mainForm.IsConnected)
                    {
                        mainForm.PingTimer.Enabled = false;
                        mainForm.RefreshInfoTimer.Enabled = false;
                        try
                        {
                            if (mainForm.r_Timer != null)
                                mainForm.r_Timer.Stop();
                            if (mainForm.r_thread != null)
                            {
                                mainForm.r_thread.Abort();
                                mainForm.r_thread.Join(3000);
                                mainForm.r_thread = null;
                            }
                        }
                        catch
                        { }
                    }
                    // Both period bounds are converted to UTC before the request.
                    reportData = Client.getRoutePointReport(MainForm.Login, sources, from_date.ToUniversalTime(), to_date.ToUniversalTime());
                }
                catch (Exception ex)
                {
                    // Only the message is kept, and it is shown after the wait form closes.
                    errStr = ex.Message;
                }
                finally
                {
                    // IsConnected is checked again here. The ping timer is re-enabled and a new
                    // background thread running StartRefreshInfo is started.
                    if (mainForm.IsConnected)
                    {
                        mainForm.PingTimer.Enabled = true;
                        ThreadStart myThreadDelegate = new ThreadStart(mainForm.StartRefreshInfo);
                        mainForm.r_thread = new Thread(myThreadDelegate);
                        mainForm.r_thread.IsBackground = true;
                        mainForm.r_thread.Start();
                    }
                    wform.Close();
                }
                // Returning here skips the cache update below, so the next click with the same
                // period queries the server again.
                if (errStr != null)
                {
                    MessageBox.Show("Ошибка при генерации отчета.\n" + errStr);
                    return;
                }
            }
            // The period and the sources are remembered so an unchanged period can skip the server
            // call next time.
            PrevSinceDate = from_date;
            PrevToDate = to_date;
            prev_obj = sources;
            
            // Hiding the left panel lets the Fill-docked viewer take the whole form, and the
            // Create button can no longer be pressed.
            tableLayoutPanel1.Visible = false;

            generateReport(reportData);
        }

        /// <summary>
        /// Формирует отчет
        /// </summary>
        /// <params name="data">Данные отчета (полученные с сервера)</params>
        public void generateReport(List<fmRoutePointInfo> data)
        {
            try
            {
                System.Data.DataRow r = companyTable.NewRow();
                string logoImagePath = MainForm.logoPath;
                string companyTitlePath = MainForm.companyPath;
                // The file is read with the system default encoding. If it has lines, the first
                // one replaces the fallback title. A missing file throws, and the catch below
                // aborts the whole report.
                string[] lines = System.IO.File.ReadAllLines(companyTitlePath, Encoding.Default);
                string companyTitle = "ООО \"Образец-Связь\"";
                if (lines.Length > 0)
                    companyTitle = lines[0]; 
                r[companyNameColumn] = companyTitle;
                // The logo is loaded from disk into the object-typed logo column.
                r[companyLogoColumn] = Image.FromFile(logoImagePath);
                // Both bounds use the "dd.MM.yy HH:mm" pattern joined by " - ", from the cached
                // period set in CreateButton_Click.
                r[periodColumn] = String.Format("{0} - {1}", PrevSinceDate.ToString("dd.MM.yy HH:mm"), PrevToDate.ToString("dd.MM.yy HH:mm"));
                companyTable.Rows.Add(r);

                for (int i = 0; i < data.Count; i++)
                {
                    DataRow point = pointsTable.NewRow();
                    // The key joins the three values with spaces: point "P", route "R" and
                    // direction "A -> C" give "P R A -> C". Several visits to one point produce
                    // the same key.
                    point[pointUidColumn] = data[i].pointName + " " + data[i].routeName + " " + data[i].direct;
                    point[pointNameColumn] = String.Format("{0}. Маршрут: {1}. Направление: {2}", data[i].pointName ,data[i].routeName, data[i].direct);
                    // A repeated key breaks Constraint1 and throws. The empty catch keeps the
                    // first row, and later visits still attach to it through the same key.
                    try
                    {
                        pointsTable.Rows.Add(point); 
                    }
                    catch { }

                    // Every data item becomes a visit row. Its parent point row was added or
                    // already present just above, which the foreign key requires.
                    DataRow r2 = visitsTable.NewRow();
                    r2[point2VisitReferColumn] = data[i].pointName + " " + data[i].routeName + " " + data[i].direct;
                    r2[carrierColumn] = data[i].carrierName;
                    r2[objNameColumn] = data[i].objName;
                    r2[objStateNumColumn] = data[i].gosNum; 
                    // The server time is turned into local time and stored as text in the same
                    // date pattern.
                    r2[visitTimeColumn] = data[i].visitTime.ToLocalTime().ToString("dd.MM.yy HH:mm");
                    visitsTable.Rows.Add(r2);
                }

                // The viewer rebuilds the report from dataSet1, which reportManager exposes as
                // "Points".
                reportViewer1.RefreshReport();
            }
            catch(Exception e)
            {
                // Any failure goes to the main window's error handler. Rows added before the
                // failure stay in the tables.
                MainForm.OnError(e, true);
            }
        }
        /// <summary>
        /// Checking or unchecking a node sets the same state on its children. Each child raises
        /// AfterCheck in turn, so a route click reaches its directions and every stop.
        /// </summary>
        private void ObjectsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            foreach (TreeNode node in e.Node.Nodes)
                node.Checked = e.Node.Checked;
        }

    }
}
