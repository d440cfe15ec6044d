/*
 * Keeps server ip and port pairs in two parallel lists, filled from a servers.lst file in the
 * program's startup folder when the object is built. Lookups scan the ip list, and each save
 * rewrites the whole file from the lists.
 */
using System;
using System.Collections.Generic;

namespace ZenlaTor {
    using System.IO;
    using System.Windows.Forms;

    public class fmServerList {
        /// <summary>
        /// Index i of ips and index i of ports form one pair, and an ip is held at most once.
        /// </summary>
        public List<string> ips = new List<string>();
        public List<int> ports = new List<int>();
        private string configPath = Application.StartupPath + @"\servers.lst";

        public fmServerList() {
            this.loadPaires();
        }

        /// <summary>
        /// Returns -1 when the ip is not listed.
        /// </summary>
        public int getPort(string ip) {
            int port = -1;
            for (int i = 0; i < this.ips.Count; i++) {
                if (this.ips[i] == ip) {
                    port = this.ports[i];
                    break;
                }
            }
            return port;
        }

        /// <summary>
        /// An existing ip is removed and re-added, so it moves to the end. The file is then deleted
        /// and rebuilt as one "ip;port" line per pair, in list order.
        /// </summary>
        public void saveNewPaire(string ip, int port) {
            int index;
            if (this.ips.Contains(ip)) {
                for (index = 0; index < this.ips.Count; index++) {
                    if (this.ips[index] == ip) {
                        this.ips.RemoveAt(index);
                        this.ports.RemoveAt(index);
                        break;
                    }
                }
            }
            this.ips.Add(ip);
            this.ports.Add(port);
            if (File.Exists(this.configPath)) {
                File.Delete(this.configPath);
            }
            for (index = 0; index < this.ips.Count; index++) {
                File.AppendAllText(this.configPath, this.ips[index] + ";" + this.ports[index].ToString() + "\r\n");
            }
        }

        /// <summary>
        /// Lists are not cleared first, so a repeated call only adds ips not yet listed. A line
        /// without exactly one ';' is skipped, and the first line for an ip wins.
        /// </summary>
        public void loadPaires() {
            if (File.Exists(this.configPath)) {
                foreach (string line in File.ReadAllLines(this.configPath)) {
                    try {
                        string[] parts = line.Split(new char[] { ';' });
                        if (parts.Length == 2) {
                            if (!this.ips.Contains(parts[0])) {
                                // The port is converted before the ip is added, so a port that is
                                // not a number adds neither and the lists stay in step.
                                int port = Convert.ToInt32(parts[1]);
                                this.ips.Add(parts[0]);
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
