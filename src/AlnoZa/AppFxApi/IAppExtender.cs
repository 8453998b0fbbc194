using System.Windows.Forms;
using AlnoZa.Utils;

namespace AlnoZa.AppFxApi
{
    /// <summary>
    /// A plug-in that changes the main form of a program edition and takes part in its work. The
    /// program calls Init once, then DoAction for each action and Get for the values it needs.
    /// </summary>
    public interface IAppExtender
    {
        void Init(ILogWriter log, Form mainForm, ILocalizedFormList locMgr,
            IPropsCache propsCacheAndProvider, IPropMan propman, string regKey);

        object DoAction(Defs.ACT action, Form form, object obj1 = null, object obj2 = null, object obj3 = null);

        object Get(Defs.PN name);
    }
}
