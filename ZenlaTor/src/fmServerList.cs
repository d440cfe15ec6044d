using System;
using System.Collections.Generic;

namespace ZenlaTor {
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// Keeps ip/port pairs in two parallel lists that must stay the same length and share indices;
    /// persisted as "ip;port" lines in servers.lst.
    /// </summary>
    public class fmServerList {
        public List<string> ips = new List<string>();
        public List<int> ports = new List<int>();
        private string configPath = Application.StartupPath + @"\servers.lst";

        public fmServerList() {
            this.loadPaires();
        }

        /// <summary>
        /// Returns -1 when the ip is unknown; ports from the file are not range checked.
        /// </summary>
        public int getPort(string ip) {
            int num = -1;
            for (int i = 0; i < this.ips.Count; i++) {
                if (this.ips[i] == ip) {
                    num = this.ports[i];
                    break;
                }
            }
            return num;
        }

        public void saveNewPaire(string ip, int port) {
            int num;
            // An existing ip is removed first so it is re-added at the end with the new port,
            // keeping each ip unique.
            if (this.ips.Contains(ip)) {
                for (num = 0; num < this.ips.Count; num++) {
                    if (this.ips[num] == ip) {
                        this.ips.RemoveAt(num);
                        this.ports.RemoveAt(num);
                        break;
                    }
                }
            }
            this.ips.Add(ip);
            this.ports.Add(port);
            // The file is rebuilt from scratch, one append per pair; an empty list would leave no
            // file.
            if (File.Exists(this.configPath)) {
                File.Delete(this.configPath);
            }
            for (num = 0; num < this.ips.Count; num++) {
                File.AppendAllText(this.configPath, this.ips[num] + ";" + this.ports[num].ToString() + "\r\n");
            }
        }

        public void loadPaires() {
            if (File.Exists(this.configPath)) {
                foreach (string str in File.ReadAllLines(this.configPath)) {
                    try {
                        string[] strArray = str.Split(new char[] { ';' });
                        // Lines without exactly one ';' are skipped, and the first entry for a
                        // duplicate ip wins.
                        if (strArray.Length == 2) {
                            if (!this.ips.Contains(strArray[0])) {
                                // The port is converted before the ip is added, so a port that is
                                // not a number adds neither and the lists stay in step.
                                int port = Convert.ToInt32(strArray[1]);
                                this.ips.Add(strArray[0]);
                                this.ports.Add(port);
                            }
                        }
                    } catch {
                    }
                }
            }
        }
    }
}
