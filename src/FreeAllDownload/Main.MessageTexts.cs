using System;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Resources;
using AlnoZa.Utils;
using AlnoZa.YouTubeResources;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        /// <summary>
        /// The texts the window looks up by key (getCurrentTranslation).
        /// </summary>
        private readonly Tr m_language = new Tr();

        private UIProgressState progressState = UIProgressState.NoProgress;

        /// <summary>
        /// The last overall progress shown, such as "45% (2/3)", and the text put before the
        /// window title for it.
        /// </summary>
        private string progressText = "";
        private string progressTitlePrefix = "";

        #region Progress

        /// <summary>
        /// Shows the overall progress where the taskbar button would, in the window title:
        /// "45% (2/3) - title" for 45% with 2 of 3 items done.
        /// </summary>
        private void displayProgress(float max, int done, int count)
        {
            progressState = UIProgressState.Normal;
            progressText = string.Format("{0}% ({1}/{2})", (int)max, done, count);
            SetTitlePrefix(progressText + " - ");
        }

        /// <summary>
        /// NoProgress takes the progress out of the title; Paused keeps the last value, marked as
        /// paused.
        /// </summary>
        private void changeProgressState(UIProgressState state)
        {
            if (state == progressState)
                return;
            progressState = state;
            if (state == UIProgressState.NoProgress)
            {
                progressText = "";
                SetTitlePrefix("");
            }
            else if (state == UIProgressState.Paused && progressText.Length > 0)
            {
                SetTitlePrefix(progressText + " " + tr("Paused") + " - ");
            }
        }

        private void SetTitlePrefix(string prefix)
        {
            // A title set meanwhile (a language change) no longer carries the old prefix.
            string title = progressTitlePrefix.Length > 0 && Text.StartsWith(progressTitlePrefix) ? Text.Substring(progressTitlePrefix.Length) : Text;
            progressTitlePrefix = prefix;
            Text = prefix + title;
        }

        #endregion

        #region Items

        /// <summary>
        /// True when no item still waits for or runs its download, so the converter may take the
        /// files left in its queue.
        /// </summary>
        private bool AreAllItemsProcessed()
        {
            foreach (DliItem item in downloadView.Items)
            {
                if (item.State == DliItem.ItemState.Enqueued || item.State == DliItem.ItemState.Downloading || item.State == DliItem.ItemState.Paused)
                    return false;
            }
            return true;
        }

        #endregion

        #region Forms and extender

        /// <summary>
        /// The tags editor, made once and made again after it is disposed.
        /// </summary>
        private TagsFormAdvanced GetTagsEditor()
        {
            if (tagsFormAdvanced == null || tagsFormAdvanced.IsDisposed)
                tagsFormAdvanced = new TagsFormAdvanced();
            return tagsFormAdvanced;
        }

        /// <summary>
        /// Joining separate video and sound streams and converting need ffmpeg; the user is told
        /// when it can't be found.
        /// </summary>
        private void ShowPrerequisiteForm()
        {
            if (!AlnoZa.AppFx.Helper.isEngineFullFeatured())
                MessageBox.Show(this, Strings.FfmpegNotResolved, GetAppTitle(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        /// <summary>
        /// Takes the edition's extender into use when the program names one; otherwise the
        /// DummyExtender stays.
        /// </summary>
        private void installAppExtender()
        {
            IAppExtender extender = propman.GetCodeObject(StringTable.StringTable.Get(4940)) as IAppExtender;
            if (extender == null)
                return;
            appExtender = extender;
            appExtender.Init(Log, this, locMgr, GetProvider(), propman, appRegKey);
            appExtender.DoAction(Defs.ACT.ModifyForm, this, presetCollection, null, null);
        }

        #endregion

        #region Texts

        /// <summary>
        /// The text with this id in the current language, or defaultText when there is none.
        /// </summary>
        private string GetLocalizedString(string id, string defaultText)
        {
            string text = GetLocalizedString(id);
            return string.IsNullOrEmpty(text) ? defaultText : text;
        }

        /// <summary>
        /// The first-run prompt when a site the program supports needs the user's account.
        /// </summary>
        private string GetNeedAccountMessage()
        {
            return tr("Downloading from some sites needs your account. Enter it on the Accounts tab of the options.");
        }

        private string GetMessageCaption()
        {
            return GetAppTitle();
        }

        /// <summary>
        /// The word after the number of entries of a playlist.
        /// </summary>
        private string GetItemsCaption()
        {
            return CommonData.Videos;
        }

        private string GetErrorStatus()
        {
            return Strings.Error;
        }

        private string GetFaqLinkText()
        {
            return tr("Frequently asked questions");
        }

        /// <summary>
        /// Caption, text and check box of the warning about third-party software.
        /// </summary>
        private string GetThirdPartyWarningCaption()
        {
            return (string)GetWarningText();
        }

        private string GetThirdPartyWarningText()
        {
            return (string)GetThirdPartyAccountNoteText();
        }

        private string GetDontShowAgainText()
        {
            return Strings.DontShowAgain;
        }

        /// <summary>
        /// The hint of the empty list, followed by the edition's own words.
        /// </summary>
        private string GetEmptyListHint()
        {
            return (string)GetCopyLinkPasteHereText();
        }

        private string AppendEditionText(string hint, string editionText)
        {
            return string.IsNullOrEmpty(editionText) ? hint : hint + " " + editionText;
        }

        #endregion
    }
}
