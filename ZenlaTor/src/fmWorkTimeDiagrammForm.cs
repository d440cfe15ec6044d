/*
 * Draws a pie chart that splits three time spans into labelled slices, each label carrying a short
 * duration text, and can hand the rendered chart out as an image. The constructor stores the spans
 * and then builds the pane. createButton_Click rebuilds it the same way: clear the curves, add the
 * slices in paintGraph, recompute the layout, repaint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZedGraph;

namespace ZenlaTor
{
    public partial class fmWorkTimeDiagrammForm : Form
    {
        /// <summary>
        /// These spans must be set before paintGraph runs, which is why the constructor assigns
        /// them before drawing.
        /// </summary>
        TimeSpan _runTime = new TimeSpan();
        TimeSpan _parkTime = new TimeSpan();
        TimeSpan _hhTime = new TimeSpan();
        public fmWorkTimeDiagrammForm(TimeSpan runTime, TimeSpan parkTime, TimeSpan hhTime)
        {
            InitializeComponent();

            _hhTime = hhTime;
            _parkTime = parkTime;
            _runTime = runTime;
            
            try 
            {
                var pane1 = zedGraphControl1.GraphPane;
                // Clearing first keeps a rebuild from stacking duplicate slices on the pane.
                pane1.CurveList.Clear();

                paintGraph(pane1);
                // AxisChange recalculates the layout for the new slices, and Invalidate then
                // forces a repaint.
                zedGraphControl1.AxisChange();
                zedGraphControl1.Invalidate();
            }
            catch {}
        }
        void createButton_Click(object sender, EventArgs e)
        {
            var pane1 = zedGraphControl1.GraphPane;
            pane1.CurveList.Clear();

            paintGraph(pane1);
            zedGraphControl1.AxisChange();
            zedGraphControl1.Invalidate();
        }
        void paintGraph(GraphPane myPane)
        {
            myPane.Title.IsVisible = false;
            myPane.Fill = new Fill(Color.White, Color.White, 45.0F);
            myPane.Chart.Fill.Type = FillType.None;

            // A slice is added only for a positive span. Slices are sized in hours, so each one
            // shows its share of the combined total.
            if (_hhTime.TotalHours > 0) myPane.AddPieSlice(_hhTime.TotalHours,
                                                   Color.Navy, Color.White, 45.0F, 0.01, "Холостой ход (" + timeSpanToStr(_hhTime) +")" );

            
            if (_parkTime.TotalHours > 0) myPane.AddPieSlice(_parkTime.TotalHours,
                                                     Color.Purple  ,  Color.White, 45.0F, 0.01,
                                                     "Простой (" + timeSpanToStr(_parkTime) + ")");
            if (_runTime.TotalHours > 0) myPane.AddPieSlice(_runTime.TotalHours,
                                                 Color.LimeGreen, Color.White, 45.0F, 0.01,
                                                  "Движение (" + timeSpanToStr(_runTime) + ")");
        }
        string timeSpanToStr(TimeSpan ts) 
        {
            string result = ts.ToString();
            try
            {
                // Truncates to whole seconds. For example, 1 day 2 h 5 min 30.7 s gives "1д
                // 02:05", and 2 h 5 min gives "02:05".
                ts = TimeSpan.FromSeconds((int)ts.TotalSeconds);
                string shortText = string.Format("{0}д {1}:{2}", ts.Days, ts.Hours.ToString("00"), ts.Minutes.ToString("00"));
                if (ts.Days == 0)
                    shortText = string.Format("{1}:{2}", ts.Days, ts.Hours.ToString("00"), ts.Minutes.ToString("00"));
                result = shortText;
            }
            catch (Exception e)
            {
                // On failure, the unformatted ts.ToString() text set above is still returned.
                MainForm.OnError(e, false);
            }
            return result;
        }
        public Image getImage()
        {
            return zedGraphControl1.GetImage();
        }
    }
}
