/*
 * Keeps a local list of special-lab events and shows it in a grid whose rows carry the event
 * objects in their Tag. Type names in the combo follow the enum order, so the combo index picks
 * the enum value for a new event. The create/edit form is given this form and can push results
 * back through `addEvent` and `editEvent`, which patch the local list and redraw the grid without
 * going back to the server. Deleting asks the server first and only then removes the event
 * locally.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Special-lab events (fire, road accident, crime, illegal logging): the list from
    /// loadAllTelriNixEvents; new and edited events are entered in fmCreateTelriNixEventForm, which
    /// reports back through addEvent and editEvent; events can be deleted and centred on the map.
    /// </summary>
    public partial class fmAllTelriNixEventsForm : Form
    {
        private fmServer Client;
        private MainForm main;
        private List<fmTelriNixEvent> events = new List<fmTelriNixEvent>();

        public fmAllTelriNixEventsForm(fmServer client, MainForm mainForm)
        {
            InitializeComponent();
            Client = client;
            main = mainForm;
        }

        private void fmAllTelriNixEventsForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
            fmTelriNixEvent t = new fmTelriNixEvent();
            // A throwaway instance supplies the type names; the combo order matches
            // Enum.GetValues, which addButton_Click depends on.
            foreach (fmTelriNixEventEnum tp in Enum.GetValues(typeof(fmTelriNixEventEnum)))
                typeComboBox.Items.Add(t.typeToString(tp));
            typeComboBox.SelectedIndex = 0;
            try
            {
                // On failure `events` stays the empty list, so the grid comes up empty.
                events = Client.loadAllTelriNixEvents(MainForm.Login);
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
            fillGrid();
        }

        private void fillGrid()
        {
            // The grid is always rebuilt from `events` in full instead of being patched row by
            // row.
            eventsDataGridView.Rows.Clear();
            foreach (fmTelriNixEvent ev in events)
            {
                int i = eventsDataGridView.Rows.Add(ev.time, ev.typeToString(ev.eventType), ev.name, ev.FIO, ev.role);
                // The Tag holds the event itself, so handlers read the object straight from the
                // current row.
                eventsDataGridView.Rows[i].Tag = ev;
            }
        }

        public void addEvent(fmTelriNixEvent ev)
        {
            events.Add(ev);
            fillGrid();
        }

        public void editEvent(fmTelriNixEvent ev)
        {
            // Found by uid; an event not yet listed is added, so an edit is never lost from the
            // grid.
            int i = events.FindIndex(x => x.uid == ev.uid);
            if (i >= 0) events[i] = ev; else events.Add(ev);
            fillGrid();
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            fmCreateTelriNixEventForm f = new fmCreateTelriNixEventForm(Client, main.getCurrentMap(), this);
            // Converts the combo position back to the enum value at that position.
            f.evtype = (fmTelriNixEventEnum)Enum.GetValues(typeof(fmTelriNixEventEnum)).GetValue(typeComboBox.SelectedIndex);
            f.Show(this);
        }

        private void editButton_Click(object sender, EventArgs e)
        {
            if (eventsDataGridView.CurrentRow == null) return;
            fmTelriNixEvent ev = (fmTelriNixEvent)eventsDataGridView.CurrentRow.Tag;
            fmCreateTelriNixEventForm f = new fmCreateTelriNixEventForm(Client, main.getCurrentMap(), this);
            f.isEdit = true;
            // The editor gets the same instance that is in `events` and in the row's Tag.
            f.ev = ev;
            f.evtype = ev.eventType;
            f.Show(this);
        }

        private void eventsDataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Ignores double-clicks on the header row, whose index is -1.
            if (e.RowIndex >= 0) editButton_Click(sender, e);
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            if (eventsDataGridView.CurrentRow == null) return;
            fmTelriNixEvent ev = (fmTelriNixEvent)eventsDataGridView.CurrentRow.Tag;
            if (MessageBox.Show("Удалить событие '" + ev.name + "'?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            try
            {
                string err = Client.deleteTelriNixEvent(MainForm.Login, ev);
                if (err != null)
                {
                    MessageBox.Show("Ошибка удаления события:\r\n" + err, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // Removed by reference; the Tag object is the instance stored in `events`.
                events.Remove(ev);
                fillGrid();
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, true);
            }
        }

        private void mapButton_Click(object sender, EventArgs e)
        {
            if (eventsDataGridView.CurrentRow == null) return;
            fmTelriNixEvent ev = (fmTelriNixEvent)eventsDataGridView.CurrentRow.Tag;
            // Only centres the map on the event's position; no marker is added here.
            MapsPattern.SetMapCenter(main.getCurrentMap(), ev.lat, ev.lon);
        }
    }
}
