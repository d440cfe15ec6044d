/*
 * Shows one event card read-only and lets the user set new coordinates for it by
 * Ctrl+left-clicking on the map. The constructor copies the card's coordinates into lat and lon;
 * the map click handler overwrites them and the save handler compares them with the card before
 * sending. Load subscribes OnMouseUp to the map's MouseUp only when the map's type is exactly
 * GMForm, and FormClosing unsubscribes under the same test so a closed form stops receiving
 * clicks.
 */
namespace ZenlaTor
{
	using System;
	using System.Windows.Forms;

	public partial class fmKUSPCardForm : Form
	{
		private MainForm main;
		public Form map;

		private FM_Library.fmKUSPCard crd = new FM_Library.fmKUSPCard();
		private double lat = 0;
		private double lon = 0;

		public fmKUSPCardForm(FM_Library.fmKUSPCard card, MainForm mainForm)
		{
			InitializeComponent();
			crd = card;
			main = mainForm;

			lat = card.lat;
			lon = card.lon;
		}

		private void closebutton_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void fmKUSPCardForm_Load(object sender, EventArgs e)
		{
			nkutextBox.Text = crd.kusp_uid.ToString();
			numtextBox.Text = crd.uid.ToString();
			typetextBox.Text = crd.cardTypeText;
			starttextBox.Text = crd.startDate.ToLocalTime().ToString("dd.MM.yyyy HH:mm");
			stoptextBox.Text = crd.stopDate.ToLocalTime().ToString("dd.MM.yyyy HH:mm");

			// Parts are joined in the order district, city, street, house, building, with ", "
			// only after a non-empty prefix; for example, an empty district with city "X" and
			// street "Y" gives "г. X, ул. Y".
			string addr = "";
			if (!string.IsNullOrEmpty(crd.rayon)) addr = crd.rayon + " р-н";

			if (!string.IsNullOrEmpty(crd.city))
			{
				if (!string.IsNullOrEmpty(addr)) addr += ", г. " + crd.city;
				else addr = "г. " + crd.city;
			}
			if (!string.IsNullOrEmpty(crd.street))
			{
				if (!string.IsNullOrEmpty(addr)) addr += ", ул. " + crd.street;
				else addr = "ул. " + crd.street;
			}
			if (!string.IsNullOrEmpty(crd.house))
			{
				if (!string.IsNullOrEmpty(addr)) addr += ", д. " + crd.house;
				else addr = "д. " + crd.house;
			}
			if (!string.IsNullOrEmpty(crd.korpus))
			{
				if (!string.IsNullOrEmpty(addr)) addr += ", корп. " + crd.korpus;
				else addr = "корп. " + crd.korpus;
			}

			addrrtextBox.Text = addr.Trim();
			fabulatextBox.Text = crd.fabula;

			updateLatLonText();

			// A caller may set the public map field before Load; otherwise the main form's current
			// map is used.
			if (map == null) map = (Form)main.getCurrentMap();

			if ((map != null))
				if (map.GetType() == typeof(GMForm))
					((GMForm)map).MainMap.MouseUp += OnMouseUp;
		}

		private void OnMouseUp(object sender, MouseEventArgs e)
		{
			try
			{
				// ModifierKeys must equal Control exactly, so Ctrl+Shift with a click is ignored.
				if ((e.Button == MouseButtons.Left && ModifierKeys == Keys.Control))
				{
					lon = ((GMForm)map).MainMap.XToGeo(e.X);
					lat = ((GMForm)map).MainMap.YToGeo(e.Y);
					updateLatLonText();
				}
			}
			catch (Exception ex)
			{
				MainForm.OnError(ex, true);
			}
		}
		private void checkBox1_CheckedChanged(object sender, EventArgs e)
		{

		}
		private void updateLatLonText()
		{
			// "#.0####" prints one to five decimals and no leading zero: 0 shows as ".0", 55.75 as
			// "55.75".
			latlonlabel.Text = string.Format("Широта: {0}, Долгота: {1}", lat.ToString("#.0####"), lon.ToString("#.0####"));
		}

		private void saveCoordsbutton_Click(object sender, EventArgs e)
		{
			double oldLat = crd.lat;
			double oldLon = crd.lon;
			try
			{
				// The exact double comparison skips the server call when no click changed the
				// coordinates.
				if (crd.lat == lat && crd.lon == lon)
				{
					MessageBox.Show("Координаты совпадают со старыми");
					return;
				}
				// The card is updated before the server call and set back to the old position
				// if the save fails.
				crd.lat = lat;
				crd.lon = lon;
				string s = main.client.updateKUSPCards(MainForm.Login, crd, useForNewCheckBox.Checked);
				// A non-null result is treated as an error message.
				if (s != null)
				{
					crd.lat = oldLat;
					crd.lon = oldLon;
					MessageBox.Show("Ошибка: " + s);
				}
			}
			catch (Exception ex)
			{
				crd.lat = oldLat;
				crd.lon = oldLon;
				MainForm.OnError(ex, true);
			}
		}

		private void fmKUSPCardForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if ((map != null))
				if (map.GetType() == typeof(GMForm))
					((GMForm)map).MainMap.MouseUp -= OnMouseUp;
		}
	}
}
