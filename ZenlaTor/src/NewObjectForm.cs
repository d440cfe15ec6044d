using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using FM_Library;

namespace ZenlaTor
{
    /// <summary>
    /// Object editor: the object's card, its sensors and its commands. A new object is created in the
    /// terminal class chosen here; an object set through EditedObject keeps its class. After OK,
    /// EditedObject holds the object with the entered values; the caller saves it on the server.
    /// </summary>
    public partial class NewObjectForm : Form
    {
        private fmObjectGroupsGroup allGroups;
        private string alarmPath;
        private List<fmAlarmFeature> allFeatures;
        private List<fmObjectDivision> divisions;
        private List<fmDriverCardShort> driverCards;

        private fmObject editedObject = null;
        // Sensors being edited; they replace the object's sensors only on OK.
        private List<fmSensor> sensors = new List<fmSensor>();

        public NewObjectForm(fmObjectGroupsGroup AllGroups, string AlarmPath, List<fmAlarmFeature> AllFeatures,
            List<fmObjectDivision> allDivisions, List<fmDriverCardShort> DriverCards)
        {
            InitializeComponent();
            allGroups = AllGroups;
            alarmPath = AlarmPath;
            allFeatures = AllFeatures;
            // Null lists are replaced by empty ones, so the loops in Load can run over them.
            divisions = allDivisions ?? new List<fmObjectDivision>();
            driverCards = DriverCards ?? new List<fmDriverCardShort>();
        }

        /// <summary>
        /// The object being edited. Set it before ShowDialog to edit an existing object; read it
        /// after OK to get the new or changed object.
        /// </summary>
        public fmObject EditedObject
        {
            get { return editedObject; }
            set { editedObject = value; }
        }

        private void NewObjectForm_Load(object sender, EventArgs e)
        {
            Icon = MainForm.formIcon;
            foreach (fmObjectTypeEnum t in Enum.GetValues(typeof(fmObjectTypeEnum)))
                typeComboBox.Items.Add(t);
            foreach (fmObjectClassEnum c in Enum.GetValues(typeof(fmObjectClassEnum)))
                classComboBox.Items.Add(c);
            foreach (fmSensorTypeEnum s in Enum.GetValues(typeof(fmSensorTypeEnum)))
                SensorTypeColumn.Items.Add(s.ToString());
            // Groups are listed by name in the order of AllGroups.Groups.
            if (allGroups != null)
                foreach (fmObjectGroup g in allGroups.Groups)
                    groupComboBox.Items.Add(g.Name);
            // The empty item stands for "no division", as does the server's uid 0 entry.
            divisionComboBox.Items.Add("");
            foreach (fmObjectDivision d in divisions)
                if (d.uid != 0) divisionComboBox.Items.Add(d);
            driverCardComboBox.Items.Add("");
            driverCardComboBox.Items.AddRange(driverCards.ToArray());

            if (editedObject == null)
            {
                Text = "Новый объект";
                // A new object starts as a car with the OC_Fort300 terminal and the first group.
                typeComboBox.SelectedItem = fmObjectTypeEnum.OT_Car;
                classComboBox.SelectedItem = fmObjectClassEnum.OC_Fort300;
                if (groupComboBox.Items.Count > 0) groupComboBox.SelectedIndex = 0;
                divisionComboBox.SelectedIndex = 0;
                driverCardComboBox.SelectedIndex = 0;
                return;
            }

            Text = "Объект: " + editedObject.Name;
            nameTextBox.Text = editedObject.Name;
            imeiTextBox.Text = editedObject.IMEI;
            phoneTextBox.Text = editedObject.Phone;
            descriptionTextBox.Text = editedObject.Description;
            stateNumberTextBox.Text = editedObject.StateNumber;
            garageNumberTextBox.Text = editedObject.GarageNumber;
            modelTextBox.Text = editedObject.Model;
            vinTextBox.Text = editedObject.VIN;
            typeComboBox.SelectedItem = editedObject.Type;
            classComboBox.SelectedItem = editedObject.ClassType;
            // The terminal class decides the object's class on the server; it is chosen only on create.
            classComboBox.Enabled = false;
            // The IMEI is changed through the administrator's IMEI dialog.
            imeiTextBox.ReadOnly = true;
            // If the object's group is not found, IndexOf gives -1 and nothing is selected, so OK
            // asks for a group.
            if (allGroups != null) groupComboBox.SelectedIndex = allGroups.Groups.IndexOf(allGroups.getGroup(editedObject.GroupId));
            divisionComboBox.SelectedIndex = 0;
            // The search starts at 1 to skip the empty item, so every cast here is to a division.
            if (editedObject.division != null)
                for (int i = 1; i < divisionComboBox.Items.Count; i++)
                    if (((fmObjectDivision)divisionComboBox.Items[i]).uid == editedObject.division.uid)
                        divisionComboBox.SelectedIndex = i;
            driverCardComboBox.SelectedIndex = 0;
            // A card uid that matches no item leaves the empty item selected.
            for (int i = 1; i < driverCardComboBox.Items.Count; i++)
                if (((fmDriverCardShort)driverCardComboBox.Items[i]).uid == editedObject.driverCardUid)
                    driverCardComboBox.SelectedIndex = i;

            // This is a copy, so adding or removing sensors leaves the object's own list alone
            // until OK.
            sensors = new List<fmSensor>(editedObject.Sensors);
            foreach (fmSensor s in sensors)
                addSensorRow(s);
            foreach (fmCommand c in editedObject.Commands)
                commandsDataGridView.Rows.Add(c.Code, c.Description);
        }

