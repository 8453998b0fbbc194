using System.Collections.Generic;
using System.Windows.Forms;

namespace FreeAllDownload
{
    /// <summary>
    /// The main window's texts looked up by key, in English; a key the table lacks is given back
    /// as it is. Main's m_language is an instance for the lookups written as
    /// getCurrentTranslation.
    /// </summary>
    public class Tr
    {
        static readonly Dictionary<string, string> texts = new Dictionary<string, string>
        {
            { "AskToPaste_Playlists", "This video is part of a playlist. Download the whole playlist?" },
            { "CheckBoxAskMeAgain", "Don't ask me again" },
            { "AskToSave_Base", "{0} already has this link:\n{1}\n\n{2}\n{3}" },
            { "AskToSave_WithMessage", "{0} already has this link ({1}):\n{2}\n\n{3}\n{4}" },
            { "HowToOpen_Paste", "Yes adds it once more." },
            { "HowToOpen_Add", "No keeps only the one in the list." },
            { "NotEnoughDiskSpace", "There is not enough disk space.\\n{0} is needed on {1}." },
            { "i18n_aiStatusDownloading", "Downloading {0:0}%" },
            { "m_labelCancelOperation", "Stop opening this link?" }
        };

        public static string tr(string key)
        {
            if (key == "ApplicationName" || key == "m_formTitleAppName")
                return Application.ProductName;
            string text;
            return key != null && texts.TryGetValue(key, out text) ? text : key;
        }

        public string getCurrentTranslation(string key)
        {
            return tr(key);
        }
    }
}
