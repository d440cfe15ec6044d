/*
 * Connects the main window to the remote fmServer object over .NET Remoting, loads the session's
 * data, and keeps the client's files in step with the server. ConnectToServer reads optional
 * config files and asks for credentials. It then registers a TCP or HTTP client channel, probes
 * the server, may run checkUpdateFiles, calls connect, and on success loads objects, alarms, saved
 * filters, map layers and optional module data before starting the ping and refresh work.
 * checkUpdateFiles uses equalsFile to pick server files that are missing or newer locally,
 * downloads them as zip files and hands over to AutoUpdate.exe by closing the form. Failure paths
 * clear client and call Disconnect(true).
 */
using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Drawing;
using System.Media;
using System.Xml.Serialization;
using FM_Library;
using System.IO;
using System.Net;
using PerpetuumSoft.Framework.Localization;
using System.Runtime.Remoting.Channels.Http;
using PerpetuumSoft.Reporting.Components;
using PerpetuumSoft.Reporting.Export.Excel;
using PerpetuumSoft.Reporting.Export.Pdf;
using PerpetuumSoft.Reporting.Export.Html;
using PerpetuumSoft.Reporting.Export.Rtf;
using PerpetuumSoft.Reporting.Export;
using PerpetuumSoft.Reporting.RichText;
using PerpetuumSoft.Framework.Scripting;
using gisOverlay;
using MapWinGIS;
using System.Diagnostics;
using System.Data.SQLite;
using FM2LocalStorage;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using LanviNo;
using PerpetuumSoft.Writers.Excel;
using PerpetuumSoft.Writers.Pdf;
using PerpetuumSoft.Writers.Rtf;
using PerpetuumSoft.Writers.Core;
using PerpetuumSoft.Framework.Drawing;
using System.ServiceProcess;
using Microsoft.Win32;
using GMO;
namespace ZenlaTor
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Runs on the UI thread: it shows dialogs and wait forms and calls Application.DoEvents
        /// around blocking remote calls. NeedLogin true asks for credentials and makes a
        /// CanNotConnect result visible. NeedLogin false reuses the Login and Password already held
        /// in the fields, and CanNotConnect then passes without a message. On success IsConnected
        /// becomes true and the ping thread, ping timer and refresh thread run; each failure branch
        /// ends with client null and Disconnect(true).
        /// </summary>
        private void ConnectToServer(bool NeedLogin)
        {
            // Created up front so the finally block can close it on every exit. It is shown only
            // once the channel is set up, and is later replaced by the object-loading wait form.
            WaitForm waitForm = new WaitForm();
            try
            {
                // Removed at each connect attempt; a missing or locked file is ignored.
                System.IO.File.Delete(Application.StartupPath + "\\agro.log");
            }
            catch { }

            // Appends timestamped progress lines to conn.log in the startup folder, one line per
            // loading stage.
            Action<string> connLog = text => System.IO.File.AppendAllText(Application.StartupPath + "\\conn.log", String.Format("[{0}] {1}\n", DateTime.Now, text));
            // Exact type match: a subclass of one of these four map window types is not counted as
            // a map.
            Func<Form, bool> isMapForm = form => form.GetType() == typeof(WinGISForm) || form.GetType() == typeof(IngitForm) || form.GetType() == typeof(GMForm) || form.GetType() == typeof(GMO_Form);

            /// параметры таймаута
            ///            
            try
            {
                string[] lines;
                string line;
                // time.cfg is optional. A line holding refresh=N sets the refresh timer to N
                // seconds, e.g. refresh=30 gives an Interval of 30000 ms. A value that does not
                // parse throws into the empty catch, which skips the remaining lines and keeps
                // whatever interval was already set.
                if (System.IO.File.Exists(Application.StartupPath + "\\time.cfg"))
                {
                    lines = System.IO.File.ReadAllLines(Application.StartupPath + "\\time.cfg");
                    foreach (string s in lines)
                    {
                        line = s;

                        if (line.Contains("refresh="))
                        {
                            int val = Convert.ToInt32(line.Replace("refresh=", ""));
                            RefreshInfoTimer.Interval = val * 1000;
                        }
                    }
                }

            }
            catch { }
            /// используется ли шодл
            if (System.IO.File.Exists(Application.StartupPath + "\\svan.cfg"))
            {
                // isSVAN depends only on whether svan.cfg exists; the file's contents are not
                // read.
                isSVAN = true;
            }
            else isSVAN = false;

            try
            {
                try
                {
                    // The previous session is disconnected first, before credentials are asked for
                    // and before a new channel is registered.
                    Disconnect(NeedLogin);
                    if (NeedLogin)
                    {
                        // The window caption decides which login dialog is shown; both take
                        // MainConfig by ref and hand back Login and Password. Cancelling either
                        // leaves IsConnected false and returns, and the finally block still closes
                        // the wait form that was never shown.
                        if (formCaption.Contains("DalmerixMonitor"))
                        {
                            fmVendorLoginForm vendorLoginForm = new fmVendorLoginForm(ref MainConfig);
                            vendorLoginForm.ShowDialog();
                            if (vendorLoginForm.DialogResult == DialogResult.OK)
                            {
                                Login = vendorLoginForm.Login;
                                Password = vendorLoginForm.Password;
                            }
                            else
                            {
                                IsConnected = false;
                                return;
                            }
                        }
                        else
                        {
                            LoginForm loginForm = new LoginForm(ref MainConfig);
                            loginForm.ShowDialog();
                            if (loginForm.DialogResult == DialogResult.OK)
                            {
                                Login = loginForm.Login;
                                Password = loginForm.Password;
                            }
                            else
                            {
                                IsConnected = false;
                                return;
                            }
                        }
                    }

                    // Both transports use this fixed channel name. A channel still registered
                    // under that name makes RegisterChannel throw, and the outer catch then
                    // reports it as no answer from the server.
                    IDictionary channelProps = new Hashtable();
                    channelProps.Add("name", "GisPult Channel");
                    BinaryClientFormatterSinkProvider tcpProvider = new BinaryClientFormatterSinkProvider();
                    BinaryClientFormatterSinkProvider httpProvider = new BinaryClientFormatterSinkProvider();

                    // Only the values TCP and HTTP register a channel and create the proxy; any
                    // other value leaves client as it was before the switch.
                    switch (MainConfig.TCP.ChanType)
                    {
                        case "TCP":
                            tcp_channel = new TcpClientChannel(channelProps, tcpProvider);
                            ChannelServices.RegisterChannel(tcp_channel, false);
                            // Activator.GetObject only builds a transparent proxy to
                            // host:port/Server and does not contact the server, so a wrong host or
                            // port shows up only on a later call.
                            client = (fmServer)Activator.GetObject(typeof(fmServer), "tcp://" + MainConfig.TCP.Host + ":" + MainConfig.TCP.Port.ToString() + "/Server");
                            break;
                        case "HTTP":
                            // Turns off the Expect: 100-continue handshake for the whole process,
                            // so each HTTP request sends its body at once instead of waiting for
                            // the server's go-ahead.
                            ServicePointManager.Expect100Continue = false;
                            // Under mono each call's reply holds its connection until read to
                            // the end: without this the third call waits for a free one forever.
                            httpProvider.Next = new ReplyReadSinkProvider();
                            // With a proxy, the process-wide default web proxy is replaced. Local
                            // addresses bypass it, the bypass list is empty, and credentials are
                            // filled in only when a proxy login is given.
                            if (MainConfig.TCP.UseProxy)
                            {
                                NetworkCredential proxyCredential = new NetworkCredential();
                                if (!String.IsNullOrEmpty(MainConfig.TCP.ProxyLogin))
                                {
                                    proxyCredential.Password = MainConfig.TCP.ProxyPass;
                                    proxyCredential.UserName = MainConfig.TCP.ProxyLogin;
                                }
                                WebRequest.DefaultWebProxy = new WebProxy(MainConfig.TCP.ProxyIP + ":" + MainConfig.TCP.ProxyPort, true, new string[0], proxyCredential);
                            }
                            else
                            {
                                channelProps.Add("proxyname", "null");
                            }
                            http_channel = new HttpClientChannel(channelProps, httpProvider);
                            ChannelServices.RegisterChannel(http_channel, false);
                            client = (fmServer)Activator.GetObject(typeof(fmServer), "http://" + MainConfig.TCP.Host + ":" + MainConfig.TCP.Port.ToString() + "/Server");
                            break;
                    }

                    try
                    {
                        // These lifetime settings are process-wide and can be changed only before
                        // remoting leases are first used. On a later reconnect the setters throw,
                        // and the empty catch keeps the first values. They govern leases of
                        // objects this process marshals by reference.
                        LifetimeServices.LeaseTime = TimeSpan.FromDays(7);
                        LifetimeServices.RenewOnCallTime = TimeSpan.FromDays(5);
                        LifetimeServices.SponsorshipTimeout = TimeSpan.FromDays(5);
                        LifetimeServices.LeaseManagerPollTime = TimeSpan.FromDays(1);
                    }
                    catch { }

                    waitForm.Text = "Подключение к серверу";
                    waitForm.Show();
                    // getConnectStatus fills ConnectStatus. Only CS_CanNotConnect stops the
                    // attempt here, and its message is shown only when NeedLogin is true.
                    getConnectStatus();
                    if (ConnectStatus == fmConnectionStatusEnum.CS_CanNotConnect)
                    {
                        if (NeedLogin)
                            OnError(new Exception("Не удалось подключиться к серверу"), true);
                        client = null;
                        Disconnect(true);
                        return;
                    }
                    waitForm.Close();

                    // The update check runs before connect, so changed files are fetched before a
                    // session is opened.
                    if (MainConfig.TCP.CheckUpdate)
                        checkUpdateFiles();
                    // the update has been started and the window closed: AutoUpdate.exe waits for the program to end
                    if (IsDisposed)
                        Environment.Exit(0);

                    // The version sent to the server is the product version with a fixed ;vendor
                    // suffix; the server's CS_OldVersion and CS_NotVendor answers are handled in
                    // the switch below.
                    string clientVersion = Application.ProductVersion + ";vendor";
                    string tcpInfo = getTCPInfo();
                    connLog("begin connect");
                    // Login is passed by ref, so the server can replace it, and every later call
                    // in this method uses the returned value. An exception here goes to the outer
                    // catch.
                    fmConnectionStatusEnum status = client.connect(ref Login, Password, clientVersion, tcpInfo);
                    connLog("connect ok");
                    waitForm.Close();
                    Application.DoEvents();

                    // Each status other than CS_AllOk shows its message, clears client and calls
                    // Disconnect(true). CS_CanNotConnect is reported only when NeedLogin is true,
                    // and any value not listed falls to default.
                    switch (status)
                    {
                        case fmConnectionStatusEnum.CS_AllOk:
                            try
                            {
                                // Loads the Russian.xml localization file for the reporting
                                // library; a missing or unreadable file leaves the current
                                // language as it was.
                                LocalizationFile localizationFile = new LocalizationFile();
                                localizationFile.Read(Application.StartupPath + "\\Russian.xml");
                                Language language = new Language();
                                language.AddLocalizationFile(localizationFile);
                                Language.CurrentLanguage = language;
                            }
                            catch { }

                            // A background thread, so StartPing does not keep the process alive
                            // after the main window closes.
                            ping_thread = new Thread(new ThreadStart(StartPing));
                            ping_thread.IsBackground = true;
                            ping_thread.Start();

                            AllGroups = new fmObjectGroupsGroup();
                            waitForm = new WaitForm();
                            waitForm.Text = "Загрузка объектов";
                            waitForm.Show();
                            try
                            {
                                // conn.log is restarted here, after connect succeeded, so the file
                                // keeps only the loading stages of this session.
                                System.IO.File.Delete(Application.StartupPath + "\\conn.log");
                            }
                            catch { }

                            connLog("begin load objects");
                            string loadError = null;
                            bool useObjects = true;
                            // In isTelriNix mode with telriNixUseObjects off, objects and their
                            // alarms are not fetched, and empty collections stand in for them.
                            if (isTelriNix && !telriNixUseObjects)
                                useObjects = false;
                            if (useObjects)
                            {
                                try
                                {
                                    // getAllObjectGroup reports server-side failures as returned
                                    // text rather than by throwing. That text is checked only
                                    // after the user has been loaded, while an exception here
                                    // aborts the connect at once.
                                    loadError = client.getAllObjectGroup(Login, out AllGroups);
                                }
                                catch (Exception ex)
                                {
                                    OnError(ex, NeedLogin);
                                    client = null;
                                    Disconnect(true);
                                    return;
                                }
                            }
                            else AllGroups = new fmObjectGroupsGroup();
                            connLog("load objects ok");

                            // Users whose parent group is admin see the firmware update and IMEI
                            // change menu items. When getUser returns null the items keep their
                            // previous visibility.
                            CurrentUser = client.getUser(Login);
                            if (CurrentUser != null)
                            {
                                if (CurrentUser.ParentGroup.isAdmin)
                                {
                                    fmFirmwareUpdateToolStripMenuItem.Visible = true;
                                    changeIMEIToolStripMenuItem.Visible = true;
                                }
                                else
                                {
                                    fmFirmwareUpdateToolStripMenuItem.Visible = false;
                                    changeIMEIToolStripMenuItem.Visible = false;
                                }
                            }
                            // A load error reported by the server ends the session here, after the
                            // admin menu items have already been set.
                            if (loadError != null)
                            {
                                OnError(new Exception("Ошибка загрузки объектов", new Exception(loadError)), NeedLogin);
                                client = null;
                                Disconnect(true);
                                return;
                            }

                            try
                            {
                                // isCerber mode also loads the operator zone and the operator
                                // list. A failure is reported through OnError with false, and the
                                // connect continues.
                                if (isCerber)
                                {
                                    operatorZone = client.getOperatorZone(Login);
                                    cerberOperators = client.getCerberOperators(Login);
                                }
                            }
                            catch (Exception ex)
                            {
                                OnError(ex, false);
                            }

                            // UserLoginInfo for this login supplies the saved filter paths and
                            // agro zone uids used further down.
                            UserLoginInfo = new UserLoginInfoClass(Login);
                            connLog("begin fill tree");
                            FillObjectsTree(true);
                            connLog("fill tree ok");
                            FloatForm = new AlarmFloatWindowForm(this);
                            Sounds = new SoundInfoClass();
                            waitForm.Close();

                            connLog("begin load alarm");
                            // Alarms are loaded by loadDaysAlarms only when objects were loaded;
                            // otherwise the alarm list is empty.
                            if (useObjects)
                                loadDaysAlarms();
                            else
                                AllAlarms = new List<fmAlarms>();
                            connLog("load alarm ok");
                            Application.DoEvents();
                            autoRun = false;
                            messageForm = new fmServerMessageForm();

                            connLog("begin load filters");
                            // The question is asked only when saved filter paths exist. Each
                            // filter that loads becomes a tab: createNewTab returns the tab name,
                            // which is then the key passed to getGrid, so the page Name must equal
                            // it. Filters that fail to load are skipped without a message.
                            if (UserLoginInfo.FiltersPath.Count > 0 && MessageBox.Show(String.Format("При последнем сеансе были открыты фильтры событий (Число фильтров: {0}). Загрузить их?", UserLoginInfo.FiltersPath.Count), "Загрузка фильтров событий", MessageBoxButtons.YesNo) == DialogResult.Yes)
                            {
                                for (int i = 0; i < UserLoginInfo.FiltersPath.Count; i++)
                                {
                                    fmEventGridFilterClass filter = new fmEventGridFilterClass();
                                    if (filter.loadFilter(UserLoginInfo.FiltersPath[i]))
                                    {
                                        // Alarms are fetched from the server separately for each
                                        // filter, one call per tab.
                                        List<fmAlarms> filterAlarms = client.getFilterAlarms(Login, filter);
                                        string tabName = FilterTabs.createNewTab(ref filter, EventDataGridView, FiltersContextMenu, filterAlarms);
                                        TabPage tabPage = new TabPage(filter.FilterName);
                                        tabPage.Name = tabName;
                                        tabPage.Controls.Add(FilterTabs.getGrid(tabPage.Name));
                                        AlarmsTabControl.TabPages.Add(tabPage);
                                        addAlarmsToGrid(FilterTabs.getGrid(tabPage.Name), filterAlarms, false);
                                        AlarmsTabControl.SelectedTab = tabPage;
                                        // The new grid shares the double-click handler of the main
                                        // event grid.
                                        FilterTabs.getGrid(tabPage.Name).CellDoubleClick += new DataGridViewCellEventHandler(EventDataGridView_CellDoubleClick);
                                    }
                                }
                            }
                            connLog("load filters ok");

                            bool mapOpened = false;
                            connLog("begin check opened maps");
                            // mapOpened is set when at least one MDI child is one of the four map
                            // window types; agro zones and user objects are loaded only in that
                            // case.
                            foreach (Form child in MdiChildren)
                            {
                                if (isMapForm(child))
                                {
                                    mapOpened = true;
                                    break;
                                }
                            }
                            connLog("check opened maps ok");

                            // The old user objects are cleared even when no map is open, so the
                            // list stays empty until the loading below fills it.
                            if (UserObjectsList != null)
                                UserObjectsList.Clear();
                            try
                            {
                                // Saved agro zones are reloaded and passed to
                                // MapsPattern.paintAgroZone for every MDI child, map or not.
                                // checkAgroZonesPoints receives a single group holding all the
                                // zones, and any failure skips the zones without a message.
                                if (UserLoginInfo.agroZonesUids.Count > 0 && mapOpened)
                                {
                                    connLog("begin load agrozones");
                                    List<fmAgroZone> zones = client.loadZonesToMap(Login, UserLoginInfo.agroZonesUids);
                                    List<fmAgroZoneGroupClass> zoneGroups = new List<fmAgroZoneGroupClass>();
                                    fmAgroZoneGroupClass zoneGroup = new fmAgroZoneGroupClass();
                                    zoneGroup.Zones.AddRange(zones);
                                    zoneGroups.Add(zoneGroup);
                                    checkAgroZonesPoints(ref zoneGroups);
                                    foreach (Form child in MdiChildren)
                                    {
                                        for (int i = 0; i < zones.Count; i++)
                                            MapsPattern.paintAgroZone(child, zones[i]);
                                    }
                                    connLog("load agrozones ok");
                                }
                            }
                            catch { }

                            try
                            {
                                // visicomOk is fetched even when no map is open and is copied to
                                // GMForm maps below; a failed call leaves its previous value.
                                visicomOk = client.getVisicomKey(Login);
                            }
                            catch { }

                            if (mapOpened)
                            {
                                foreach (Form child in MdiChildren)
                                {
                                    // A GMForm whose canva reports user-object visibility off
                                    // turns mapOpened off for every map, so user objects are not
                                    // loaded at all. This runs after the agro zones, which were
                                    // already loaded using the earlier value.
                                    if (child.GetType() == typeof(GMForm) && !((GMForm)child).canva.getUOvisSettings())
                                    {
                                        mapOpened = false;
                                        break;
                                    }
                                }
                                try
                                {
                                    foreach (Form child in MdiChildren)
                                    {
                                        if (child.GetType() == typeof(GMForm))
                                            ((GMForm)child).MainMap.VCE = visicomOk;
                                    }
                                }
                                catch { }
                            }

                            if (mapOpened)
                            {
                                connLog("begin load uo");
                                // getAllUserObjects fills UserObjectsList and returns an error
                                // text. When the text is not null nothing is painted, but the
                                // count line is still logged.
                                string userObjectsError = client.getAllUserObjects(Login, out UserObjectsList, false);
                                connLog("load uo ok");
                                int withoutIconCount = 0;
                                if (userObjectsError == null)
                                {
                                    for (int i = 0; i < UserObjectsList.Count; i++)
                                    {
                                        // A non-negative iconNum indexes ic_arr, e.g. iconNum 3
                                        // takes ic_arr[3]. A negative iconNum leaves the object's
                                        // Icon as it is and is counted in withoutIconCount.
                                        if (UserObjectsList[i].iconNum >= 0)
                                            UserObjectsList[i].Icon = ic_arr[UserObjectsList[i].iconNum];
                                        else
                                            withoutIconCount++;
                                    }
                                    connLog("begin paint uo");
                                    foreach (Form child in MdiChildren)
                                    {
                                        if (isMapForm(child))
                                            MapsPattern.PaintUserObjects(child, UserObjectsList);
                                    }
                                    connLog("paint uo ok");
                                }
                                connLog(String.Format("uo ok. count: {0}. Not default icon: {1}", UserObjectsList.Count, withoutIconCount));
                            }

                            connLog("begin load routes");
                            try
                            {
                                // When the call fails, routesInfo keeps its previous value.
                                routesInfo = client.getRoutesInfo(Login);
                            }
                            catch { }
                            connLog("end load routes");

                            // The isTelriNix block loads cameras, cards and card groups, each in
                            // its own try, so a failure in one does not stop the others. The
                            // telriNixUse flags choose between a server load and an empty list.
                            if (isTelriNix)
                            {
                                try
                                {
                                    if (telriNixUseCams)
                                    {
                                        connLog("begin load cams group");
                                        allCamsGroup = client.loadAllCamsGroup(Login);
                                        connLog("end load cams group");
                                        fillCamsButton();
                                    }
                                    else allCamsGroup = new List<fmCamGroup>();
                                }
                                catch { }
                                try
                                {
                                    if (telriNixUseCards)
                                    {
                                        connLog("begin load telrinix events");
                                        // Cards are requested for telriNixHours, which is passed
                                        // to the server unchanged.
                                        allKUSPCards = client.getDaysKUSPCards(Login, telriNixHours);
                                        connLog(String.Format("end load telrinix events: {0}", allKUSPCards.Count));
                                    }
                                    else allKUSPCards = new List<fmKUSPCard>();
                                }
                                catch { }
                                try
                                {
                                    if (telriNixUseCards)
                                    {
                                        connLog("begin load allKUSPGroups ");
                                        allKUSPGroups = client.getAllKUSPCardGroups(Login);
                                        connLog("end load allKUSPGroups ");
                                        fillKUSPGroupsMenu();
                                    }
                                    else allKUSPGroups = new List<fmKUSPCardGroup>();
                                }
                                catch { }

                                // Defaults used when telrinix.cfg is missing or a key is absent:
                                // no angles and zoom levels 1 to 20.
                                bool showAngles = false;
                                int minLevel = 1;
                                int maxLevel = 20;
                                try
                                {
                                    string[] telriNixLines = System.IO.File.ReadAllLines(Application.StartupPath + "\\telrinix.cfg");
                                    foreach (string s in telriNixLines)
                                    {
                                        // Lines are lowercased, so keys match in any letter case.
                                        // A value that does not parse throws, which stops reading
                                        // the remaining lines and keeps the values read so far.
                                        // showCardText is a field and keeps its last value when
                                        // its key is absent.
                                        string cfgLine = s.ToLower();
                                        if (cfgLine.Contains("show_angles="))
                                            showAngles = Convert.ToBoolean(cfgLine.Replace("show_angles=", ""));
                                        if (cfgLine.Contains("min_level="))
                                            minLevel = Convert.ToInt32(cfgLine.Replace("min_level=", ""));
                                        if (cfgLine.Contains("max_level="))
                                            maxLevel = Convert.ToInt32(cfgLine.Replace("max_level=", ""));
                                        if (cfgLine.Contains("show_cardstext="))
                                            showCardText = Convert.ToBoolean(cfgLine.Replace("show_cardstext=", ""));
                                    }
                                }
                                catch { }

                                try
                                {
                                    foreach (Form child in MdiChildren)
                                    {
                                        if (isMapForm(child))
                                        {
                                            if (telriNixUseCams)
                                                MapsPattern.ShowCamsObjects(child, allCamsGroup);
                                            MapsPattern.setTelriNixKrugVisible(child, showAngles);
                                            if (telriNixUseCards)
                                            {
                                                MapsPattern.TelriNixShowKUSPtext(child, showCardText);
                                                foreach (fmKUSPCard card in allKUSPCards)
                                                {
                                                    for (int i = 0; i < allKUSPGroups.Count; i++)
                                                    {
                                                        // A card takes the icon_num of the first group whose
                                                        // cardTypes contains its type, and a card matching
                                                        // no group keeps its own icon_num. The loop repeats
                                                        // for each map window with the same result.
                                                        if (allKUSPGroups[i].cardTypes.ContainsKey(card.cardType))
                                                        {
                                                            card.icon_num = allKUSPGroups[i].icon_num;
                                                            break;
                                                        }
                                                    }
                                                }
                                                MapsPattern.ShowTelriNixEvents(child, allKUSPCards);
                                            }
                                            MapsPattern.setTelriNixMashtab(child, minLevel, maxLevel);
                                        }
                                    }
                                }
                                catch { }
                            }

                            connLog("start ping timer");
                            // The ping timer and the refresh thread start only after all loading
                            // is done, with both Finished flags set true before StartRefreshInfo
                            // begins.
                            PingTimer.Enabled = true;
                            UpdateInfoFinished = true;
                            UpdateAlarmFinished = true;
                            r_thread = new Thread(new ThreadStart(StartRefreshInfo));
                            r_thread.IsBackground = true;
                            r_thread.Start();

                            connLog("fill statuses in taskbar");
                            // The status label, IsConnected and the connect button texts change
                            // only here, at the very end of the successful path.
                            ConnectionStatusLabel.Text = "Соединено с сервером.";
                            ConnectionStatusLabel.BackColor = Color.Green;
                            IsConnected = true;
                            toolStripButton1.ToolTipText = "Отключиться от сервера";
                            ConnectToolStripMenuItem.Text = "Отключиться от сервера";
                            connLog("end case ok");
                            break;
                        case fmConnectionStatusEnum.CS_BadPassword:
                        case fmConnectionStatusEnum.CS_BadLogin:
                            OnError(new Exception("Пароль неверен или пользователь не найден"), true);
                            client = null;
                            Disconnect(true);
                            break;
                        case fmConnectionStatusEnum.CS_CanNotConnect:
                            if (NeedLogin)
                                OnError(new Exception("Не удалось подключиться к серверу"), true);
                            client = null;
                            Disconnect(true);
                            break;
                        case fmConnectionStatusEnum.CS_UserBlocked:
                            OnError(new Exception("Ошибка авторизации на сервере: Пользователь заблокирован"), true);
                            client = null;
                            Disconnect(true);
                            break;
                        case fmConnectionStatusEnum.CS_AlreadyConnected:
                            OnError(new Exception("Пользователь уже подключен к системе"), true);
                            client = null;
                            Disconnect(true);
                            break;
                        case fmConnectionStatusEnum.CS_HaspProtectClients:
                            OnError(new Exception("Достигнуто максимальное число возможных подключений"), true);
                            client = null;
                            Disconnect(true);
                            break;
                        case fmConnectionStatusEnum.CS_OldVersion:
                            OnError(new Exception("Устаревшая версия клиента. Пожалуйста, обновите."), true);
                            client = null;
                            Disconnect(true);
                            break;
                        case fmConnectionStatusEnum.CS_NotVendor:
                            OnError(new Exception("Версия клиента должна быть Vendor."), true);
                            client = null;
                            Disconnect(true);
                            break;
                        default:
                            OnError(new Exception("Неопознанный ответ сервера. Обратитесь к администратору."), true);
                            client = null;
                            Disconnect(true);
                            break;
                    }
                    connLog("case state ok");
                }
                catch (Exception ex)
                {
                    // Any exception in the steps above is wrapped as no answer from the server,
                    // including one from a login dialog or from channel registration. client is
                    // cleared and Disconnect(true) runs before the error is shown with NeedLogin
                    // as its flag.
                    Exception connectError = new Exception("Нет ответа от сервера", ex);
                    client = null;
                    Disconnect(true);
                    OnError(connectError, NeedLogin);
                }
            }
            finally
            {
                // Closes whichever wait form waitForm holds at exit; on the success path it has
                // already been closed once.
                waitForm.Close();
            }
        }
        
        /// <summary>
        /// Returns null when nothing needs updating, when the user declines, or after a finished
        /// download and restart. It returns the exception message when a step outside the per-file
        /// loop fails. After a download it starts AutoUpdate.exe and closes this form, and
        /// ConnectToServer detects that through IsDisposed.
        /// </summary>
        private string checkUpdateFiles()
        {
            fmAutoUpdateForm af = new fmAutoUpdateForm();
            af.label1.Text = "Получение списка файлов";
            af.Show(this);
            Application.DoEvents();
            string result = null;
            try
            {
                List<fmFileInfoClass> servFileList = new List<fmFileInfoClass>();
                try
                {
                    // A failed list request leaves the list empty, so no update is offered and the
                    // method returns null.
                    servFileList = client.getFileList();
                }
                catch { }

                List<fmFileInfoClass> currentDirList = getFileList();

                List<fmFileInfoClass> downloadList = new List<fmFileInfoClass>();

                for (int i = 0; i < servFileList.Count; i++)
                {
                    string param = "";
                    // A server file is queued when equalsFile returns false, meaning it is absent
                    // locally, has a higher version or a later write time.
                    if (!equalsFile(servFileList[i], currentDirList, out param))
                    {
                        downloadList.Add(servFileList[i]);
                    }
                }
                if (downloadList.Count == 0)
                    return result;

                if (MessageBox.Show("Доступны файлы для обновления. Загрузить?", "Обновление", MessageBoxButtons.YesNo) != DialogResult.Yes)
                    return result;

                string tmp_zip = Application.StartupPath + "\\tmp_zip";

                // tmp_zip is deleted with its contents and recreated on each update, so it holds
                // only the files of this run.
                if (Directory.Exists(tmp_zip))
                    Directory.Delete(tmp_zip, true);
                Directory.CreateDirectory(tmp_zip);
                af.progressBar1.Maximum = downloadList.Count;
                af.progressBar1.Value = 0;
                for (int i = 0; i < downloadList.Count; i++)
                {
                    try
                    {
                        af.label1.Text = "Получение файла " + downloadList[i].Name;
                        Application.DoEvents();
                        // Each target path is resolved to a full path and must lie under tmp_zip;
                        // a name such as ..\x resolves outside it and is rejected. The trailing
                        // separator on zipRoot stops a sibling folder such as tmp_zip2 from
                        // passing the prefix test.
                        string zipRoot = Path.GetFullPath(tmp_zip).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                        string zipPath = Path.GetFullPath(Path.Combine(tmp_zip, downloadList[i].Name + ".zip"));
                        if (!zipPath.StartsWith(zipRoot, StringComparison.OrdinalIgnoreCase))
                            throw new InvalidOperationException("Недопустимое имя файла обновления: " + downloadList[i].Name);
                        // An empty byte array writes no file. A failure on one file is reported
                        // and the loop moves on, so the restart still happens when some files
                        // failed.
                        byte[] byteFile = client.getUpdateFile(downloadList[i].Name);
                        if (byteFile.Length > 0)
                            File.WriteAllBytes(zipPath, byteFile);
                    }
                    catch (Exception ex)
                    {
                        OnError(ex, false);
                    }
                    // The bar advances once per file whether that file succeeded or not, so it
                    // reaches Maximum at the end of the loop.
                    af.progressBar1.Value += 1;
                }
                MessageBox.Show("Файлы успешно загружены. Программа будет перезапущена.", "Обновление", MessageBoxButtons.OK);

                // AutoUpdate.exe is started before this form closes.
                Process.Start(Application.StartupPath + "\\AutoUpdate.exe");
                Close();
            }
            catch (Exception ex)
            {
                OnError(ex, true);
                result = ex.Message;
            }
            finally
            {
                af.Close();
                Application.DoEvents();
            }
            return result;
        }

        /// <summary>
        /// Returns true when the server file needs no download. It uses the first local entry with
        /// the same Name, and no match gives false with param set to Not Exists. Empty versions on
        /// either object are replaced by "0", so both lists are changed in place.
        /// </summary>
        private bool equalsFile(fmFileInfoClass file, List<fmFileInfoClass> collection, out string param)
        {
            bool result = true;
            param = "";
            bool find = false;
            for (int i = 0; i < collection.Count; i++)
            {
                if (file.Name == collection[i].Name)
                {
                    int servVerFile = 0;
                    if (String.IsNullOrEmpty(file.Version))
                        file.Version = "0";
                    if (String.IsNullOrEmpty(collection[i].Version))
                        collection[i].Version = "0";

                    // Versions are compared as integers after the dots are removed, e.g. 1.2.10
                    // becomes 1210 and 1.3 becomes 13, so 1.2.10 counts as higher. A version that
                    // does not parse counts as 0.
                    int.TryParse(file.Version.Replace(".", ""), out servVerFile);
                    int localVerFile = 0;
                    int.TryParse(collection[i].Version.Replace(".", ""), out localVerFile);
                    DateTime servTimeFile = file.LastWriteTime;
                    DateTime localTimeFile = collection[i].LastWriteTime;
                    // A higher server version decides first; the write time is checked only when
                    // the version test fails.
                    if (file.Version != collection[i].Version && servVerFile > localVerFile)
                    {
                        result = false;
                        param = "Version: " + collection[i].Version;
                    }
                    else if (((file.LastWriteTime.Date) - collection[i].LastWriteTime).TotalMinutes > 1 && servTimeFile > localTimeFile)
                    {
                        param = "Time: " + collection[i].LastWriteTime;
                        result = false;
                    }

                    find = true;
                    break;
                }
            }
            if (!find)
            {
                result = false;
                param = "Not Exists";
            }
            return result;
        }

        /// <summary>
        /// Formats a byte count with a unit by dividing by 1024 while the value exceeds 1024,
        /// stepping the unit up and stopping at GBytes; integer division drops the remainder.
        /// Example: 5000000 becomes 4882, then 4, printed with the unit two steps above Bytes,
        /// while exactly 1024 stays in Bytes. This relies on the FileSizeEnum members after Bytes
        /// being consecutive and ascending.
        /// </summary>
        private string sizeToStr(long size)
        {
            // Fallback text, kept only when the formatting below throws; it has no space before
            // the unit.
            string result = size.ToString() + "Bytes";
            try
            {
                FileSizeEnum fs = FileSizeEnum.Bytes;
                while (size > 1024)
                {
                    if (fs == FileSizeEnum.GBytes)
                        break;
                    size /= 1024;
                    fs = fs + 1;
                }
                // The value is a long, so the .## part of the format never prints a fraction.
                result = String.Format("{0} {1}", size.ToString("##########.##"), fs);
            }
            catch (Exception ex)
            {
                OnError(ex, false);
            }
            return result;
        }
    }
}
