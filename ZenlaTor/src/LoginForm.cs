/*
 * Fills the dialog from MainConfig and the server list, and on OK writes host, port, channel and
 * last login back into MainConfig, then records the host and port in the server list before
 * closing with OK. The caller reads Login and Password after the dialog closes; Cancel leaves
 * MainConfig untouched.
 */
using System;
using System.Windows.Forms;

namespace ZenlaTor
{
    /// <summary>
    /// Вход в систему: логин, пароль и адрес сервера. Сервер выбирается из списка servers.lst
    /// (fmServerList); выбранный адрес, порт и канал записываются в MainConfig.TCP.
    /// </summary>
    public partial class LoginForm : Form
    {
        private OptionsClass MainConfig;
        private fmServerList servers = new fmServerList();

        public string Login
        {
            get { return LoginTextBox.Text; }
        }

        public string Password
        {
            get { return PasswordTextBox.Text; }
        }

        public LoginForm(ref OptionsClass config)
        {
            InitializeComponent();
            MainConfig = config;
            this.Icon = MainForm.formIcon;
            foreach (string ip in servers.ips)
                HostComboBox.Items.Add(ip);
            // The saved host is added when servers.lst lacks it, so the combo box can still show
            // it.
            if (!HostComboBox.Items.Contains(MainConfig.TCP.Host))
                HostComboBox.Items.Add(MainConfig.TCP.Host);
            HostComboBox.Text = MainConfig.TCP.Host;
            PortNumericUpDown.Value = MainConfig.TCP.Port;
            ChannelComboBox.Text = MainConfig.TCP.ChanType;
            LoginTextBox.Text = MainConfig.lastLogin;
        }

        private void LoginForm_Shown(object sender, EventArgs e)
        {
            // The login is prefilled from lastLogin, so focus goes to the password unless the
            // login is empty.
            if (String.IsNullOrEmpty(LoginTextBox.Text)) LoginTextBox.Focus();
            else PasswordTextBox.Focus();
        }

        private void HostComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The port saved with a server in servers.lst comes back when that server is picked.
            int port = servers.getPort(HostComboBox.Text);
            // A port of zero or less leaves the current value as it is.
            if (port > 0) PortNumericUpDown.Value = port;
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            string host = HostComboBox.Text.Trim();
            // Only the host and the login are required; an empty password passes.
            if (String.IsNullOrEmpty(host) || String.IsNullOrEmpty(LoginTextBox.Text))
            {
                MessageBox.Show("Укажите сервер и пользователя", "Вход в систему", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            MainConfig.TCP.Host = host;
            MainConfig.TCP.Port = (int)PortNumericUpDown.Value;
            MainConfig.TCP.ChanType = ChannelComboBox.Text;
            MainConfig.lastLogin = LoginTextBox.Text;
            // A failure to save the pair is only logged, and the login still closes with OK.
            try
            {
                servers.saveNewPaire(host, MainConfig.TCP.Port);
            }
            catch (Exception ex)
            {
                MainForm.OnError(ex, false);
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