        private void addSensorRow(fmSensor s)
        {
            int i = sensorsDataGridView.Rows.Add(s.Name, s.SensorId, s.SensorType.ToString(), s.TextOnAlarm, s.TextOnNorm, s.PlaySound, s.SoundPath);
            // OK reads each row's sensor back through Tag, so every sensor row must carry its
            // fmSensor here.
            sensorsDataGridView.Rows[i].Tag = s;
        }

        private void addSensorButton_Click(object sender, EventArgs e)
        {
            fmSensor s = fmSensor.createSensor(fmSensorTypeEnum.ST_Digital);
            // The number follows the list size, for example two sensors give "Датчик 3".
            s.Name = "Датчик " + (sensors.Count + 1);
            int id = 1;
            while (sensors.Exists(x => x.SensorId == id)) id++;
            s.SensorId = id;
            // OK rebuilds the sensors from the grid rows; this list only feeds the name and free
            // id of added sensors.
            sensors.Add(s);
            addSensorRow(s);
        }

        private void delSensorButton_Click(object sender, EventArgs e)
        {
            if (sensorsDataGridView.CurrentRow == null) return;
            sensors.Remove((fmSensor)sensorsDataGridView.CurrentRow.Tag);
            sensorsDataGridView.Rows.Remove(sensorsDataGridView.CurrentRow);
        }

        /// <summary>
        /// Priorities of the event-code sensor of TR151 and Hiton terminals are set per event code in
        /// fmSetPriorForm2.
        /// </summary>
        private void priorButton_Click(object sender, EventArgs e)
        {
            if (sensorsDataGridView.CurrentRow == null) return;
            sensorsDataGridView.EndEdit();
            fmSensor s = (fmSensor)sensorsDataGridView.CurrentRow.Tag;
            // With no class selected, UNKNOWN leaves all three terminal flags false.
            fmObjectClassEnum ct = classComboBox.SelectedItem == null ? fmObjectClassEnum.UNKNOWN : (fmObjectClassEnum)classComboBox.SelectedItem;
            fmSetPriorForm2 pf = new fmSetPriorForm2();
            pf.Prior = s.Priority;
            pf.message = s.TextOnAlarm;
            pf.TR151 = ct == fmObjectClassEnum.OC_TR151;
            pf.Hiton = ct == fmObjectClassEnum.OC_Hiton;
            pf.Granit = ct == fmObjectClassEnum.OC_Granit;
            // The priority changes only on OK and only when the dialog returns a value.
            if (pf.ShowDialog(this) == DialogResult.OK && pf.Prior != null)
                s.Priority = pf.Prior;
        }

