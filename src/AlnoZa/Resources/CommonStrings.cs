using System.Globalization;
using System.Resources;

namespace AlnoZa.Resources
{
    /// <summary>
    /// Texts of the suite's common controls; the program also looks its localized strings up here by id.
    /// The texts are in CommonStrings.resx beside this file, embedded as AlnoZa.Resources.CommonStrings.resources.
    /// </summary>
    public static class CommonStrings
    {
        static ResourceManager resourceManager;

        public static ResourceManager ResourceManager
        {
            get { return resourceManager ?? (resourceManager = new ResourceManager("AlnoZa.Resources.CommonStrings", typeof(CommonStrings).Assembly)); }
        }

        /// <summary>The culture the texts are read in; null for the thread's UI culture.</summary>
        public static CultureInfo Culture { get; set; }

        public static string IDS_BANNER_LINK_TEXT => ResourceManager.GetString(nameof(IDS_BANNER_LINK_TEXT), Culture);
    }
}
