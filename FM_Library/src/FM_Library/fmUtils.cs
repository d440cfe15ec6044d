/*
 * Static helpers for telemetry processing and report export. Two methods work on a terminal packet
 * and its monitoring object. checkSensorOnPower decides whether a sensor's reading counts, given
 * power read from a base sensor input or from the external voltage. editTPExtPowerDepence rescales
 * analog inputs to the object's nominal supply voltage. The rest format numbers with a dot
 * separator, copy the visible columns of a DataGridView into an Excel workbook or a PDF table, and
 * evaluate a straight line through two points, reporting errors through fmServer.OnError.
 */
using System;
using LanviNo;
using System.Xml.Serialization;
using FM_Library;
using System.IO;
using System.Windows.Forms;

namespace FM_Library
{
    public class fmUtils
    {
        // редактирует значение датчика в зависимости от наличия питания
        public static bool checkSensorOnPower(fmObject obj, int SensorId, Terminal_Paket tp)
        {
            // Starts as true: a sensor counts unless a power rule below rejects it, and a packet
            // without IO data is accepted at once.
            bool Result = true;
            try
            {
                int analog_count = obj.getAnalogCount;
                int pwr_delta = obj.getDelta;
                if (tp.IOData == null) return Result;
                fmSensor S = null;
                // The loop has no break, so with duplicate SensorIds S is the last match, while
                // the dependence check further down uses the first match.
                for (int i = 0; i < obj.Sensors.Count;i++ )
                {
                    if (obj.Sensors[i].SensorId == SensorId)
                    {
                        S = obj.Sensors[i];
                    }
                }
                bool Power_On = false;
                // Power is read only when a base sensor is set. With a BaseSensorId of 0 the
                // ExtPwrDepend check is skipped and only the ignition-voltage rule applies.
                if (obj.BaseSensorId > 0)
                {
                    for (int i = 0; i < obj.Sensors.Count; i++)
                    {
                        if (obj.Sensors[i].SensorId == obj.BaseSensorId)
                        {
                            // Ids up to the analog count are read directly. Digital and
                            // motor-watch sensors count as on when their digital input is set;
                            // other types need an analog value above 7. Granit analog sensors need
                            // their calibrated value above 7.
                            if (obj.BaseSensorId <= analog_count)
                            {
                                //работаем с цифровыми сенсорами
                                if (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Digital || obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_MotorWatch)
                                {
                                    Power_On = tp.IOData.getDigitInputValue(obj.BaseSensorId);
                                }
                                //аналоговые
                                else
                                {
                                    Power_On = tp.IOData.getAnalogInputValue(obj.BaseSensorId) > 7;
                                    if ((obj.ClassType == fmObjectClassEnum.OC_Granit) && (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Analog))
                                    {
                                        double analogval = tp.IOData.getAnalogInputValue(obj.BaseSensorId);
                                        Power_On = (obj.Sensors[i] as fmAnalogSensor).getCalibrValue(analogval) > 7;   
                                    }
                                }

                            }
                            // Ids above the analog count and below 20 are read as digital inputs
                            // shifted down by getDelta: base id 10 with a delta of 8 reads digital
                            // input 2. Ids of 20 or more leave power off.
                            if ((obj.BaseSensorId > analog_count) && (obj.BaseSensorId < 20))
                            {
                                Power_On = tp.IOData.getDigitInputValue(obj.BaseSensorId - pwr_delta);
                            }
                        }
                    }
                    for (int i = 0; i < obj.Sensors.Count; i++)
                    {
                        if (obj.Sensors[i].SensorId == SensorId)
                        {
                            // A sensor marked ExtPwrDepend is rejected while power is off.
                            if (obj.Sensors[i].ExtPwrDepend && (!Power_On))
                            {
                                Result = false;
                            }
                            break;
                        }
                    }
                }
                if ((S != null) && (S.extPwrAsIgnition))
                {
                    // The ignition threshold is the nominal external power minus 6, raised to at
                    // least 8. A norm of 24 gives 18, so 17.5 rejects the sensor; a norm of 12
                    // gives 6, which is lifted to 8.
                    double dValue = obj.ExtPwrNorm - 6; 
                    if (dValue < 8) dValue = 8;
                    if (tp.TerminalInfo.ExtPower <= dValue) Result = false; 
                }
            }
            catch (System.Exception e)
            {
                fmServer.OnError(e);
                // Any exception rejects the sensor.
                Result = false;
            }
            return Result;
        }

