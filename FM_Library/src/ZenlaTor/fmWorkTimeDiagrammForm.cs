/*
 * Window that shows three time spans (idle running, parking, movement) as pie slices sized in
 * hours. The constructor stores the spans and draws the chart once; paintGraph adds one labelled
 * slice per positive span, and getImage returns the rendered chart for printing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    public class fmWorkTimeDiagrammForm : Form
    {
        private ZedGraph.ZedGraphControl zedGraphControl1;
        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Chart source data, copied from the constructor arguments.
        /// </summary>
        TimeSpan _runTime = new TimeSpan(), _parkTime = new TimeSpan(), _hhTime = new TimeSpan();

        public fmWorkTimeDiagrammForm(System.TimeSpan runTime, System.TimeSpan parkTime, System.TimeSpan hhTime )
        {
            // Must run first, since it creates the chart control used below.
            InitializeComponent();            
            _hhTime = hhTime; 
            _parkTime = parkTime; 
            _runTime = runTime;

            // Drawing errors in the constructor are ignored, so the form still opens.
            try
            {
                zedGraphControl1.GraphPane.CurveList.Clear();
                paintGraph(zedGraphControl1.GraphPane);

                zedGraphControl1.AxisChange();
                zedGraphControl1.Invalidate();
            }
            catch 
            { }
        }


        private void createButton_Click(object sender, EventArgs e)
        {
            // Clears earlier slices before redrawing so repeated calls do not stack duplicates.
            zedGraphControl1.GraphPane.CurveList.Clear();
            paintGraph(zedGraphControl1.GraphPane);

            zedGraphControl1.AxisChange();
            zedGraphControl1.Invalidate();
        }

        /// <summary>
        /// Метод отрисовывает графическую схему
        /// </summary>
        private void paintGraph(ZedGraph.GraphPane myPane)
        {
            try
            {
                myPane.Title.IsVisible = false; // убираем подпись графа
                myPane.Fill = new ZedGraph.Fill(Color.White, Color.White,45.0f); // заливка фона
                myPane.Chart.Fill.Type = ZedGraph.FillType.None; // убираем заливку области графика


                // Zero spans get no slice. Shares follow the hours: 2 h moving and 6 h parked give
                // 25% and 75%.
                if (_hhTime.TotalHours > 0) myPane.AddPieSlice(_hhTime.TotalHours, Color.Navy, Color.White, 45f, 0.01, "Холостой ход (" + timeSpanToStr(_hhTime) + ")"); //Время холостого хода
                if (_parkTime.TotalHours > 0) myPane.AddPieSlice(_parkTime.TotalHours, Color.Purple, Color.White, 45f, 0.01, "Простой (" + timeSpanToStr(_parkTime) + ")"); //Время простоя
                if (_runTime.TotalHours > 0) myPane.AddPieSlice(_runTime.TotalHours, Color.LimeGreen, Color.White, 45f, 0.01, "Движение (" + timeSpanToStr(_runTime) + ")"); //Время движения

               

            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }
        }

        /// <summary>
        /// Formats a span as days plus hours:minutes, dropping seconds: 1 day 3 h 5 min gives "1д
        /// 03:05", 45 minutes gives "00:45".
        /// </summary>
        private string timeSpanToStr( TimeSpan ts )
        {
            string ret = ts.ToString();

            try
            {
                 string days = String.Format("{0}д {1}:{2}", ts.Days, ts.Hours.ToString("00"), ts.Minutes.ToString("00"));

                 if (ts.Days == 0)
                     days = String.Format("{1}:{2}", ts.Days, ts.Hours.ToString("00"), ts.Minutes.ToString("00"));

                 ret = days;

            }
            catch (Exception e)
            {
                fmServer.OnError(e);
            }

            return ret;
        }
        /// <summary>
        /// метод возвращает изображение графика для печати
        /// </summary>
        public Image getImage()
        {
            // Renders the chart as currently drawn.
            return zedGraphControl1.GetImage();

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }



        /// <summary>
        /// Sets up a chart control that fills the whole client area.
        /// </summary>
        private void InitializeComponent()
        {
            this.zedGraphControl1 = new ZedGraph.ZedGraphControl();
            this.SuspendLayout();
            // 
            // zedGraphControl1
            // 
            this.zedGraphControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.zedGraphControl1.Location = new System.Drawing.Point(0, 0);
            this.zedGraphControl1.Name = "zedGraphControl1";
            this.zedGraphControl1.ScrollGrace = 0;
            this.zedGraphControl1.ScrollMaxX = 0;
            this.zedGraphControl1.ScrollMaxY = 0;
            this.zedGraphControl1.ScrollMaxY2 = 0;
            this.zedGraphControl1.ScrollMinX = 0;
            this.zedGraphControl1.ScrollMinY = 0;
            this.zedGraphControl1.ScrollMinY2 = 0;
            this.zedGraphControl1.Size = new System.Drawing.Size(684, 412);
            this.zedGraphControl1.TabIndex = 1;
            // 
            // fmWorkTimeDiagrammForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(684, 412);
            this.Controls.Add(this.zedGraphControl1);
            this.Name = "fmWorkTimeDiagrammForm";
            this.Text = "fmWorkTimeDiagrammForm";
            this.ResumeLayout(false);

        }
    }
}
