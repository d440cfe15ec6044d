/*
 * Holds static settings shared across the main form (mode flags, branding text, icon and file
 * paths) and the nested helper types it uses. A sorter orders tree nodes by text among siblings. A
 * sound class keeps one looping alert and lets a higher-priority sound replace it. EventTabsClass
 * keeps a list of filter tabs, each with its own grid built from a prototype grid, and finds them
 * by a generated name key. Delegates describe the async remote update calls, and an enum lists the
 * search fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using FM_Library;

namespace ZenlaTor
{
    public partial class MainForm : Form
    {
        public static bool demoMode = false;
        public static bool notFort = false;

        public static bool isPriteZo = false;

        //название программы, отображаемое в окне клиента при запуске интерфейса
        public static String notFortText = "ZenlaTor";

        //Для кастомизации
        public static string url = "http://monitoring.example";

        /// <summary>
        /// Default window icon, taken from the embedded resources.
        /// </summary>
        public static Icon formIcon = Properties.Resources.no_signal;

        public static string formCaption = "ZenlaTor";

        public static bool telriNixClient = false;

        public static bool isTelriNix = false;

        public static bool isGARBEDEX = false;
        /// <summary>
        /// Paths are fixed relative to the program folder, so branding files must sit next to the
        /// executable. The logo path is joined natively: Image.FromFile hands it to GDI+ as it is.
        /// </summary>
        public static string logoPath = System.IO.Path.Combine(Application.StartupPath, "logo.jpg");
        /// <summary>
        /// Built by joining strings with a backslash separator, unlike logoPath above which uses
        /// Path.Combine.
        /// </summary>
        public static string companyPath = Application.StartupPath + "\\company.name";

        public static bool isView = false;

        public static bool isAlrelin = false;

        public static bool isAgro = true;
      
        /// <summary>
        /// Five icon slots; every element is null until assigned.
        /// </summary>
        private static Icon[] ic_arr = new Icon[5];

        public static bool visicomOk = false;
        //параметры доступа
        public static string Password = "";

        /// <summary>
        /// Sorts only among siblings; nodes with different parents compare as equal.
        /// </summary>
        public class MyNodeSorter : IComparer, IComparer<TreeNode>
        {
            public int Compare(object x, object y)
            {
                // Casts both arguments, so anything that is not a TreeNode throws
                // InvalidCastException.
                return Compare((TreeNode)x, (TreeNode)y);
            }

            public int Compare(TreeNode x, TreeNode y)
            {
                // Top-level nodes have a null Parent, so they return 0 and keep their order; only
                // children of one parent are ordered by Text with culture-aware CompareTo.
                if(x.Parent != null && x.Parent == y.Parent)
                    return x.Text.CompareTo(y.Text);
                else
                    return 0;
            }
            /// <summary>
            /// Equality here means "Compare returns 0", so two nodes under different parents count
            /// as equal whatever their text.
            /// </summary>
            public bool Equals(TreeNode x, TreeNode y)
            {
                return Compare(x, y) == 0;
            }
            public int GetHashCode(TreeNode obj)
            {
                return obj.Text.GetHashCode();
            }
        }

        /// <summary>
        /// Класс для звуковых оповещений
        /// </summary>
        public class SoundInfoClass
        {
            private System.Media.SoundPlayer Player;
            private bool PlayNow = false;
            /// <summary>
            /// Only read while PlayNow is true, and the first startPlay overwrites it, so this
            /// starting value never decides anything.
            /// </summary>
            private fmPriorityEnum Prior = fmPriorityEnum.P_NotConnect;

            public SoundInfoClass()
            {
                Player = new System.Media.SoundPlayer();
            }

            /// <summary>
            /// Начать воспроизведение
            /// </summary>
            /// <param name="file">Полный путь к файлу</param>
            /// <param name="prior">Приоритет запуска</param>
            public void startPlay(string file, fmPriorityEnum prior)
            {
                try
                {
                    // When nothing is playing, any sound is accepted and its priority is
                    // remembered.
                    if (!PlayNow)
                    {
                        Prior = prior;
                        Player.SoundLocation = file;
                        Player.Load();
                    }
                    else
                    {
                        // A sound replaces the one that is playing only if its priority has a
                        // smaller numeric value. Example: current 3 and new 1 switches to the new
                        // file; new 5 keeps the current file.
                        if ((int)Prior > (int)prior)
                        {
                            Player.Stop();
                            Prior = prior;
                            Player.SoundLocation = file;
                            Player.Load();
                        }
                    }
                    // Runs even when the new request was ignored, so the current sound restarts
                    // from its beginning.
                    Player.PlayLooping();
                    PlayNow = true;
                }
                catch (Exception e)
                {
                    // Load or play failures, such as a missing or invalid file, go to OnError with
                    // false, and PlayNow is left unchanged.
                    OnError(e, false);
                }
            }

            /// <summary>
            /// Остановить воспроизведение
            /// </summary>
            public void stopPlay()
            {
                Player.Stop();
                // Clearing the flag lets the next startPlay accept a sound of any priority.
                PlayNow = false;
            }
        }

        /// <summary>
        /// информация о вкладках и их гридах
        /// </summary>
        public class EventTabInfoClass
        {
            public string TabName;
            public DataGridView Grid;
            public string TabText;
            public fmEventGridFilterClass Filter;
            public List<fmAlarms> alarms; // список тревог

            /// <summary>
            /// Sets up a default grid, filter and alarm list so that no field is null; createNewTab
            /// then replaces the filter and the list.
            /// </summary>
            public EventTabInfoClass()
            {
                Grid = new DataGridView();
                Filter = new fmEventGridFilterClass();
                alarms = new List<fmAlarms>();
            }

            /// <summary>
            /// Создать грид на основе прототипа
            /// </summary>
            public void createGrid(DataGridView proto, ContextMenuStrip menu)
            {
                for (int i = 0; i < proto.Columns.Count; i++ )
                {
                    // Copies name, header, visibility, read-only state and sort mode from the
                    // prototype column; other column properties keep their defaults.
                    DataGridViewColumn column = new DataGridViewColumn(proto.Columns[i].CellTemplate);
                    column.Name = proto.Columns[i].Name;
                    column.HeaderText = proto.Columns[i].HeaderText;
                    column.Visible = proto.Columns[i].Visible;
                    column.ReadOnly = proto.Columns[i].ReadOnly;
                    column.SortMode = proto.Columns[i].SortMode;
                    Grid.Columns.Add(column);
                }
                // Hides the first column whatever the prototype says. This also requires the
                // prototype to have at least one column, or it throws ArgumentOutOfRangeException.
                Grid.Columns[0].Visible = false;

                Grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
                Grid.BackgroundColor = Color.White;
                Grid.MultiSelect = true;
                Grid.RowHeadersVisible = false;
                Grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                Grid.AllowUserToAddRows = false;
                Grid.AllowUserToDeleteRows = false;
                Grid.AllowUserToOrderColumns = false;
                Grid.AllowUserToResizeRows = false;
                Grid.Dock = DockStyle.Fill;
                // Sorts by the column at the same index as the prototype's sort column, always
                // descending, whatever direction the prototype uses.
                if (proto.SortedColumn != null)
                    Grid.Sort(Grid.Columns[proto.SortedColumn.Index], ListSortDirection.Descending);
                Grid.ContextMenuStrip = menu;
            }
        }

        public class EventTabsClass
        {
            /// <summary>
            /// Counter for tab names. It only grows and is not reduced by closeTab, so names stay
            /// unique: after Filter0 and Filter1, closing Filter0 still makes the next tab Filter2.
            /// </summary>
            public int UniqueNum;
            public List<EventTabInfoClass> Tabs;

            public EventTabsClass()
            {
                Tabs = new List<EventTabInfoClass>();
            }

            /// <summary>
            /// Создать новую вкладку на основе фильтра
            /// </summary>
            public string createNewTab(ref fmEventGridFilterClass filter, DataGridView proto, ContextMenuStrip menu, List<fmAlarms> alarms)
            {
                // Returns the generated TabName, which is the key used by every lookup method
                // below.
                string result = null;
                EventTabInfoClass tab = new EventTabInfoClass();
                tab.createGrid(proto, menu);
                tab.TabName = "Filter" + UniqueNum.ToString();
                tab.Filter = filter;
                tab.TabText = filter.FilterName;
                // Stores the caller's list object itself, so changes to that list show up in the
                // tab.
                tab.alarms = alarms;
                // An unnamed filter gets "Фильтр N". The name is written back into the filter
                // object, so the caller's filter carries it too.
                if (String.IsNullOrEmpty(filter.FilterName))
                {
                    tab.TabText = "Фильтр " + UniqueNum.ToString();
                    filter.FilterName = tab.TabText;
                }
                Tabs.Add(tab);
                UniqueNum++;
                result = tab.TabName;
                return result;
            }

            /// <summary>
            /// Получить грид по имени вкладки
            /// </summary>
            public DataGridView getGrid(string TabName)
            {
                // Linear search by exact string match; returns the first match, or null when the
                // name is unknown.
                DataGridView _dataGridView = null;
                for (int i = 0; i < Tabs.Count; i++)
                {
                    if (Tabs[i].TabName == TabName)
                    {
                        _dataGridView = Tabs[i].Grid;
                        break;
                    }
                }
                return _dataGridView;
            }

            /// <summary>
            /// Получить фильтр по имени вкладки
            /// </summary>
            public fmEventGridFilterClass getFilter(string TabName)
            {
                // Same lookup as getGrid; returns null if no tab has this name.
                fmEventGridFilterClass _filter = null;
                for (int i = 0; i < Tabs.Count; i++)
                {
                    if (Tabs[i].TabName == TabName)
                    {
                        _filter = Tabs[i].Filter;
                        break;
                    }
                }
                return _filter;
            }

            /// <summary>
            /// Получить всю информацию о вкладке по ее названию
            /// </summary>
            public EventTabInfoClass getTabInfo(string TabName)
            {
                // Returns the whole tab entry, or null when no tab matches.
                EventTabInfoClass _result = null;
                for (int i = 0; i < Tabs.Count; i++)
                {
                    if (Tabs[i].TabName == TabName)
                    {
                        _result =  Tabs[i];
                        break;
                    }
                }
                return _result;
            }

            /// <summary>
            /// Удалить по имени вкладки
            /// </summary>
            public void closeTab(string TabName)
            {
                // Removes the first matching entry only; an unknown name does nothing. The grid
                // object is not disposed here.
                for (int i = 0; i < Tabs.Count; i++)
                {
                    if (Tabs[i].TabName == TabName)
                    {
                        Tabs.Remove(Tabs[i]);
                        break;
                    }
                }
            }

            public void saveTabFilter(string TabName, string fileName)
            {
                for (int i = 0; i < Tabs.Count; i++)
                {
                    if (Tabs[i].TabName == TabName)
                    {
                        // Tells the user only when saveFilter reports failure; an unknown tab name
                        // is silently ignored.
                        if (!Tabs[i].Filter.saveFilter(fileName))
                            MessageBox.Show("Ошибка сохранения фильтра!");
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Асинхронный вызов удаленного метода
        /// </summary>
        public delegate void UpdateAlarmsInfoAsyncDelegate(System.Collections.Generic.List<long> openAlarms,
                                                            out System.Collections.Generic.List<fmAlarms> newAlarms,
                                                            out System.Collections.Generic.List<fmAlarms> editedAlarms);
        /// <summary>
        /// Its parameters match the two out lists of UpdateAlarmsInfoAsyncDelegate, so those
        /// results can be passed straight in.
        /// </summary>
        private delegate void refreshAlarmsInDir(List<fmAlarms> newAlarms, List<fmAlarms> editedAlarms);

        /// <summary>
        /// Асинхронный вызов удаленного метода
        /// </summary>
        public delegate fmUpdateInfoToClientClass UpdateObjectInfoAsyncDelegate(List<string> imeis);


        private delegate void RefreshCurrentAlarmsIndirCollback();
        private delegate void StartRefreshInfoIndirCollback();

        /// <summary>
        /// Values run from 0 to 6 in declaration order.
        /// </summary>
        public enum searchFieldEnum
        {
            SF_ObjectName,
            SF_FIO,
            SF_StateNumber,
            SF_Phone,
            SF_IMEI,
            SF_VIN,
            SF_Description
        }
    }
}