        /// <summary>
        /// Alarm sounds are kept as file names under the client's alarm folder (AlarmPath).
        /// </summary>
        private void soundButton_Click(object sender, EventArgs e)
        {
            if (sensorsDataGridView.CurrentRow == null) return;
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Звук (*.wav)|*.wav|Все файлы (*.*)|*.*";
            if (!string.IsNullOrEmpty(alarmPath) && Directory.Exists(alarmPath)) dlg.InitialDirectory = alarmPath;
            if (dlg.ShowDialog(this) != DialogResult.OK) return;
            // Only the file name is stored. Choosing a file also turns sound on for the row.
            sensorsDataGridView.CurrentRow.Cells[SoundColumn.Index].Value = Path.GetFileName(dlg.FileName);
            sensorsDataGridView.CurrentRow.Cells[PlaySoundColumn.Index].Value = true;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // EndEdit commits a cell still being edited, so its value is read below.
            sensorsDataGridView.EndEdit();
            commandsDataGridView.EndEdit();
            if (nameTextBox.Text.Trim() == "")
            {
                MessageBox.Show("Не задано имя объекта", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (imeiTextBox.Text.Trim() == "")
            {
                MessageBox.Show("Не задан IMEI объекта", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (groupComboBox.SelectedIndex < 0)
            {
                MessageBox.Show("Не выбрана группа объекта", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (classComboBox.SelectedItem == null)
            {
                MessageBox.Show("Не выбран тип терминала", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Rows are collected into a new list first, so a rejected row returns before the
            // object is touched.
            List<fmSensor> newSensors = new List<fmSensor>();
            try
            {
                foreach (DataGridViewRow row in sensorsDataGridView.Rows)
                {
                    fmSensor s = (fmSensor)row.Tag;
                    // The type cell holds the enum name as text; it is parsed back here. A type
                    // changed in the grid replaces the sensor object below.
                    fmSensorTypeEnum st = (fmSensorTypeEnum)Enum.Parse(typeof(fmSensorTypeEnum), Convert.ToString(row.Cells[SensorTypeColumn.Index].Value));
                    // A changed type needs the sensor class of the new type; the row keeps its uid.
                    if (st != s.SensorType)
                    {
                        // The new sensor keeps the old uid and priority; the other fields are
                        // taken from the row below.
                        fmSensor ns = fmSensor.createSensor(st);
                        ns.Uid = s.Uid;
                        ns.Priority = s.Priority;
                        s = ns;
                    }
                    s.Name = Convert.ToString(row.Cells[SensorNameColumn.Index].Value);
                    // A non-numeric number cell throws FormatException, which is caught below. An
                    // empty cell gives 0.
                    s.SensorId = Convert.ToInt32(row.Cells[SensorIdColumn.Index].Value);
                    s.TextOnAlarm = Convert.ToString(row.Cells[AlarmTextColumn.Index].Value);
                    s.TextOnNorm = Convert.ToString(row.Cells[NormTextColumn.Index].Value);
                    s.PlaySound = Convert.ToBoolean(row.Cells[PlaySoundColumn.Index].Value);
                    s.SoundPath = Convert.ToString(row.Cells[SoundColumn.Index].Value);
                    if (s.Name.Trim() == "")
                    {
                        MessageBox.Show("Не задано имя датчика", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    newSensors.Add(s);
                }
            }
            catch (FormatException)
            {
                MessageBox.Show("Номер датчика должен быть числом", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // An existing object is changed in place, so the caller's reference sees the new
            // values.
            fmObject obj = editedObject;
            if (obj == null)
            {
                obj = fmObject.createObject((fmObjectClassEnum)classComboBox.SelectedItem);
                // createObject gets the class, and ClassType is also set on the result.
                obj.ClassType = (fmObjectClassEnum)classComboBox.SelectedItem;
            }
            obj.Name = nameTextBox.Text.Trim();
            obj.IMEI = imeiTextBox.Text.Trim();
            obj.Phone = phoneTextBox.Text;
            obj.Description = descriptionTextBox.Text;
            obj.StateNumber = stateNumberTextBox.Text;
            obj.GarageNumber = garageNumberTextBox.Text;
            obj.Model = modelTextBox.Text;
            obj.VIN = vinTextBox.Text;
            if (typeComboBox.SelectedItem != null) obj.Type = (fmObjectTypeEnum)typeComboBox.SelectedItem;
            // The combo items were added in the order of allGroups.Groups, so the selected index
            // is also the index into that list. This line is reached only with an index of 0 or
            // more, which exists only when allGroups was non-null.
            obj.GroupId = allGroups.Groups[groupComboBox.SelectedIndex].Uid;
            // The empty item is a string, so it yields null here, meaning no division.
            obj.division = divisionComboBox.SelectedItem as fmObjectDivision;
            fmDriverCardShort card = driverCardComboBox.SelectedItem as fmDriverCardShort;
            // With no card, the uid is 0 and the name is empty.
            obj.driverCardUid = card == null ? 0 : card.uid;
            obj.driverCardFIO = card == null ? "" : card.fio;
            obj.Sensors = newSensors;
            obj.Commands = new List<fmCommand>();
            foreach (DataGridViewRow row in commandsDataGridView.Rows)
            {
                // The commands grid allows adding rows, and its placeholder row is skipped.
                if (row.IsNewRow) continue;
                fmCommand c = new fmCommand();
                c.Code = Convert.ToString(row.Cells[CodeColumn.Index].Value);
                c.Description = Convert.ToString(row.Cells[CommandDescrColumn.Index].Value);
                // Rows without a code are dropped, even if they have a description.
                if (string.IsNullOrEmpty(c.Code)) continue;
                obj.Commands.Add(c);
            }
            editedObject = obj;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
