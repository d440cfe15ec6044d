/*
 * A map window that builds on a base map form and links its hooks to the MDI parent's controls. On
 * load it stores the parent as MainForm and subscribes handlers for alarm tips, address lookup,
 * zoom, object selection and start/end times. Those handlers read or write the parent's date
 * pickers, status labels and object tree. A table keyed by object id holds tracking info that
 * callers read and update with the latest coordinate time.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;
using FM_Library;
using MapWinGIS;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using PerpetuumSoft.Reporting.Rendering;
using System.Data.OleDb;
using System.Data.SQLite;
using FM2LocalStorage;
using LanviNo;
using PerpetuumSoft.Reporting.Resources;
using System.Linq;
using System.Data.Common;

namespace ZenlaTor
{
	public class GMO_Form : GMO.GMO_Form
	{
		public List<long> ObservableObjects = new List<long>();
		/// <summary>
		/// Keys are boxed long object ids, so lookups must pass a long: an int key of the same
		/// value would not match.
		/// </summary>
		public Hashtable ObservableObjectsInfo = new Hashtable();
		public long ObservableObjectId = -1;
		public TraceInfoClass TraceInfo = new TraceInfoClass();
		/// <summary>
		/// Set in the Load handler, so every handler that uses it depends on Load having run first.
		/// </summary>
		public MainForm parentForm;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GMO_Form));
			this.SuspendLayout();
			// 
			// GMO_Form
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(531, 305);
			this.Name = "GMO_Form";
			this.Load += new System.EventHandler(this.GMO_Form_Load);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.GMO_Form_MouseMove);
			this.ResumeLayout(false);

		}

        private System.ComponentModel.IContainer components = null;

		public GMO_Form()
		{
			this.InitializeComponent();
		}
        private void GMO_Form_Load(object sender, EventArgs e)
        {
            this.Icon = MainForm.formIcon;
            // Must come before the subscriptions below, because the alarm tip handler is taken
            // from this parent.
            parentForm = (MainForm)MdiParent;
            fillAlarmInfoTip += parentForm.fillAlarmInfoTip;

            getAddressD += GMO_Form_getAddressD;
            OverlayZoomChanged += new OverlayZoomChangedDelegate(GMO_Form_OverlayZoomChanged);
            OverlaySelectObject += new OverlaySelectObjectDelegate(GMO_Form_OverlaySelectObject);

            fillStartTime += canva_fillStartTime;
            fillEndTime += canva_fillEndTime;
            getStartTime += canva_getStartTime;

            WindowState = FormWindowState.Maximized;
        }

        private void GMO_Form_OverlaySelectObject(long ObjectId)
        {
            // Searches only group nodes and their direct children, and selects the first node
            // whose fmObject Uid matches.
            foreach (TreeNode objectGroup in ((MainForm)ParentForm).ObjectsTreeView.Nodes)
            {
                foreach (TreeNode node in objectGroup.Nodes)
                {
                    if (((fmObject)node.Tag).Uid == ObjectId)
                    {
                        ((MainForm)ParentForm).ObjectsTreeView.SelectedNode = node;
                        return;
                    }
                }
            }
            
        }

        private DateTime canva_getStartTime()
        {
            return parentForm.getSinceTime();
        }

        private void canva_fillEndTime(DateTime endTime)
        {
            // The UTC-style time from the map is converted to local time before both pickers get
            // the same value.
            parentForm.ToDate.Value = endTime.ToLocalTime();
            parentForm.ToTime.Value = endTime.ToLocalTime();
        }

        private void canva_fillStartTime(DateTime startTime)
        {
            parentForm.SinceDate.Value = startTime.ToLocalTime();
            parentForm.SinceTime.Value = startTime.ToLocalTime();
        }

        private void GMO_Form_OverlayZoomChanged(double scale)
        {
            // The format drops a leading zero, so 0.5 becomes ".5" and the next line turns it into
            // "0.5".
            var scaleText = scale.ToString("###.######");
            if (scale < 1) scaleText = "0" + scaleText;
            parentForm.ScaleStatusLabel.Text = "Масштаб: " + scaleText + " м/см";
        }

        private string GMO_Form_getAddressD(double x, double y)
        {
            string allAddress = "";

            // Passes y before x; if the result holds the "%ingit" placeholder, a second lookup
            // with the flag false fills it in.
            allAddress = parentForm.GetCurrentAddress(y, x, true);

            if (allAddress.Contains("%ingit"))
            {
                string addressIngit = parentForm.GetCurrentAddress(y, x, false);
                allAddress = allAddress.Replace("%ingit", addressIngit);
            }

            return allAddress;

        }

        public ObservableClass GetObservableInfo(long objId)
        {
            ObservableClass res = null;

            // Any failure is swallowed, so the caller gets null both for an unknown id and for an
            // error.
            try
            {
                if (ObservableObjectsInfo.ContainsKey(objId))
                {
                    res = (ObservableClass)ObservableObjectsInfo[objId];
                }
            }
            catch
            {
            }

            return res;
        }

        public void RefreshObservableInfo(long ObjId, DateTime LastCoordTime)
        {
            // Unknown ids are ignored; no new entry is created here.
            if (ObservableObjectsInfo.ContainsKey(ObjId))
            {
                ((ObservableClass)ObservableObjectsInfo[ObjId]).LastCoordTime = LastCoordTime;
            }
        }

        private void GMO_Form_MouseMove(object sender, MouseEventArgs e)
        {
            // Pixel positions become geographic values shown in degrees; values below 1 lose their
            // leading zero under this format.
            var x = this.XToGeo(e.X);
            var y = this.YToGeo(e.Y);
            ((MainForm)MdiParent).CoordStatusLabel.Text = "X = " + x.ToString("###.#####") + "° Y = " + y.ToString("###.#####") + "°";
        }
	}
}