        public static void editTPExtPowerDepence(ref Terminal_Paket tp, fmObject obj)
        {
            // Packets without IO data or with external power below 8 are left unchanged, which
            // also keeps the divisor below from being near zero.
            if (tp.IOData == null) return;
            if (tp.TerminalInfo.ExtPower < 8) return;
            for (int i = 0; i < obj.Sensors.Count; i++)
            {
                try
                {
                    // Only sensors flagged CorrectExtPower whose type is analog, temperature,
                    // fuel, weight or tank fuel are scaled.
                    if (!obj.Sensors[i].CorrectExtPower) continue;
                    
                    if ((obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Analog) || (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Term)
                        || (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Fuel) || (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_Weight)
                        || (obj.Sensors[i].SensorType == fmSensorTypeEnum.ST_TankFuel)
                        )
                    {
                        double val = tp.IOData.getAnalogInputValue(obj.Sensors[i].SensorId);
                        // Scales the reading by nominal over measured supply: a norm of 12, a
                        // measured 14 and a raw value of 7 give 12/14*7 = 6. Each sensor has its
                        // own try, so one failure does not stop the others.
                        val = obj.ExtPwrNorm / tp.TerminalInfo.ExtPower * val;
                        tp.IOData.setAnalogInputValue(obj.Sensors[i].SensorId, val);
                    }
                }
                catch (System.Exception e)
                {
                    fmServer.OnError(e);
                }
            }
        }

