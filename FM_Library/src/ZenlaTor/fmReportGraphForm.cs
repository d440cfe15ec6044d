/*
 * Draws a line chart on a ZedGraph control and returns it as an Image, optionally saving it as a
 * BMP file. The getGraph overloads without segment lists pass nulls for them and call the full
 * overload. The two-argument-shorter overload always saves. The full overload styles the axes and
 * builds the main curve from xVals and yVals. It can also draw thick segments with litre labels
 * from z_x, z_y and z_v. The pane keeps its curves between calls, so later calls draw over earlier
 * ones.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ZedGraph;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using FM_Library;

namespace ZenlaTor
{
	/// <summary>
	/// A form that holds the chart control. The control is rendered to an image by getGraph.
	/// </summary>
	public class fmReportGraphForm : System.Windows.Forms.Form
	{
		private ZedGraph.ZedGraphControl zg1;
		private System.ComponentModel.IContainer components = null;

		public fmReportGraphForm()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.zg1 = new ZedGraph.ZedGraphControl();
            this.SuspendLayout();
            // 
            // zg1
            // 
            this.zg1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.zg1.IsAntiAlias = true;
            this.zg1.IsAutoScrollRange = true;
            this.zg1.IsEnableSelection = true;
            this.zg1.IsEnableVZoom = false;
            this.zg1.IsShowHScrollBar = true;
            this.zg1.IsShowPointValues = true;
            this.zg1.Location = new System.Drawing.Point(0, 0);
            this.zg1.Name = "zg1";
            this.zg1.PanModifierKeys = System.Windows.Forms.Keys.None;
            this.zg1.ScrollGrace = 0;
            this.zg1.ScrollMaxX = 0;
            this.zg1.ScrollMaxY = 0;
            this.zg1.ScrollMaxY2 = 0;
            this.zg1.ScrollMinX = 0;
            this.zg1.ScrollMinY = 0;
            this.zg1.ScrollMinY2 = 0;
            this.zg1.Size = new System.Drawing.Size(1166, 368);
            this.zg1.TabIndex = 11;
            // 
            // fmReportGraphForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1166, 368);
            this.Controls.Add(this.zg1);
            this.Name = "fmReportGraphForm";
            this.Text = "fmReportGraphForm";
            this.ResumeLayout(false);

        }
		#endregion

		public Image getGraph(string fileName, bool isDateX, List<object> xVals, List<double> yVals, string unitsY, string curveName, string Xtitle)
		{
			return getGraph(fileName, isDateX, xVals, yVals, unitsY, curveName, Xtitle, null, null, null, true);
		}

		public Image getGraph(string fileName, bool isDateX, List<object> xVals, List<double> yVals, string unitsY, string curveName, string Xtitle, bool needSave)
		{
			return getGraph(fileName, isDateX, xVals, yVals, unitsY, curveName, Xtitle, null, null, null, needSave);
		}

		private void SetSize()
		{
			zg1.Location = new Point(10, 10);
			// Leaves a 10-pixel margin on every side of the client area.
			zg1.Size = new Size(ClientRectangle.Width - 20, ClientRectangle.Height - 20);
		}

		public Image getGraph(string fileName,bool isDateX,List<object> xVals,List<double> yVals,string unitsY,string curveName,string Xtitle,List<List<DateTime>> z_x,List<List<double>> z_y,List<double> z_v,bool needSave)
		{
			// The image taken before any change is what gets returned when an input list is null
			// or empty, or when drawing throws.
			Image img = zg1.GetImage();
			if (xVals == null)
				return img;
			if(yVals==null)
				return img;
			if(xVals.Count==0)
				return img;
			if(yVals.Count==0)
				return img;
			try
			{
				// The pane is reused across calls, and its curves and text labels are never
				// cleared. The first call draws a blue curve with no legend. A second call on the
				// same form adds a red curve and shows the legend.
				GraphPane pane = zg1.GraphPane;
                // Clearing the zoom stack keeps zoom steps from an earlier call from carrying
                // over.
                pane.ZoomStack.Clear();

                pane.XAxis.Scale.FontSpec = new FontSpec(this.Font.FontFamily.Name, 18, Color.Black, false, false, false);
				pane.XAxis.Scale.FontSpec.Border.Width=0;
				pane.XAxis.Scale.FontSpec.Border.GradientFill.Type = FillType.None;
				pane.XAxis.Scale.FontSpec.Border.IsVisible = false;
				pane.XAxis.Scale.FontSpec.IsAntiAlias = true;
				pane.XAxis.Scale.FontSpec.IsDropShadow = false;
				pane.XAxis.Scale.FontSpec.Fill.Type = FillType.None;

				pane.YAxis.Scale.FontSpec = new FontSpec(this.Font.FontFamily.Name, 18, Color.Black, false, false, false);
				pane.YAxis.Scale.FontSpec.Angle = 90;
				pane.YAxis.Scale.FontSpec.Border.Width=0;
				pane.YAxis.Scale.FontSpec.Border.GradientFill.Type = FillType.None;
				pane.YAxis.Scale.FontSpec.Border.IsVisible = false;
				pane.YAxis.Scale.FontSpec.IsAntiAlias = true;
				pane.YAxis.Scale.FontSpec.IsDropShadow = false;
				pane.YAxis.Scale.FontSpec.Fill.Type = FillType.None;

				pane.XAxis.Title.FontSpec = new FontSpec(this.Font.FontFamily.Name, 18, Color.Black, false, false, false);
				pane.XAxis.Title.FontSpec.Border.Width=0;
				pane.XAxis.Title.FontSpec.Border.GradientFill.Type = FillType.None;
				pane.XAxis.Title.FontSpec.Border.IsVisible = false;
				pane.XAxis.Title.FontSpec.IsAntiAlias = true;
				pane.XAxis.Title.FontSpec.IsDropShadow = false;
				pane.XAxis.Title.FontSpec.Fill.Type = FillType.None;

				pane.XAxis.MajorGrid.PenWidth = 2;
				pane.YAxis.MajorGrid.PenWidth = 1.5f;

				pane.Title.IsVisible=false;
                if (isDateX)
                {
                    pane.XAxis.Type = AxisType.Date;
                    if (xVals.Count > 0)
                    {
                        // Only the first and last values are compared. For example, 08:00 to 20:00
                        // the same day is 12 hours, so the format is "HH:mm". A span of two days
                        // uses the full date and time.
                        if (Math.Abs((Convert.ToDateTime(xVals[0]) - Convert.ToDateTime(xVals[xVals.Count - 1])).TotalHours) <= 24)
                            pane.XAxis.Scale.Format = "HH:mm";
                        else
                            pane.XAxis.Scale.Format = "dd.MM.yy HH:mm";
                    }
                    else
                        pane.XAxis.Scale.Format = "dd.MM.yy HH:mm";
                }
                else
                {
                    pane.XAxis.Type = AxisType.Linear;
                }
				pane.XAxis.Title.Text=Xtitle;
				pane.YAxis.Title.Text="";

				pane.XAxis.MajorGrid.IsVisible = true;
				pane.YAxis.MajorGrid.IsVisible = true;
				
				pane.YAxis.MajorGrid.IsZeroLine = false;

				pane.YAxis.Scale.Align=AlignP.Inside;

				SetSize();

				zg1.IsAutoScrollRange=true;
				PointPairList points=new PointPairList();
				// yVals is read at the same index as xVals, so it needs at least as many items. If
				// it has fewer, the out-of-range exception is logged and the earlier image is
				// returned.
				for(int i=0;i<xVals.Count;i++)
				{
                    if (isDateX)
                    {
                        // Dates are parsed back from their string form with the current culture.
                        XDate x = new XDate(DateTime.Parse(xVals[i].ToString()));
                        points.Add((double)x, yVals[i]);
                    }
                    else
                        points.Add((double)xVals[i], yVals[i]);
				}
                pane.Legend.IsVisible = false;
                Color curveColor=Color.Blue;
                if (pane.CurveList.Count > 0)
                {
                    curveColor = Color.Red;
                    pane.Legend.IsVisible = true;
                }
				// z_y[i] must have as many items as z_x[i], and z_v[i] gives the amount for
				// segment i. Segment x values are always treated as dates, whatever isDateX says.
				if(z_x!=null)
				{
					for(int i=0;i<z_x.Count;i++)
					{
						PointPairList segmentPoints = new PointPairList();
						for(int j=0;j<z_x[i].Count;j++)
						{
							XDate x=new XDate(z_x[i][j]);
							segmentPoints.Add((double)x, z_y[i][j]);
						}
						if(segmentPoints.Count>0)
						{
							Color segmentColor=Color.FromArgb(42, 231, 152);
							double amount=z_v[i];
							PointF p=pane.GeneralTransform(segmentPoints[segmentPoints.Count-1].X,segmentPoints[segmentPoints.Count-1].Y,CoordType.AxisXYScale);
							// A positive amount is shown with two decimals. A negative amount is
							// shown as its absolute value with doubleToStr's default digits and
							// turns the segment red.
							string text= fmUtils.doubleToStr(amount, 2) + " л";
							if (amount < 0)
							{
								text = fmUtils.doubleToStr(Math.Abs(amount)) + " л";
                                segmentColor = Color.Red;
							}
							// The label sits at the segment's last point, one Y-axis unit above
							// it. It uses the X title font with a border and a light yellow fill.
							TextObj label = new TextObj(text, segmentPoints[segmentPoints.Count-1].X,segmentPoints[segmentPoints.Count-1].Y+1);
							label.ZOrder = ZOrder.H_BehindAll;
							label.Location.AlignH = AlignH.Left;
							label.Location.AlignV = AlignV.Bottom;
							label.FontSpec = pane.XAxis.Title.FontSpec.Clone();
							label.FontSpec.Border.Width=1;
							label.FontSpec.Border.IsVisible=true;
							label.FontSpec.Fill=new Fill(Color.LightYellow);
							pane.GraphObjList.Add(label);
							LineItem segmentCurve = pane.AddCurve("", segmentPoints, segmentColor, SymbolType.None);
							segmentCurve.Line.Width=4;
						}
					}
				}
                // The main curve is added after the segments and the red/blue choice, so the
                // colour depends only on curves left by earlier calls.
                LineItem myCurve = pane.AddCurve(curveName,points, curveColor,SymbolType.None);
				myCurve.Line.Width=2;


				// The scroll range and axes are recomputed from all curves, zoom is reset, and the
				// control is resized and invalidated before the image is taken.
				zg1.SetScrollRangeFromData();
				zg1.AxisChange();
				zg1.ZoomOutAll(pane);
				zg1.Invalidate();
				pane.AxisChange();
				SetSize();
				zg1.Invalidate();

				// Handles pending window messages, such as the repaint queued by Invalidate,
				// before the image is captured.
				Application.DoEvents();
				Image graphImage = zg1.GetImage();
				// The file is written in BMP format whatever the extension of fileName.
				if (needSave)
					graphImage.Save(fileName, ImageFormat.Bmp);
				img = graphImage;

			}
			catch(Exception ex)
			{
				fmServer.OnError(ex);
			}
			return img;
		}
	}
}
