/*
 * Runs the server in a console. It sets Russian culture for this thread and for new threads,
 * prints fmServer's static log and error events, reads server.cfg from the startup folder and
 * starts fmServer. Before starting it checks for the schema; when there is none, it starts with
 * schema creation and then adds the first administrator. The process then blocks until Ctrl+C and
 * stops the server. It returns 1 when start-up fails and 0 after a stop.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using FM_Library;
using MySql.Data.MySqlClient;

namespace ZenlaTorServer
{
    /// <summary>
    /// Console host of the server library: loads server.cfg, starts fmServer and runs until stopped.
    /// The schema is created when the database holds no fm_object table yet.
    /// </summary>
    static class Program
    {
        static int Main()
        {
            CultureInfo ru = new CultureInfo("ru-RU");
            Thread.CurrentThread.CurrentCulture = ru;
            CultureInfo.DefaultThreadCurrentCulture = ru;
            // The events are static, so subscribing before the server is created also catches
            // start-up messages.
            fmServer.addToLogEvent += delegate(string message) { Console.WriteLine(DateTime.Now + " " + message); };
            fmServer.onErrorEvent += delegate(Exception err) { Console.WriteLine(DateTime.Now + " ERROR " + err); };

            Directory.CreateDirectory(Application.StartupPath + "\\Logs");
            fmServer server = new fmServer();
            server.Config.loadConfig(Application.StartupPath + "\\server.cfg");
            // Checked before startServer, because a start with newScheme true creates the tables
            // and the check would find them afterwards.
            bool newScheme = !schemeExists();
            string res = server.startServer(newScheme);
            // If creating the administrator fails, the running server is stopped and res holds the
            // error, so Main returns 1.
            if (res == null && newScheme && (res = createAdmin(server.Config)) != null)
                server.stopServer();
            if (res != null)
            {
                Console.WriteLine(res);
                return 1;
            }
            Console.WriteLine("Server started");

            ManualResetEvent stop = new ManualResetEvent(false);
            // Cancelling the event keeps the process alive, so control returns past WaitOne and
            // the server is stopped before exit.
            Console.CancelKeyPress += delegate(object s, ConsoleCancelEventArgs e) { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            server.stopServer();
            Console.WriteLine("Server stopped");
            return 0;
        }

        /// <summary>
        /// A new schema has no users: the admin group (all rights, no terminal limit) and the admin_login/admin_pass user.
        /// </summary>
        static string createAdmin(fmServerConfiguration config)
        {
            fmUserGroup admins = new fmUserGroup("Администраторы", "");
            admins.isAdmin = true;
            admins.Permissions.parsePermission(0x0F0F0F);
            admins.MaxUsersCount = int.MaxValue;
            // The user is created with admins.Uid, which is read after saveGroup, so the group is
            // saved first.
            string res = admins.saveGroup();
            if (res == null)
                res = admins.addUser(new fmUser(config.AdminLogin, config.AdminPass, "", admins.Uid));
            if (res == null)
                Console.WriteLine("Administrator created: " + config.AdminLogin);
            return res;
        }

        static bool schemeExists()
        {
            using (MySqlConnection conn = new MySqlConnection(fmServer.getConnectionString()))
            {
                conn.Open();
                MySqlCommand cmd = new MySqlCommand("SHOW TABLES LIKE 'fm_object'", conn);
                // ExecuteScalar returns null when SHOW TABLES finds no matching table.
                return cmd.ExecuteScalar() != null;
            }
        }
    }
}
