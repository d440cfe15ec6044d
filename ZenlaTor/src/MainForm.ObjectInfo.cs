/*
 * Fills a two-column name/value DataGridView with a picture of one tracked object: who it is,
 * where it is, when it last reported and a calibrated, colour-coded reading for each sensor.
 * ShowObjectsInfo adds the fixed identity rows first and refreshes the address from the server
 * when it is missing or stale. It then takes the object's last packet from the form's LastInfo
 * cache, or fetches it by IMEI, and parses the raw bytes with LanviNo. Gaps in IO, extended and
 * CAN data are filled from packets cached on the object, and each sensor is read by its numeric
 * SensorId, calibrated by its sensor type and ranked by its priority table into a text and a
 * colour. Summed fuel, weight, tank and level sensors collapse into one total row, and exceptions
 * are handed to OnError instead of leaving the method.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;

using AxGWXLib;
using gisOverlay;
using FM_Library;
using LanviNo;
using GMO;
using ZedGraph;
using PerpetuumSoft.Reporting.Dom;
using PerpetuumSoft.Framework.Drawing;

namespace ZenlaTor
{
	/// <summary>
	/// Главная форма программы - навигатор. Каркас программы.
	/// </summary>
    public partial class MainForm : Form
    {
        /// <summary>
        /// Appends rows to grid and does not clear it, so the caller decides whether old rows go
        /// first. The row order is fixed: name, group, phone and address, then the last-event time,
        /// one row per readable sensor, phone-tracker rows, RFID, then speed, owner and vehicle
        /// data. A packet that fails to parse returns early, so the owner and vehicle rows that
        /// follow the sensor loop are then not added.
        /// </summary>
        private void ShowObjectsInfo(fmObject obj, DataGridView grid)
        {
            // The whole body sits in one try, so any exception not caught further in goes to
            // OnError with false, and the grid keeps the rows that were added before the failure.
            try
            {
                // objType keeps its default label when obj.Type matches none of the cases below.
                // strValue is reset again for every sensor inside the loop.
                string objType = "Неизвестный объект", strValue = "Нет данных";
                // deltaInput is the offset between a sensor's SensorId and the digital input it
                // reads; e.g. with a delta of 4, SensorId 6 reads digital input 2. The same offset
                // is used both in the raw read and in the ST_Digital case below.
                int deltaInput = obj.getDelta;

                // упорядочиваем датчики
                obj.sortSensors();

                // количество аналоговых входов
                byte AINputsCount = (byte)obj.getAnalogCount;

                // Maps the object type to the label shown in the Тип row near the end of the grid.
                // A type with no case keeps the default label set above.
                switch (obj.Type)
                {
                    case fmObjectTypeEnum.OT_Car: objType = "Легковой автомобиль"; break;
                    case fmObjectTypeEnum.OT_BortTruck: objType = "Грузовой автомобиль"; break;
                    case fmObjectTypeEnum.OT_AutoTruck: objType = "Самосвал"; break;
                    case fmObjectTypeEnum.OT_Bus: objType = "Автобус"; break;
                    case fmObjectTypeEnum.OT_EvacuatTruck: objType = "Авто-эвакуатор"; break;
                    case fmObjectTypeEnum.OT_FurgonTruck: objType = "Фургон"; break;
                    case fmObjectTypeEnum.OT_MedicalTruck: objType = "Мед. автомобиль"; break;
                    case fmObjectTypeEnum.OT_SpecTruck: objType = "Спец. автомобиль"; break;
                    case fmObjectTypeEnum.OT_TraktorTruck: objType = "Тягач"; break;
                    case fmObjectTypeEnum.OT_Ship: objType = "Судно"; break;
                    case fmObjectTypeEnum.OT_Stationary: objType = "Стационарный объект"; break;
                    case fmObjectTypeEnum.OT_Tracker: objType = "Трекер"; break;
                    case fmObjectTypeEnum.OT_Train: objType = "Локомотив"; break;
                    case fmObjectTypeEnum.OT_Gazel: objType = "ГАЗель"; break;
                    case fmObjectTypeEnum.OT_Unknown: objType = "Неизвестный объект"; break;
                }

                // A group id that matches no group gives null here, and the Группа row is then
                // skipped.
                fmObjectGroup objGroup = AllGroups.getGroup(obj.GroupId);
                // index holds the grid position of the last identity row, so that the last-event
                // row can be inserted right after it once the packet has been parsed.
                int index = 0;
                DataGridViewRowCollection rows = grid.Rows;

                // rows.Add returns the index of the new row; e.g. on an empty grid the name lands
                // at 0, so the last-event row later goes to position 1.
                index = rows.Add("Имя", obj.Name);

                // When a group exists, index moves to the group row, so the last-event time is
                // placed after the group instead of directly after the name.
                if (objGroup != null) index = rows.Add("Группа", objGroup.Name);

                rows.Add("Телефон", obj.Phone);

                // The cached address is refreshed from the server when it is empty, when it
                // contains the undetermined marker in any letter case (ToLower runs before the
                // check), or when the object reports new coordinates.
                string currAddress = obj.CurrentAddress;
                if (String.IsNullOrEmpty(currAddress) || currAddress.ToLower().Contains("не определен") || obj.hasNewCoord)
                {
                    // Without a server connection the cached address is kept as it is, even when
                    // it is empty or holds the undetermined marker.
                    if (CheckServerConnection())
                    {
                        try
                        {
                            // The empty catch swallows any failure of the server call and leaves
                            // currAddress at the cached value. On success, both the old and the
                            // new address are written to the log so they can be compared.
                            currAddress = client.getAddress(Login, obj.Lat, obj.Lon, obj.GroupId);
                            addToLog(String.Format("old addr: {0}, new addr: {1}", obj.CurrentAddress, currAddress));
                        }
                        catch
                        {
                        }
                    }
                }
                // A null address skips the placeholder step.
                if (currAddress != null && currAddress.Contains("%ingit"))
                {
                    // The placeholder is filled with the result of GetCurrentAddress for the same
                    // coordinates, so an address from the server can carry a part that is resolved
                    // locally.
                    string address = GetCurrentAddress(obj.Lat, obj.Lon, false);
                    // String.Replace substitutes every occurrence of the placeholder, not only the
                    // first one.
                    currAddress = currAddress.Replace("%ingit", address);
                }

                // The address row is added even when currAddress is null or empty, so the row
                // position stays the same for every object.
                rows.Add("Адрес", currAddress);

                // The division row needs both the isTelriNix form flag and a division on the
                // object; if either is missing, no row is added.
                if (isTelriNix && obj.division != null)
                {
                    rows.Add("Подразделение", obj.division.name);
                }

                // A driver card id of zero or less means no card is bound, and the driver name row
                // is skipped.
                if (obj.driverCardUid > 0)
                {
                    rows.Add("Ф.И.О. водителя", obj.driverCardFIO);
                }

                // The resolved address is written back to the object, so a later call can reuse it
                // without asking the server, unless hasNewCoord is set again.
                obj.CurrentAddress = currAddress;
                // A null or empty description adds no row.
                if (!String.IsNullOrEmpty(obj.Description))
                    rows.Add("Описание", obj.Description);


                // определяем состояние объекта
                fmGPSInfo info = null;
                // LastInfo works as a per-IMEI cache of the latest packet. A hit skips the server
                // completely, even when the cached packet is older than one the server could
                // return.
                if (LastInfo.ContainsKey(obj.IMEI))
                {
                    info = (fmGPSInfo)LastInfo[obj.IMEI];
                }
                else
                {
                    // A fetch happens only when the server is reachable and UpdateInfoFinished is
                    // set. A call made while an update is still running leaves info null for this
                    // display.
                    if (CheckServerConnection())
                    {
                        if (UpdateInfoFinished)
                        {
                            // The server call takes a list of IMEIs, so a one-item list is sent
                            // and only the first returned entry is used.
                            List<string> IMEIS = new List<string>();
                            IMEIS.Add(obj.IMEI);
                            List<fmGPSInfo> infos = client.getLastInfo(Login, IMEIS);
                            if (infos != null && infos.Count > 0)
                            {
                                info = infos[0];
                                // Storing the result means later displays of the same object take
                                // the cache path above.
                                LastInfo[obj.IMEI] = info;
                            }
                        }
                    }
                }

                // isSpeed records whether the sensor loop produced a GPS speed row (SensorId 20).
                // If it did not, a plain speed row from obj.Speed is added after the loop for
                // objects with GPS.
                bool isSpeed = false;

                if (info != null)
                {
                    // The object's last GPS and IO packets are kept as fallbacks; paketIO supplies
                    // IO data when the current packet has none.
                    Terminal_Paket paketGPS = null;
                    Terminal_Paket paketIO = null;
                    // paket starts as a new instance, but Razbor replaces it through its out
                    // parameter.
                    Terminal_Paket paket = new Terminal_Paket();
                    if (obj.lastGPSpaket != null)
                        paketGPS = obj.lastGPSpaket;

                    if (obj.lastIOpaket != null)
                        paketIO = (Terminal_Paket)obj.lastIOpaket;

                    LanviNo.LanviNo pars = new LanviNo.LanviNo();
                    // Razbor turns the raw bytes of info.Paket into a Terminal_Paket. A false
                    // result means the bytes could not be parsed.
                    if (!pars.Razbor((byte[])info.Paket, out paket))
                    {
                        addToLog(String.Format("obj: {0}. pars.Razbor Error!", obj.Name));
                        string hex = "";
                        // Each byte becomes two uppercase hex digits, e.g. bytes 0x0A and 0xFF
                        // give 0AFF, so the packet that failed can be read from the error text.
                        for (int i = 0; i < info.Paket.Length; i++)
                            hex += info.Paket[i].ToString("X2");

                        OnError(new Exception("Bad parse Packet!" + "\r\n" + hex), false);
                        // Returning here skips the sensor rows and every row after the loop,
                        // including the owner and vehicle rows.
                        return;
                    }

                    string hex1 = "";
                    for (int i = 0; i < info.Paket.Length; i++) hex1 += info.Paket[i].ToString("X2");

                    // paket is passed by ref so the library can adjust it for the object's
                    // external power settings before any value is read from it.
                    FM_Library.fmUtils.editTPExtPowerDepence(ref paket, obj);

                    // IO_final is the IO data used for analog inputs, digital inputs and outputs.
                    // It starts from the current packet and falls back to the cached IO packet
                    // below.
                    IO_Data IO_final = paket.IOData;

                    // Inserted at index + 1 so that the last-event time sits right after the name
                    // or group row; the packet time is converted to local time for display. The
                    // index is counted in grid, while the row goes into ObjectsInfoGridView.
                    ObjectsInfoGridView.Rows.Insert((index + 1), "Последнее событие", paket.Time.ToLocalTime());

                    // Each flag marks that one sensor of a summed kind has already shown the
                    // total, so later sensors of that kind are skipped and get no row of their
                    // own.
                    bool is_fuel_summ = false;
                    bool is_weight_summ = false;
                    bool is_tank_summ = false;
                    bool is_lls_summ = false;

                    // When the current packet has no IO block, the last IO packet stored on the
                    // object is used instead.
                    if (IO_final == null && paketIO != null)
                        IO_final = paketIO.IOData;

                    // The object's IO cache is seeded from this packet only when it is still
                    // empty; an IO packet that is already cached is not replaced here.
                    if (paket.IOData != null && obj.lastIOpaket == null)
                        obj.lastIOpaket = paket;

                    // Missing extended data (counters, CAN, level sensors) is borrowed from the
                    // last packet that carried it, so those sensors still show values.
                    if (paket.ExtendedData == null && obj.lastExtendPaket != null)
                    {
                        paket.ExtendedData = obj.lastExtendPaket.ExtendedData;
                    }

                    // This must come after the IO_final fallback: getSensorValue and the summing
                    // loops read only from paket, so without it they would not see the cached IO
                    // data.
                    if (IO_final != null && paket.IOData == null)
                        paket.IOData = IO_final;



                    // последовательно, для каждого датчика, получаем значение
                    for (int si = 0; si < obj.Sensors.Count; si++)
                    {
                        // Power sensors are left out for the GLONASS terminal class.
                        if (obj.Sensors[si].SensorType == fmSensorTypeEnum.ST_ExtPower && obj.ClassType == fmObjectClassEnum.OC_GalileoSky) continue;

                        // tmpStr holds the unit or suffix printed after the value; a single space
                        // is also used below as a marker for the GPS satellite case.
                        string tmpStr = "";

                        // An exception for one sensor goes to OnError and the loop moves on, so
                        // one bad sensor only loses its own row.
                        try
                        {
                            // CreateCells builds cells that match grid's columns; cell 0 gets the
                            // sensor name and cell 1 the formatted value.
                            DataGridViewRow curRow = new DataGridViewRow();
                            curRow.CreateCells(grid);

                            // название датчика 
                            curRow.Cells[0].Value = obj.Sensors[si].Name;

                            // значение датчика
                            double sensValue = 0;
                            // The per-sensor state is reset here. The three flags decide later how
                            // the value text and the priority are formed.
                            strValue = "Нет данных";
                            bool isDigital = false;
                            bool isSignal = false;
                            bool isCode = false;

                            // Sensors with ids below 20 need IO data. When IO_final is null they
                            // are skipped entirely and get no row, because the row is only added
                            // inside this block.
                            if (obj.Sensors[si].SensorId >= 20 || IO_final != null)
                            {
                                // SensorIds up to the analog input count read the analog input
                                // with the same number; e.g. with 4 analog inputs, SensorId 3
                                // reads analog input 3.
                                if (obj.Sensors[si].SensorId <= AINputsCount && IO_final != null)
                                {
                                    sensValue = IO_final.getAnalogInputValue(obj.Sensors[si].SensorId);
                                }
                                else
                                    if ((obj.Sensors[si].SensorId < 20 && IO_final != null) ||
                                        (obj.Sensors[si].SensorId >= 36 && obj.Sensors[si].SensorId <= 45))
                                    {
                                        // Ids 36 to 45 are digital outputs 1 to 10, e.g. SensorId
                                        // 38 reads output 3. The other ids below 20 that are above
                                        // the analog count are digital inputs, shifted by
                                        // deltaInput. Either way the value is 1 for an active
                                        // state and 0 otherwise.
                                        if (obj.Sensors[si].SensorId >= 36 && obj.Sensors[si].SensorId <= 45)
                                        {
                                            if (IO_final.getDigitOutputValue(obj.Sensors[si].SensorId - 35)) sensValue = 1;
                                            else sensValue = 0;
                                        }
                                        else
                                        {
                                            if (IO_final.getDigitInputValue(obj.Sensors[si].SensorId - deltaInput)) sensValue = 1;
                                            else sensValue = 0;
                                        }
                                    }
                                    else
                                    {
                                        // CAN data comes from the current packet's extended data,
                                        // or else from the last CAN packet kept on the object. A
                                        // failure while reading the cached one is ignored, and can
                                        // then stays null.
                                        Extends_CAN can = null;
                                        if (paket.ExtendedData != null)
                                            can = paket.ExtendedData.getCAN();

                                        try
                                        {
                                            if (can == null && obj.lastCANPaket != null)
                                                can = obj.lastCANPaket.ExtendedData.getCAN();
                                        }
                                        catch { }

                                        // Ids 20 and above are fixed channel codes. A continue
                                        // inside this switch ends the whole loop iteration, so the
                                        // sensor gets no row when its data is missing.
                                        switch (obj.Sensors[si].SensorId)
                                        {
                                            // Speed comes from the GPS data. Without GPS data the
                                            // value stays 0, but the row is still shown, and
                                            // isSpeed then stops the extra speed row after the
                                            // loop.
                                            case 20: if (paket.GPSData != null) sensValue = paket.GPSData.Speed;
                                                strValue = fmUtils.doubleToStr(sensValue);
                                                tmpStr = " км/ч";
                                                isSpeed = true;
                                                break;
                                            // External and internal supply voltages come from the
                                            // terminal info block of the packet.
                                            case 21: sensValue = paket.TerminalInfo.ExtPower;
                                                strValue = fmUtils.doubleToStr(sensValue);
                                                tmpStr = " B";
                                                break;
                                            case 22: sensValue = paket.TerminalInfo.IntPower;
                                                strValue = fmUtils.doubleToStr(sensValue);
                                                tmpStr = " B";
                                                // For these two object classes the internal power
                                                // value is treated as a fraction and shown as a
                                                // percentage, e.g. 0.85 becomes 85 %.
                                                if (obj.ClassType == fmObjectClassEnum.OC_GalileoSky ||
                                                    obj.ClassType == fmObjectClassEnum.OC_SkyAndroid)
                                                {
                                                    tmpStr = " %";
                                                    sensValue = sensValue * 100;
                                                    strValue = fmUtils.doubleToStr(sensValue);
                                                }

                                                break;
                                            // Without GSM data the sensor gets no row.
                                            case 23: if (paket.GSMData != null)
                                                {
                                                    sensValue = paket.GSMData.GSMStrength;
                                                    // When the GSM state is GSM_none or GSM_unknown, the
                                                    // signal is forced to 0. The signal handling further
                                                    // down then shows "Нет сигнала".
                                                    if (paket.GSMData.State == GSMstate.GSM_none || paket.GSMData.State == GSMstate.GSM_unknown)
                                                        sensValue = 0;
                                                }
                                                else continue;
                                                strValue = fmUtils.doubleToStr(sensValue);
                                                // The % suffix tells GSM apart from GPS in the
                                                // signal handling below, where only a suffix of a
                                                // single space gets the satellite text.
                                                tmpStr = " %";
                                                isSignal = true;
                                                break;
                                            // The terminal's action number is shown as a code;
                                            // isCode later takes its label from the sensor's
                                            // priority table.
                                            case 24: sensValue = paket.TerminalInfo.ActionNumber;
                                                strValue = fmUtils.doubleToStr(sensValue);
                                                tmpStr = " ";
                                                isCode = true;
                                                break;
                                            // GPS reads 1 only for a valid fix and 0 in every
                                            // other case. Setting tmpStr to a single space marks
                                            // it as the satellite case for the signal handling
                                            // below.
                                            case 25: if (paket.GPSData == null || paket.GPSData.State != GPSstate.GPS_valid) sensValue = 0;
                                                else sensValue = 1;
                                                tmpStr = " ";
                                                if (sensValue == 0) strValue = "Нет сигнала";
                                                else
                                                {
                                                    string tmp = " спутника";
                                                    // Here 5 or more gives the plural form. The text
                                                    // shown in the grid is rebuilt later with a finer
                                                    // rule that also covers 0 and 1.
                                                    if (paket.GPSData.TrackedSatellites >= 5)
                                                        tmp = " спутников";
                                                    strValue = paket.GPSData.TrackedSatellites.ToString() + tmp;
                                                }
                                                isSignal = true;
                                                break;
                                            // These counters are read by the sensor's own counter
                                            // number. A result of -1 means no reading; the value
                                            // then stays -1 and still goes on to calibration.
                                            case 26:
                                            case 27:
                                            case 47:
                                            case 48:
                                                if (paket.ExtendedData != null)
                                                {
                                                    sensValue = paket.ExtendedData.getCounter(obj.Sensors[si].getCounterNum());
                                                    if (sensValue != -1)
                                                        strValue = fmUtils.doubleToStr(sensValue);
                                                }
                                                else continue;
                                                break;
                                            // This CAN case and the other CAN cases below need CAN
                                            // data; without it the sensor gets no row. Case 28
                                            // shows the CAN fuel counter in litres.
                                            case 28: if (can != null)
                                                {
                                                    sensValue = can.FuelCounter;
                                                    strValue = fmUtils.doubleToStr(sensValue);
                                                    tmpStr = "л";
                                                }
                                                else continue;
                                                break;
                                            case 29: if (can != null)
                                                {
                                                    // Reads CAN fuel level channel 1. A result of -1
                                                    // means no reading, and the row is skipped.
                                                    double fuel = can.getCANfuel(1);
                                                    if (fuel == -1) continue;
                                                    sensValue = fuel;
                                                    strValue = fmUtils.doubleToStr(sensValue); ;
                                                    tmpStr = "%";
                                                }
                                                else continue;
                                                break;
                                            case 30: if (can != null)
                                                {
                                                    sensValue = can.RPM;
                                                    strValue = fmUtils.doubleToStr(sensValue);
                                                    tmpStr = "об/мин";
                                                }
                                                else continue;
                                                break;
                                            case 31: if (can != null)
                                                {
                                                    if (sensValue == -40) continue;
                                                    sensValue = can.Temp;
                                                    strValue = fmUtils.doubleToStr(sensValue);
                                                    tmpStr = "C";
                                                }
                                                else continue;
                                                break;
                                            // Cases 32, 33 and 34 read the load on axles 1, 2 and
                                            // 3 from CAN. A load of zero or less, or no CAN data
                                            // at all, gives no row.
                                            case 32:
                                                {
                                                    sensValue = -1;
                                                    tmpStr = "кг";
                                                    if (can != null)
                                                    {
                                                        if (can.getCANnagruzkaOsi(1) > 0)
                                                        {
                                                            sensValue = can.getCANnagruzkaOsi(1);
                                                            strValue = fmUtils.doubleToStr(sensValue);
                                                        }
                                                        else
                                                            continue;
                                                    }
                                                    else
                                                        continue;
                                                }
                                                break;
                                            case 33:
                                                {
                                                    sensValue = -1;
                                                    tmpStr = "кг";
                                                    if (can != null)
                                                    {
                                                        if (can.getCANnagruzkaOsi(2) > 0)
                                                        {
                                                            sensValue = can.getCANnagruzkaOsi(2);
                                                            strValue = fmUtils.doubleToStr(sensValue);
                                                        }
                                                        else
                                                            continue;
                                                    }
                                                    else
                                                        continue;
                                                }
                                                break;
                                            case 34:
                                                {
                                                    sensValue = -1;
                                                    tmpStr = "кг";
                                                    if (can != null)
                                                    {
                                                        if (can.getCANnagruzkaOsi(3) > 0)
                                                        {
                                                            sensValue = can.getCANnagruzkaOsi(3);
                                                            strValue = fmUtils.doubleToStr(sensValue);
                                                        }
                                                        else
                                                            continue;
                                                    }
                                                    else
                                                        continue;
                                                }
                                                break;
                                            case 35:
                                                // The RS-232 level value comes from the extended
                                                // data and is shown in litres; without extended data
                                                // the sensor gets no row.
                                                if (paket.ExtendedData != null)
                                                {
                                                    sensValue = paket.ExtendedData.getDUTstrelaD232();
                                                    strValue = fmUtils.doubleToStr(sensValue);
                                                    tmpStr = "л";
                                                }
                                                else continue;
                                                break;
                                            case 49:
                                            case 50:
                                            case 51:
                                            case 52:
                                            case 53:
                                            case 54:
                                            case 55:
                                            case 56:
                                                // Ids 49 to 56 are level sensors addressed by the
                                                // sensor's lls_number. Once the level total has been
                                                // shown, the rest are skipped, and -1 means no
                                                // reading.
                                                if (paket.ExtendedData != null)
                                                {
                                                    if (is_lls_summ) continue;
                                                    sensValue = paket.ExtendedData.getDUTstrelaD232(((fmLLSSensor)obj.Sensors[si]).lls_number);
                                                    if (sensValue == -1) continue;
                                                    strValue = fmUtils.doubleToStr(sensValue);
                                                    tmpStr = "л";
                                                    string strVal = "";

                                                    bool success = obj.Sensors[si].getSensorValue(paket, out strVal, obj, false);
                                                }
                                                else continue;
                                                break;
                                            // Id 46 always reads counter 1, unlike 26, 27, 47 and
                                            // 48, which ask the sensor for its counter number.
                                            case 46: if (paket.ExtendedData != null)
                                                {
                                                    sensValue = paket.ExtendedData.getCounter(1);
                                                    if (sensValue != -1)
                                                        strValue = fmUtils.doubleToStr(sensValue);
                                                }
                                                else continue;
                                                break;
                                            case 57:
                                            case 58:
                                            case 59:
                                            case 60:
                                                // Ids 57 to 60 are thermo inputs 1 to 4 (SensorId -
                                                // 56), e.g. SensorId 58 reads input 2. A NaN result
                                                // means no reading and gives no row.
                                                if (paket.IOData != null)
                                                {
                                                    sensValue = paket.IOData.getThermoInputValue(obj.Sensors[si].SensorId - 56);
                                                    if (Double.IsNaN(sensValue)) continue;
                                                    strValue = fmUtils.doubleToStr(sensValue);
                                                    tmpStr = "л";
                                                }
                                                else continue;
                                                break;
                                            // Mileage (61), speed (62) and motor hours (63) come
                                            // from CAN; without CAN data these sensors get no row.
                                            case 61: if (can != null)
                                                {
                                                    sensValue = can.Probeg;
                                                    strValue = fmUtils.doubleToStr(sensValue);
                                                    tmpStr = "км";
                                                }
                                                else continue;
                                                break;
                                            case 62: if (can != null)
                                                {
                                                    sensValue = can.Speed;
                                                    strValue = fmUtils.doubleToStr(sensValue);
                                                    tmpStr = "км/ч";
                                                }
                                                else continue;
                                                break;
                                            case 63: if (can != null)
                                                {
                                                    sensValue = can.MotoHoursCounter;
                                                    strValue = fmUtils.doubleToStr(sensValue);
                                                    tmpStr = "ч";
                                                }
                                                else continue;
                                                break;
                                        }
                                    }

                                // смотрим какого типа датчик и получаем его значение, откалиброванное по таблицам
                                fmSensorTypeEnum tpSens = obj.Sensors[si].SensorType;
                                // A level sensor whose real type is tank fuel is calibrated and
                                // summed as a tank fuel sensor, so it is added to the tank total
                                // instead of the level total.
                                if (obj.Sensors[si].SensorType == fmSensorTypeEnum.ST_LLS && ((fmLLSSensor)obj.Sensors[si]).realSensorType == fmSensorTypeEnum.ST_TankFuel) tpSens = fmSensorTypeEnum.ST_TankFuel;

                                // The second switch converts the raw value with the sensor's
                                // calibration table and sets the units; each case casts to the
                                // subclass for its type. A failed calibration is swallowed, which
                                // leaves the raw value and the suffix chosen above.
                                switch (tpSens)
                                {
                                    case fmSensorTypeEnum.ST_Analog: try
                                        {

                                            sensValue = ((fmAnalogSensor)obj.Sensors[si]).getCalibrValue(sensValue);
                                            strValue = fmUtils.doubleToStr(sensValue);
                                            tmpStr = " " + ((fmAnalogSensor)obj.Sensors[si]).CalibrationUnits;

                                        }
                                        catch { }
                                        break;
                                    case fmSensorTypeEnum.ST_Term: try
                                        {
                                            sensValue = ((fmTermoSensor)obj.Sensors[si]).getCalibrValue(sensValue);
                                            strValue = fmUtils.doubleToStr(sensValue);
                                            tmpStr = " " + ((fmTermoSensor)obj.Sensors[si]).CalibrationUnits;


                                        }
                                        catch { }
                                        break;
                                    case fmSensorTypeEnum.ST_Frequency: try
                                        {



                                            sensValue = ((fmFrequencySensor)obj.Sensors[si]).getCalibrValue(sensValue);
                                            strValue = fmUtils.doubleToStr(sensValue);
                                            tmpStr = " " + ((fmFrequencySensor)obj.Sensors[si]).CalibrationUnits;


                                        }
                                        catch { }
                                        break;
                                    case fmSensorTypeEnum.ST_Counter: try
                                        {


                                            sensValue = ((fmCounterSensorClass)obj.Sensors[si]).getCalibrValue(sensValue);
                                            strValue = fmUtils.doubleToStr(sensValue);
                                            tmpStr = " " + ((fmCounterSensorClass)obj.Sensors[si]).CalibrationUnits;


                                        }
                                        catch { }
                                        break;
                                    // When summAnalogFuel is set, the first fuel sensor reached
                                    // shows the total: its own calibrated value plus the value of
                                    // every other fuel sensor from getSensorValue. E.g. readings
                                    // of 40, 35 and 25 give one row of 100 under the first
                                    // sensor's name, and the others get none. With the flag off,
                                    // each fuel sensor shows its own value.
                                    case fmSensorTypeEnum.ST_Fuel: try
                                        {

                                            if (is_fuel_summ) continue;
                                            sensValue = ((fmFuelSensor)obj.Sensors[si]).getCalibrValue(sensValue);
                                            if (obj.summAnalogFuel)
                                            {
                                                for (int d = 0; d < obj.Sensors.Count; d++)
                                                {
                                                    if (obj.Sensors[d].SensorType != fmSensorTypeEnum.ST_Fuel) continue;
                                                    // Skipping the same SensorId keeps the current
                                                    // sensor from being counted twice; a value string
                                                    // that does not parse as a double is left out of the
                                                    // total.
                                                    if (obj.Sensors[d].SensorId == obj.Sensors[si].SensorId) continue;
                                                    string tmpDoubleStr = "";
                                                    if (obj.Sensors[d].getSensorValue(paket, out tmpDoubleStr, obj, false))
                                                    {
                                                        try
                                                        {
                                                            sensValue += Convert.ToDouble(tmpDoubleStr);
                                                        }
                                                        catch { }
                                                    }
                                                }

                                                // Set after the total is built, so every later fuel
                                                // sensor hits the continue above and gets no row.
                                                is_fuel_summ = true;

                                            }
                                            strValue = fmUtils.doubleToStr(sensValue);
                                            tmpStr = " " + ((fmFuelSensor)obj.Sensors[si]).CalibrationUnits;
                                        }
                                        catch { }
                                        break;
                                    // Weight sensors are summed the same way as fuel, controlled
                                    // by summAnalogWeight and guarded by is_weight_summ.
                                    case fmSensorTypeEnum.ST_Weight: try
                                        {
                                            if (is_weight_summ) continue;
                                            sensValue = ((fmWeightSensor)obj.Sensors[si]).getCalibrValue(sensValue);
                                            if (obj.summAnalogWeight)
                                            {
                                                for (int d = 0; d < obj.Sensors.Count; d++)
                                                {
                                                    if (obj.Sensors[d].SensorType != fmSensorTypeEnum.ST_Weight) continue;
                                                    if (obj.Sensors[d].SensorId == obj.Sensors[si].SensorId) continue;
                                                    string tmpDoubleStr = "";
                                                    if (obj.Sensors[d].getSensorValue(paket, out tmpDoubleStr, obj, false))
                                                    {
                                                        try
                                                        {
                                                            sensValue += Convert.ToDouble(tmpDoubleStr);
                                                        }
                                                        catch { }
                                                    }
                                                }

                                                is_weight_summ = true;

                                            }
                                            strValue = fmUtils.doubleToStr(sensValue);
                                            tmpStr = " " + ((fmWeightSensor)obj.Sensors[si]).CalibrationUnits;

                                        }
                                        catch { }
                                        break;

                                    // Each tank sensor is calibrated by its own class, tank fuel
                                    // or level sensor. When summTankFuel is set, the first one
                                    // reached shows the total of all of them.
                                    case fmSensorTypeEnum.ST_TankFuel:
                                        try
                                        {
                                            if (is_tank_summ) continue;

                                            if (obj.Sensors[si].SensorType == fmSensorTypeEnum.ST_TankFuel)
                                                sensValue = ((fmTankFuelSensor)obj.Sensors[si]).getCalibrValue(sensValue);
                                            else
                                                if (obj.Sensors[si].SensorType == fmSensorTypeEnum.ST_LLS)
                                                    sensValue = ((fmLLSSensor)obj.Sensors[si]).getCalibrValue(sensValue);


                                            if (obj.summTankFuel)
                                            {
                                                for (int d = 0; d < obj.Sensors.Count; d++)
                                                {
                                                    // A sensor joins the tank total when it is a tank
                                                    // fuel sensor, or a level sensor whose real type is
                                                    // tank fuel; all other sensors are skipped.
                                                    if (obj.Sensors[d].SensorType != fmSensorTypeEnum.ST_TankFuel &&
                                                        (obj.Sensors[d].SensorType != fmSensorTypeEnum.ST_LLS
                                                        || ((fmLLSSensor)obj.Sensors[d]).realSensorType != fmSensorTypeEnum.ST_TankFuel)) continue;
                                                    if (obj.Sensors[d].SensorId == obj.Sensors[si].SensorId) continue;
                                                    string tmpDoubleStr = "";
                                                    if (obj.Sensors[d].getSensorValue(paket, out tmpDoubleStr, obj, false))
                                                    {
                                                        try
                                                        {
                                                            sensValue += Convert.ToDouble(tmpDoubleStr);
                                                        }
                                                        catch { }
                                                    }
                                                }

                                                is_tank_summ = true;

                                            }

                                            strValue = fmUtils.doubleToStr(sensValue);
                                            tmpStr = " " + ((fmTankFuelSensor)obj.Sensors[si]).CalibrationUnits;

                                        }
                                        catch { }
                                        break;

                                    case fmSensorTypeEnum.ST_StrelaD232: try
                                        {
                                            sensValue = ((fmRS232Sensor)obj.Sensors[si]).getCalibrValue(sensValue);
                                            strValue = fmUtils.doubleToStr(sensValue);
                                            tmpStr = " " + ((fmRS232Sensor)obj.Sensors[si]).CalibrationUnits;


                                        }
                                        catch { }
                                        break;
                                    // Level totals run under summLLS. The check below lets through
                                    // every sensor of type ST_LLS whatever its real type, and
                                    // is_lls_summ also makes cases 49 to 56 skip the remaining
                                    // level sensors.
                                    case fmSensorTypeEnum.ST_LLS: try
                                        {

                                            if (is_lls_summ) continue;
                                            sensValue = ((fmLLSSensor)obj.Sensors[si]).getCalibrValue(sensValue);
                                            if (obj.summLLS)
                                            {
                                                for (int d = 0; d < obj.Sensors.Count; d++)
                                                {
                                                    if (obj.Sensors[d].SensorType != fmSensorTypeEnum.ST_LLS &&
                                                        (obj.Sensors[d].SensorType != fmSensorTypeEnum.ST_LLS
                                                        || ((fmLLSSensor)obj.Sensors[d]).realSensorType != fmSensorTypeEnum.ST_LLS)) continue;
                                                    if (obj.Sensors[d].SensorId == obj.Sensors[si].SensorId) continue;
                                                    string tmpDoubleStr = "";
                                                    if (obj.Sensors[d].getSensorValue(paket, out tmpDoubleStr, obj, false))
                                                    {
                                                        try
                                                        {
                                                            sensValue += Convert.ToDouble(tmpDoubleStr);
                                                        }
                                                        catch { }
                                                    }
                                                }

                                                is_lls_summ = true;

                                            }

                                            strValue = fmUtils.doubleToStr(sensValue);
                                            tmpStr = " " + ((fmLLSSensor)obj.Sensors[si]).CalibrationUnits;

                                        }
                                        catch { }
                                        break;
                                    case fmSensorTypeEnum.ST_1WireTerm: try
                                        {
                                            sensValue = ((fm1WireTermoSensor)obj.Sensors[si]).getCalibrValue(sensValue);
                                            strValue = fmUtils.doubleToStr(sensValue);
                                            tmpStr = " " + ((fm1WireTermoSensor)obj.Sensors[si]).CalibrationUnits;
                                        }
                                        catch { }
                                        break;
                                    // CAN fuel tank and CAN weight sensors fall back to % and kg
                                    // as units when the sensor has none set.
                                    case fmSensorTypeEnum.ST_CANFuelTank:
                                        try
                                        {
                                            sensValue = ((fmCANFuelTankSensor)obj.Sensors[si]).getCalibrValue(sensValue);
                                            strValue = fmUtils.doubleToStr(sensValue);
                                            tmpStr = ((fmCANFuelTankSensor)obj.Sensors[si]).CalibrationUnits;
                                            if (String.IsNullOrEmpty(tmpStr)) tmpStr = "%";
                                        }
                                        catch { }
                                        break;
                                    case fmSensorTypeEnum.ST_CANWeight:
                                        try
                                        {
                                            // A negative raw value is replaced by the sensor's
                                            // lastWeight before calibration, so the row shows the
                                            // last known weight instead of a negative one.
                                            if (sensValue < 0)
                                            {
                                                sensValue = ((fmCANWeightSensor)obj.Sensors[si]).lastWeight;
                                                strValue = fmUtils.doubleToStr(sensValue);
                                            }
                                            sensValue = ((fmCANWeightSensor)obj.Sensors[si]).getCalibrValue(sensValue);
                                            strValue = fmUtils.doubleToStr(sensValue);
                                            tmpStr = ((fmCANWeightSensor)obj.Sensors[si]).CalibrationUnits;
                                            if (String.IsNullOrEmpty(tmpStr)) tmpStr = "кг";
                                        }
                                        catch { }
                                        break;
                                    // Digital inputs use the same SensorId minus deltaInput
                                    // mapping as the raw read above and show Активен or Неактивен.
                                    case fmSensorTypeEnum.ST_Digital:
                                        if (IO_final.getDigitInputValue(obj.Sensors[si].SensorId - deltaInput))
                                        {
                                            sensValue = 1;
                                            strValue = "Активен";
                                        }
                                        else
                                        {
                                            sensValue = 0;
                                            strValue = "Неактивен";
                                        }
                                        isDigital = true;
                                        break;
                                    case fmSensorTypeEnum.ST_CANDigital:
                                        {
                                            string openClose = "";
                                            // The CAN digital value comes back as text from
                                            // getSensorValue. A failed read gives no row, and only
                                            // the text 1 counts as active.
                                            bool success = obj.Sensors[si].getSensorValue(paket, out openClose, obj, true);
                                            if (!success) continue;

                                            if (openClose == "1")
                                            {
                                                sensValue = 1;
                                                strValue = "Активен";
                                            }
                                            else
                                            {
                                                sensValue = 0;
                                                strValue = "Неактивен";
                                            }
                                            isDigital = true;
                                            break;
                                        }
                                    // Outputs use SensorId - 35, so ids 36 to 45 map to outputs 1
                                    // to 10.
                                    case fmSensorTypeEnum.ST_Output:
                                        if (IO_final.getDigitOutputValue(obj.Sensors[si].SensorId - 35))
                                        {
                                            sensValue = 1;
                                            strValue = "Активен";
                                        }
                                        else
                                        {
                                            sensValue = 0;
                                            strValue = "Неактивен";
                                        }
                                        isDigital = true;
                                        break;
                                    // A door sensor is a digital input (ST_Digital) and is read by that case;
                                    // fmSensorTypeEnum has no separate door type.
                                    case fmSensorTypeEnum.ST_Composit:
                                        // The composite sensor's alarm result becomes 1 or 0 and
                                        // is then shown like a digital state.
                                        sensValue = Convert.ToInt32(((fmCompositSensor)obj.Sensors[si]).isAlarm(obj, paket, AllFeatures));
                                        isDigital = true;
                                        break;
                                }

                                // смотрим, что нужно отобразить в поле "Состояние", т.е. считаем количество баллов
                                string tmpStr1 = "";
                                // The sensor's priority table ranks the final calibrated value.
                                // getPriority then turns that rank into a status text and a cell
                                // colour.
                                fmPriorityEnum priorityCode = obj.Sensors[si].Priority.getPriority(sensValue, out tmpStr1);
                                string text = "";
                                Color color = Color.White;
                                getPriority(priorityCode, out text, out color);
                                // For signal sensors the result from the table is replaced: a zero
                                // value takes the first configured priority, and any other value
                                // counts as normal. The colour from the first lookup stays unless
                                // the result is normal.
                                if (isSignal)
                                {
                                    if (sensValue == 0 && obj.Sensors[si].Priority.Priorities.Count > 0) priorityCode = obj.Sensors[si].Priority.Priorities[0].Priority;
                                    else priorityCode = fmPriorityEnum.P_Normal;
                                    ;
                                }

                                // For action codes, the priority and its label come from the
                                // fmActionNumSensor table; the label is used in the suffix below.
                                if (isCode)
                                {
                                    priorityCode = ((fmActionNumSensor)obj.Sensors[si]).Priority.getPriority(sensValue, out text);
                                }

                                // The number shown is built from sensValue with at most one
                                // decimal, e.g. 12.34 shows as 12.3 and 0.04 as 0.
                                string runValue = sensValue.ToString("##0.#");
                                // Digital-style sensors show words instead of 0 or 1.
                                if (isDigital)
                                {
                                    if (sensValue == 0) runValue = "Неактивен";
                                    else runValue = "Активен";
                                }

                                // A zero signal shows no signal with an empty suffix. A nonzero
                                // GPS reading, marked by the single-space suffix, shows the
                                // satellite count instead of the number.
                                if (isSignal)
                                {
                                    if (sensValue == 0)
                                    {
                                        runValue = "Нет сигнала";
                                        tmpStr = " ";
                                    }
                                    else if (tmpStr == " ")
                                    {
                                        // The word form follows the count: 1 gives спутник, 2 to 4
                                        // give спутника, and 0 or 5 and more give спутников.
                                        string tmp = " спутника";
                                        if (paket.GPSData.TrackedSatellites >= 5 || paket.GPSData.TrackedSatellites == 0) tmp = " спутников";
                                        if (paket.GPSData.TrackedSatellites == 1) tmp = " спутник";
                                        runValue = paket.GPSData.TrackedSatellites.ToString() + tmp;
                                    }
                                }

                                // Action codes show the number followed by the label in
                                // parentheses.
                                if (isCode)
                                {
                                    tmpStr = " (" + text + ")";
                                    // On phone trackers (OC_SkyAndroid), code 4 shows only the priority
                                    // label, and any other code shows "Неактивна". The numeric
                                    // value is hidden.
                                    if (obj.ClassType == fmObjectClassEnum.OC_SkyAndroid)
                                    {
                                        if (sensValue == 4)
                                            tmpStr = text;
                                        else
                                            tmpStr = "Неактивна";
                                        runValue = "";
                                    }
                                }

                                // The value cell joins the value and the suffix behind two leading
                                // spaces, e.g. a value of 85 with the suffix " %" gives "  85  %".
                                curRow.Cells[1].Value = "  " + runValue + " " + tmpStr;
                                // Normal readings are shown in green; any other priority keeps the
                                // colour that getPriority gave.
                                if (priorityCode == fmPriorityEnum.P_Normal) color = Color.Green;

                                // Silver overrides every other colour when checkSensorOnPower
                                // returns false for this sensor and packet.
                                if (!fmUtils.checkSensorOnPower(obj, obj.Sensors[si].SensorId, paket)) color = Color.Silver;
                                curRow.Cells[1].Style.ForeColor = color;

                                FontStyle fontStyle = FontStyle.Bold;
                                // A new bold font based on the grid's font is created for each
                                // value cell.
                                Font font = new System.Drawing.Font(grid.Font, fontStyle);
                                curRow.Cells[1].Style.Font = font;


                                // This is the only place the sensor row is added, so any continue
                                // above leaves the sensor without a row.
                                grid.Rows.Add(curRow);
                            }
                        }
                        catch (Exception ex)
                        {
                            OnError(ex, false);
                        }

                    } // конец цикла по датчикам

                    // Phone trackers get extra charger and state rows, built from the packet's
                    // terminal info.
                    if (obj.ClassType == fmObjectClassEnum.OC_SkyAndroid)
                    {
                        // Action numbers 0 and 1 on phone trackers report the charger as not
                        // connected or connected.
                        if (paket.TerminalInfo.ActionNumber <= 1)
                        {
                            string status = "Подключено";
                            if (paket.TerminalInfo.ActionNumber == 0) status = "Не подключено";
                            DataGridViewRow curRow = new DataGridViewRow();
                            curRow.CreateCells(grid);
                            curRow.Cells[0].Value = "Зарядное устройство";
                            curRow.Cells[1].Value = "  " + status;
                            curRow.Cells[1].Style.ForeColor = System.Drawing.Color.Green;

                            FontStyle fontStyle = FontStyle.Bold;
                            Font font = new System.Drawing.Font(grid.Font, fontStyle);
                            curRow.Cells[1].Style.Font = font;

                            grid.Rows.Add(curRow);
                        }

                        DataGridViewRow curRow1 = new DataGridViewRow();
                        curRow1.CreateCells(grid);
                        curRow1.Cells[0].Value = "Состояние";
                        string status1 = "";
                        // State 4 shows moving and state 7 shows waiting. Any other state leaves
                        // the text empty, and that row is not added.
                        if (paket.TerminalInfo.State == 4) status1 = "Передвижение";
                        if (paket.TerminalInfo.State == 7) status1 = "Ожидание";
                        curRow1.Cells[1].Value = "  " + status1;
                        if (!String.IsNullOrEmpty(status1))
                            grid.Rows.Add(curRow1);
                    }

                    // An RFID row is added only for a positive value in the extended data.
                    if (paket.ExtendedData != null && paket.ExtendedData.getRFID1() > 0)
                    {
                        rows.Add("RFID", paket.ExtendedData.getRFID1());
                    }

                } // конец (info != null)
                else
                    OnError(new Exception("Null packet"), false);

                // This row and the rows below are added whether or not a packet was found; a
                // missing packet is reported through OnError first. The object's own Speed is
                // shown only when no GPS speed row came from the sensors.
                if(!isSpeed && obj.hasGPS())
                {
                    rows.Add("Скорость", obj.Speed);
                }
        
                // The owner row is added even when the name is empty.
                rows.Add("Ф.И.О. владельца", obj.FIO);

                // Adds the extra owner, driver and cargo rows when isAlrelin is set.
                if (isAlrelin)
                {
                    rows.Add("Телефон владельца", obj.owner_phone);
                    rows.Add("Ф.И.О. водителя", obj.driver_fio);
                    rows.Add("Телефон водителя", obj.driver_phone);
                    rows.Add("Пункт назначения", obj.destination);
                    rows.Add("Груз", obj.cargo);
                }

                // основные данные
                rows.Add("Тип", objType);
                // Vehicle details are shown only for objects with GPS, while the Тип row before
                // them is added for every object that reaches this point.
                if (obj.hasGPS())
                {
                    rows.Add("Марка", obj.Model);
                    rows.Add("Цвет", obj.ObjectColor);
                    rows.Add("Гос. номер", obj.StateNumber);
                    rows.Add("Гар. номер", obj.GarageNumber);
                    rows.Add("VIN-код", obj.VIN);
                }

            }
            catch (Exception ex)
            {
                // Reported with false like the other errors in this method; rows added before the
                // failure stay in the grid.
                OnError(ex, false);
            }
        }        
    }
}
