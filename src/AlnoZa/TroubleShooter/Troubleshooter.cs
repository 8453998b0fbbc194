using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;

namespace AlnoZa.Troubleshooter
{
    /// <summary>
    /// The connection troubleshooter: a dialog with advice for a failing connection, where the
    /// proxy settings can be changed and a manual proxy checked. OnProxyChanged is raised after the
    /// dialog closed with changed proxy settings saved.
    /// </summary>
    public class Troubleshooter
    {
        private readonly PropsProvider provider;
        private readonly ILogWriter log;

        public event VoidDelegate OnProxyChanged;

        public Troubleshooter(PropsProvider provider, ILogWriter log)
        {
            this.provider = provider;
            this.log = log;
        }

        public DialogResult ShowModal(Form owner)
        {
            using (var form = new TroubleShooter.TroubleshooterForm(provider, log))
            {
                DialogResult result = form.ShowDialog(owner);
                if (result == DialogResult.OK && form.ProxyChanged && OnProxyChanged != null)
                    OnProxyChanged();
                return result;
            }
        }
    }
}
