using AlnoZa.Resources;

namespace AlnoZa.AppFxApi
{
    /// <summary>
    /// Display names of setting values shared by the programs of the suite.
    /// </summary>
    public static class GlobalConst
    {
        public static class CommonPN
        {
            /// <summary>The proxy choices, as the options dialog lists them.</summary>
            public static class ProxySetting
            {
                public static string System => CommonData.SystemProxy;
                public static string Manual => CommonData.ManualProxy;
                public static string No => CommonData.NoProxy;
            }
        }
    }
}