        public static string doubleToStr(double val)
        {
            return doubleToStr(val, 2);
        }
        /// <summary>
        /// Builds a pattern such as "######0.##" for two digits: at least one integer digit, no
        /// group separators, up to digitNum decimals with trailing zeros dropped, and always a dot
        /// separator from en-US. For example, 3.14159 gives "3.14" and 2.5 gives "2.5"; a digitNum
        /// of 0 or less gives a whole number.
        /// </summary>
        public static string doubleToStr(double val, int digitNum)
        {
            string formatString = "######0";
            if (digitNum > 0) formatString = formatString + ".";
            for (int i = 0; i < digitNum; i++) formatString = formatString + "#";
            string ResultValue = val.ToString(formatString, new System.Globalization.CultureInfo("en-US"));
            return ResultValue;
        }
        // экспортирует dataGridView в Excel
        public static void exportToExcel(DataGridView gridView, string FileName)
        {
            Excel.ApplicationClass excelApp = null;
            try
            {
                // Starts Excel through COM interop with alerts off so that saving does not prompt.
                // The instance is quit in finally whether or not the export succeeds.
                excelApp = new Excel.ApplicationClass();
                excelApp.DisplayAlerts = false;
                if (excelApp != null)
                { 
                    excelApp.Workbooks.Add(Type.Missing);
                    Excel.Worksheet worksheet = (Excel.Worksheet)excelApp.ActiveSheet;
                    int visibleColumnCount = 0;
                    for (int k = 0; k < gridView.Columns.Count; k++)
                    {
                        if (gridView.Columns[k].Visible) visibleColumnCount++;
                    }
                    // One array holds the header row plus every grid row, for visible columns
                    // only, so the sheet is filled in a single set_Value call. j counts output
                    // columns separately from the grid column k.
                    object[,] data = new object[gridView.Rows.Count + 1, visibleColumnCount];

                    int j = 0;
                    for (int k = 0; k < gridView.Columns.Count; k++)
                    {
                        if (gridView.Columns[k].Visible)
                        {
                            data[0, j] = gridView.Columns[k].HeaderText;
                            j++;
                        }
                    }

                    for (int i = 0; i < gridView.Rows.Count; i++)
                    {
                        j = 0;
                        for (int k = 0; k < gridView.Columns.Count; k++)
                        {
                            if (gridView.Columns[k].Visible)
                            {
                                // Values are written as strings; null cells become empty text.
                                if (gridView.Rows[i].Cells[k].Value != null)
                                    data[i + 1, j] = gridView.Rows[i].Cells[k].Value.ToString();
                                else
                                    data[i + 1, j] = "";
                                j++;
                            }
                        }
                    }


                    // The range runs from A1 to (row count + 1, visible column count), the same
                    // size as the array.
                    Excel.Range range = worksheet.get_Range(worksheet.Cells[1, 1], worksheet.Cells[gridView.Rows.Count + 1, visibleColumnCount]);
                    range.set_Value(Excel.XlRangeValueDataType.xlRangeValueDefault, data);
                    worksheet.Cells.EntireColumn.AutoFit();
                    // Saves the workbook, then writes a copy to FileName, which is the exported
                    // file.
                    excelApp.Workbooks[1].Save();
                    excelApp.Workbooks[1].SaveCopyAs(FileName);
                }
                else
                {
                    fmServer.AddToLog("Приложение MS Excel не установлено!");
                }
            }
            catch (System.Exception Error)
            {
                fmServer.OnError(Error);
            }
            finally
            {
                if (excelApp != null) excelApp.Quit();
            }
        }
        // Экспорт в PDF
        public static void exportToPDF(DataGridView gridView, string ReportName, string FileName)
        {
            try
            {
                int visibleColumnCount = 0;
                float tableWidth = 0;
                int i = 0;
                
                for (i = 0; i < gridView.Columns.Count; i++)
                {
                    if (gridView.Columns[i].Visible) visibleColumnCount++;
                }

                int m = 0;
                float[] headerwidths = new float[visibleColumnCount];
                
                // Grid column widths become relative PDF column widths, and their sum decides the
                // page orientation.
                for (i = 0; i < gridView.Columns.Count; i++)
                {
                    if (gridView.Columns[i].Visible)
                    {
                        headerwidths[m] = gridView.Columns[i].Width;
                        tableWidth = tableWidth + gridView.Columns[i].Width;
                        m++;
                    }

                }
                iTextSharp.text.Document document;
                // A table wider than 595 points, the width of portrait A4, gets landscape A4 with
                // 20-point margins; otherwise the default page is used.
                if (tableWidth > 595) document = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4.Rotate(), 20, 20, 20, 20);
                else document = new iTextSharp.text.Document();
                iTextSharp.text.pdf.PdfWriter writer = iTextSharp.text.pdf.PdfWriter.GetInstance(document, new System.IO.FileStream(FileName, System.IO.FileMode.Create));

                //Initialize PDF fonts
                iTextSharp.text.pdf.BaseFont bfont = iTextSharp.text.pdf.BaseFont.CreateFont(Application.StartupPath + @"\arial.ttf", iTextSharp.text.pdf.BaseFont.IDENTITY_H, false);
                // Both fonts use arial.ttf from the application folder with Identity-H encoding,
                // so Cyrillic text renders; a missing font file throws and ends in the catch.
                iTextSharp.text.Font font = new iTextSharp.text.Font(bfont, 12, iTextSharp.text.Font.NORMAL);
                iTextSharp.text.Font bigFont = new iTextSharp.text.Font(bfont, 12, iTextSharp.text.Font.BOLD);


                // Page footer
                iTextSharp.text.HeaderFooter Footer = new iTextSharp.text.HeaderFooter(new iTextSharp.text.Phrase("Страница: ", font), true);
                // The footer prints the page number after its label and has no border.
                Footer.Border = 0;
                document.Footer = Footer;
                

                //Open the document for writing
                document.Open();
                document.AddAuthor("ZenlaTor");


                iTextSharp.text.Phrase Phrase_Caption = new iTextSharp.text.Phrase(ReportName + "\n", bigFont);
                iTextSharp.text.Phrase Phrase_Null = new iTextSharp.text.Phrase(" ", font);
                
                iTextSharp.text.Paragraph Caption = new iTextSharp.text.Paragraph();
                Caption.Add(Phrase_Caption);
                Caption.Add(Phrase_Null);
                Caption.Alignment = iTextSharp.text.Element.ALIGN_CENTER;
                //Add Caption Note
                document.Add(Caption);

            iTextSharp.text.pdf.PdfPTable table = new iTextSharp.text.pdf.PdfPTable(visibleColumnCount);
            table.DefaultCell.Padding = 3;

            // Narrow tables keep their grid proportions: widths of 100, 150 and 200 on a 595-point
            // page give about 75.6%.
            if (tableWidth < document.PageSize.Width) table.WidthPercentage = ((tableWidth / document.PageSize.Width) * 100);
            else table.WidthPercentage = 100;

            table.SetWidths(headerwidths);

            i = 0;


            for (i = 0; i < gridView.Columns.Count; i++)
            {
                if (gridView.Columns[i].Visible)
                {

                    iTextSharp.text.Phrase content = new iTextSharp.text.Phrase(gridView.Columns[i].HeaderText.ToString(), font);
                    iTextSharp.text.pdf.PdfPCell cell = new iTextSharp.text.pdf.PdfPCell(content);
                    cell.BackgroundColor = new iTextSharp.text.BaseColor(224, 224, 224);
                    cell.HorizontalAlignment = iTextSharp.text.Element.ALIGN_CENTER;
                    cell.VerticalAlignment = iTextSharp.text.Element.ALIGN_MIDDLE;
                    table.AddCell(cell);
                }
            }
            // The first row is a header, repeated on each page the table spans.
            table.HeaderRows = 1; 
            // More than five visible columns always take the full page width, overriding the
            // percentage set above.
            if (visibleColumnCount > 5) table.WidthPercentage = 100;
            for (int j = 0; j < gridView.Rows.Count; j++)
            {
                for (i = 0; i < gridView.Columns.Count; i++)
                {
                    if (gridView.Columns[i].Visible)
                    {
                        string val;
                        if (gridView.Rows[j].Cells[i].Value != null) val = gridView.Rows[j].Cells[i].Value.ToString(); else val = "";
                        iTextSharp.text.Phrase content = new iTextSharp.text.Phrase(val, font);
                        iTextSharp.text.pdf.PdfPCell cell = new iTextSharp.text.pdf.PdfPCell(content);
                        cell.BackgroundColor = new iTextSharp.text.BaseColor(255, 255, 255);
                        cell.HorizontalAlignment = iTextSharp.text.Element.ALIGN_RIGHT;
                        cell.VerticalAlignment = iTextSharp.text.Element.ALIGN_MIDDLE;
                        // Cells are right-aligned unless the column's ValueType is string.
                        if (gridView.Columns[i].ValueType == typeof(string)) cell.HorizontalAlignment = iTextSharp.text.Element.ALIGN_LEFT;
                        table.AddCell(cell);
                    }
                }
            }


            document.Add(table);

            //Close the document
            document.Close();
            }
            catch (System.Exception e)
            {
                fmServer.OnError(e);
            }
        }
        public static double getLinearValue(double x, double x1, double y1, double x2, double y2)
        {
            double Result = x;
            try
            {
                // Evaluates the line through (x1,y1) and (x2,y2) at x, that is slope*(x - x1) +
                // y1: the points (0,0) and (10,100) give 40 at x = 4. Equal x1 and x2 throw
                // nothing with doubles; the result is infinity or NaN.
                Result = (y2 - y1) / (x2 - x1) * x + y1 - (y2 - y1) / (x2 - x1) * x1;
            }
            catch (System.Exception e)
            {
                fmServer.OnError(e);
            }
            return Result;
        }
    }
}
