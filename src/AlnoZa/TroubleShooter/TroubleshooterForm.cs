/*
 * Shows connection advice and a proxy panel where the user picks no, system or manual proxy and
 * edits the manual proxy's address, port and credentials. The constructor lays out the controls,
 * wires the events, loads the stored values from the provider and enables the manual fields only
 * in manual mode. Check tries a TCP connect to the entered address and prints the outcome. OK
 * writes all five values back through Save and ORs their change flags into ProxyChanged, which the
 * caller reads after the dialog closes.
 */
using System;
using System.Drawing;
using System.Net.Sockets;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.Resources;
using AlnoZa.Utils;
using AlnoZa.YouTubeResources;

namespace AlnoZa.TroubleShooter
{
    /// <summary>
    /// The troubleshooter's dialog. OK saves the proxy settings into the provider (the password
    /// encoded as the options dialog does) and sets ProxyChanged when they differ from before.
    /// </summary>
    public class TroubleshooterForm : Form
    {
        private readonly PropsProvider provider;
        private readonly ILogWriter log;
        /// <summary>
        /// DropDownList keeps the choice to the three listed entries, so the selected index is
        /// always a valid stored proxy mode.
        /// </summary>
        private readonly ComboBox modeCombo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox addressBox = new TextBox();
        private readonly TextBox portBox = new TextBox();
        private readonly TextBox userBox = new TextBox();
        private readonly TextBox passwordBox = new TextBox { UseSystemPasswordChar = true };
        private readonly Button checkButton = new Button { Text = "Check" };
        private readonly Label checkResult = new Label { AutoSize = false };

        /// <summary>
        /// Stays false unless OK is clicked and at least one saved value differs from what the
        /// provider held; Cancel leaves it false.
        /// </summary>
        public bool ProxyChanged { get; private set; }

        public TroubleshooterForm(PropsProvider provider, ILogWriter log)
        {
            this.provider = provider;
            this.log = log;

            Text = "Connection troubleshooter";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(460, 330);

            var advice = new Label
            {
                Location = new Point(12, 12),
                Size = new Size(436, 110),
                Text = Strings.InternetConnectionError + Environment.NewLine + "- " + Strings.MakeSureYouCanSuccessfully
                    + Environment.NewLine + "- " + Strings.IfNetworkBehindProxy + Environment.NewLine + "- "
                    + Strings.TemporarilyDisableSoftware + Environment.NewLine + "- " + Strings.ContactInternetProvider
            };
            var proxyGroup = new GroupBox { Text = Strings.ConfigureProxyServer, Location = new Point(12, 128), Size = new Size(436, 156) };
            // The item order must match the numeric proxy modes, because the selected index is
            // loaded from and saved as the UseProxy number and compared with ManualProxy in
            // IsManual.
            modeCombo.Items.AddRange(new object[] { CommonData.NoProxy, CommonData.SystemProxy, CommonData.ManualProxy });
            AddRow(proxyGroup, 0, "Proxy:", modeCombo);
            AddRow(proxyGroup, 1, "Address:", addressBox);
            AddRow(proxyGroup, 2, "Port:", portBox);
            AddRow(proxyGroup, 3, "User name:", userBox);
            AddRow(proxyGroup, 4, "Password:", passwordBox);
            checkButton.SetBounds(350, 20, 76, 24);
            checkResult.SetBounds(12, 290, 272, 34);
            proxyGroup.Controls.Add(checkButton);

            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(292, 296), Size = new Size(75, 24) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(373, 296), Size = new Size(75, 24) };
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Controls.AddRange(new Control[] { advice, proxyGroup, checkResult, okButton, cancelButton });

            modeCombo.SelectedIndexChanged += (s, e) => UpdateControls();
            checkButton.Click += OnCheckClick;
            okButton.Click += OnOkClick;

