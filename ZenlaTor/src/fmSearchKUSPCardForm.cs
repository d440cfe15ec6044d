/*
 * A borderless, topmost dialog that looks up a KUSP card, either by a typed numeric uid or by
 * choosing an event type and then a card of that type. It then centres the current map on the card
 * and opens its detail form. On load, the type list is filled from the supplied hashtable. Picking
 * a type refills the card list from the main form's cards.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    public partial class fmSearchKUSPCardForm : Form
    {
        MainForm main;
        Form map;
        Hashtable allTps;
        public fmSearchKUSPCardForm(MainForm mainForm, Hashtable allTypes)
        {
            InitializeComponent();
            main = mainForm;
            // The map may still be null here; okbutton_Click calls getCurrentMap again before
            // giving up.
            map = mainForm.getCurrentMap();
            allTps = allTypes;
        }

        private void typecomboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing the selection disables the card list but leaves its old items in place.
            if (typecomboBox.SelectedIndex != -1)
            {
                numcomboBox.Enabled = true;
                tpClass tp = (tpClass)typecomboBox.SelectedItem;
                numcomboBox.Items.Clear();
                foreach (fmKUSPCard f in main.allKUSPCards)
                {
                    if (f.cardType == tp.id )                        
                        numcomboBox.Items.Add(f);

                }

            }
            else
                numcomboBox.Enabled = false;
        }

        private void closebutton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void fillComboBox()
        {
            typecomboBox.Items.Clear();
            tpClass tp;
            foreach (DictionaryEntry de in allTps)
            {
                tp = new tpClass();
                // The unboxing cast requires every hashtable key to be a boxed int, or it throws
                // InvalidCastException.
                tp.id = (int)de.Key;
                tp.name = de.Value.ToString();
                typecomboBox.Items.Add(tp);
            }

        }

        private class tpClass
        {
            public int id;
            public string name;
            public override string ToString()
            {
                return name;
            }
        }

        private void okbutton_Click(object sender, EventArgs e)
        {
            if (map == null)
                map = main.getCurrentMap();
            if (map == null)
            {
                MessageBox.Show("Не открыто ни одной карты");
                return;
            }

            fmKUSPCard k = null;
            // A non-empty number field takes priority, and any combo selection is ignored.
            if (!string.IsNullOrEmpty(numtextBox.Text))
            {
                long ln = 0;
                try
                {
                    // Text such as "12a" or a value beyond the long range throws here and is
                    // reported. A valid number that matches no uid leaves k null.
                    ln = Convert.ToInt64(numtextBox.Text);
                }
                catch
                {
                    MessageBox.Show("Неверный номер");
                    return;
                }

                foreach (fmKUSPCard ku in main.allKUSPCards)
                {
                    if (ku.uid == ln)
                    {
                        k = ku;
                        break;
                    }
                }

            }
            else
            {
                if (typecomboBox.SelectedIndex != -1 && numcomboBox.SelectedIndex != -1)
                {                    k = (fmKUSPCard)numcomboBox.SelectedItem;
   }
            }

            // If nothing matched or nothing was selected, the click ends without a message.
            if (k == null)
                return;


            MapsPattern.SetMapCenter(map, k.lat, k.lon);
            fmKUSPCardForm f = new fmKUSPCardForm(k, main);
            f.Show(main);

        }

        private void fmSearchKUSPCardForm_Load(object sender, EventArgs e)
        {
            fillComboBox();
        }
    }
}
