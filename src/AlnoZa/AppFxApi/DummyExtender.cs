using System.Windows.Forms;
using AlnoZa.Utils;

namespace AlnoZa.AppFxApi
{
    /// <summary>
    /// The extender used when the program names none: it changes nothing and has no values.
    /// </summary>
    public class DummyExtender : IAppExtender
    {
        public void Init(ILogWriter log, Form mainForm, ILocalizedFormList locMgr,
            IPropsCache propsCacheAndProvider, IPropMan propman, string regKey)
        {
        }

        public object DoAction(Defs.ACT action, Form form, object obj1 = null, object obj2 = null, object obj3 = null)
        {
            return null;
        }

        public object Get(Defs.PN name)
        {
            return null;
        }
    }
}