            int mode = provider.get<int>(Defs.CommonPN.UseProxy.ToString(), 0);
            // A stored mode outside 0 to 2 falls back to no proxy; for example 5 or -1 selects
            // index 0.
            modeCombo.SelectedIndex = mode >= 0 && mode < modeCombo.Items.Count ? mode : 0;
            addressBox.Text = provider.getString(Defs.PN.ProxyAddress.ToString()) ?? "";
            portBox.Text = provider.getString(Defs.PN.ProxyPort.ToString()) ?? "";
            userBox.Text = provider.getString(Defs.PN.ProxyUserName.ToString()) ?? "";
            // The stored password is passed through ecdc.make with false before it is shown;
            // OnOkClick passes the typed text through it with true under the same key name.
            passwordBox.Text = ecdc.make(provider.getString(Defs.PN.ProxyPassword.ToString()), Defs.PN.ProxyPassword.ToString(), false) ?? "";
            UpdateControls();
        }

        private static void AddRow(Control parent, int row, string caption, Control input)
        {
            // Rows sit 26 pixels apart from a top of 22: row 2 is at 74 and its caption at 77, so
            // the label text lines up with the input.
            int top = 22 + row * 26;
            parent.Controls.Add(new Label { Text = caption, Location = new Point(10, top + 3), AutoSize = true });
            input.SetBounds(100, top, 230, 22);
            parent.Controls.Add(input);
        }

        private bool IsManual
        {
            get { return modeCombo.SelectedIndex == (int)NetUtils.ProxyConfiguration.ManualProxy; }
        }

        private void UpdateControls()
        {
            // Disabled fields keep their text, and OnOkClick saves them in every mode, so
            // switching away from manual keeps the manual settings stored.
            addressBox.Enabled = portBox.Enabled = userBox.Enabled = passwordBox.Enabled = checkButton.Enabled = IsManual;
        }

        /// <summary>Tries to open a connection to the manual proxy and tells whether it answers.</summary>
        private void OnCheckClick(object sender, EventArgs e)
        {
            int port;
            // Rejects a non-numeric port, one outside 1 to 65535, or a blank address before any
            // connection is tried.
            if (!int.TryParse(portBox.Text, out port) || port <= 0 || port > 65535 || addressBox.Text.Trim().Length == 0)
            {
                checkResult.Text = "Enter the proxy server's address and port.";
                return;
            }
            Cursor = Cursors.WaitCursor;
            try
            {
                using (var client = new TcpClient())
                {
                    IAsyncResult connecting = client.BeginConnect(addressBox.Text.Trim(), port, null, null);
                    // Waits at most five seconds; answered means the connect attempt finished in
                    // time, and EndConnect then throws into the catch if that attempt failed, for
                    // example when the port refuses.
                    bool answered = connecting.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(5)) && client.Client != null;
                    if (answered)
                        client.EndConnect(connecting);
                    // Disposing the client at the end of the using block closes the socket whether
                    // or not the connect finished.
                    checkResult.Text = answered ? "The proxy server answers." : "The proxy server does not answer.";
                }
            }
            catch (Exception ex)
            {
                checkResult.Text = "The proxy server can't be reached: " + ex.Message;
                if (log != null)
                    log.Debug("Troubleshooter: proxy check failed: " + ex.Message);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            // The non-short-circuit | makes every Save run, so all five values are written even
            // after the first one that changed.
            ProxyChanged = Save(Defs.CommonPN.UseProxy.ToString(), modeCombo.SelectedIndex)
                | Save(Defs.PN.ProxyAddress.ToString(), addressBox.Text.Trim())
                | Save(Defs.PN.ProxyPort.ToString(), portBox.Text.Trim())
                | Save(Defs.PN.ProxyUserName.ToString(), userBox.Text)
                | Save(Defs.PN.ProxyPassword.ToString(), ecdc.make(passwordBox.Text, Defs.PN.ProxyPassword.ToString(), true));
        }

        /// <summary>Stores value under key; true when it differs from the value stored before.</summary>
        private bool Save(string key, object value)
        {
            // Compares text forms, the old value as the provider renders it and the new one
            // through Convert.ToString, with null read as empty on both sides, so leaving an unset
            // field blank counts as no change.
            string before = provider.getAsString(key) ?? "";
            provider.set(key, value);
            return before != (Convert.ToString(value) ?? "");
        }
    }
}
