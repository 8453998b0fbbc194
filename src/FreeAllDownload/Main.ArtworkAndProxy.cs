/*
 * Handles several jobs for the main class: culture-dependent text for a two-step prompt, throttled
 * progress logging, artwork and tag writing for a converted item, pushing stored credentials to
 * dlhpr, and rebuilding the default web proxy from preferences. Artwork flows from ApplyArtwork
 * into SaveConversionInfo. ApplyArtwork picks an existing artwork file or has CreateThumbnailPath
 * write the item's thumbnail to disk. SaveConversionInfo then either runs AnalyzeConversion under
 * the pendingConversionState lock or takes the usable artwork file, and writes tags to the output
 * file. Progress logging keeps its last logged value in progressByKey between calls.
 */
using System;
using System.Text;
using System.Net;

namespace FreeAllDownload {
  public partial class Main : AlnoZa.AppFx.DvsMain {
    /// <summary>
    /// Maps the current culture to one of three table strings. A null culture and an unmatched
    /// culture both yield the same fallback entry, and two specific cultures each get their own
    /// entry. PromptForUpdate shows the result in its first message box.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(
      System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private string GetLocaleCode() {
      string result;
      string culture;

      if ((culture = locMgr.CurrentCulture) == null) {
        result = StringTable.StringTable.GetString(7044);
      } else if (AreStringsEqual(culture, StringTable.
        StringTable.GetString(6764))) {
        result = StringTable.StringTable.GetString(6792);
      } else if (AreStringsEqual(culture, StringTable.
        StringTable.GetString(6778))) {
        result = StringTable.StringTable.GetString(6904);
      } else {
        result = StringTable.StringTable.GetString(7044);
      }

      return result;
    }

    /// <summary>
    /// Uses the same three-way culture switch as GetLocaleCode, but with its own table entries. The
    /// result becomes the text of PromptForUpdate's second message box.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(
      System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private string ResolveLanguageName() {
      string result;
      string culture;

      if ((culture = locMgr.CurrentCulture) == null) {
        result = StringTable.StringTable.GetString(
          7904);
      } else if (AreStringsEqual(culture, StringTable.
        StringTable.GetString(7180))) {
        result = StringTable.StringTable.GetString(
          7208);
      } else if (AreStringsEqual(culture, StringTable.
        StringTable.GetString(7194))) {
        result = StringTable.StringTable.GetString(
          7506);
      } else {
        result = StringTable.StringTable.GetString(
          7904);
      }

      return result;
    }

    /// <summary>
    /// Returns true only when the user answers Yes to the first box and then OK to the second. Any
    /// answer other than Yes returns false before the browser is opened. A nonzero result from
    /// OpenUrlInBrowser is logged as an error, but the second prompt is still shown.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(
      System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private Boolean PromptForUpdate() {
      string firstMessage;
      string secondMessage;

      firstMessage = GetLocaleCode();
      secondMessage = ResolveLanguageName();

      if (ShowMessageBoxWithOwner(this, firstMessage, GetAppTitle(),
        System.Windows.Forms.MessageBoxButtons.YesNoCancel, System.
        Windows.Forms.MessageBoxIcon.Asterisk) != System.Windows.
        Forms.DialogResult.Yes) {
        return false;
      }

      if (AlnoZa.Utils.NetUtils.OpenUrlInBrowser(StringTable.
        StringTable.GetString(8214)) != 0) {
        AlnoZa.AppFx.DvsMain.Log.Error(StringTable.
          StringTable.GetString(8300));
      }

      if (ShowMessageBoxWithOwner(this, secondMessage, GetAppTitle(),
        System.Windows.Forms.MessageBoxButtons.OKCancel, System.
        Windows.Forms.MessageBoxIcon.Asterisk) != System.Windows.
        Forms.DialogResult.OK) {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Logs a debug line only when whole progress has risen by more than 10 since the last logged
    /// value. For example, if 20 was last logged, 30 is skipped (30 - 20 = 10), while 31 is logged
    /// and stored.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(
      System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void LogThrottledValue(double progress) {
      ulong sessionId = 0, streamId; int value; ulong key;

      // Both ids are zero, so key is always 0 and every call shares one throttle slot.
      streamId = 0;
      // The cast truncates, so 45.9 is compared as 45.
      value = (int)progress;
      key = sessionId + streamId;
      if (!progressByKey.ContainsKey(key)) {
        progressByKey.Add(key, 0);
      }

      // A value below the stored one resets the slot to 0. For example, if 80 is stored and 5
      // arrives, the slot becomes 0, and 5 itself is not logged because 5 - 0 is not above 10.
      if (progressByKey[key] > value) {
        progressByKey[key] = 0;
      }

      if (value - progressByKey[key] > 10) {
        WriteDebugLog((string)ConcatObjectArray(new object[] {
          StringTable.StringTable.GetString(8376), streamId, StringTable.StringTable.GetString(
          8456), sessionId.ToString(), StringTable.StringTable.GetString(8462) }), StringTable.
        StringTable.GetString(8470), "", (float)progress);
        progressByKey[key] = value;
      }
    }

    /// <summary>
    /// Saves the item's thumbnail into the item's output folder, or into the default folder when
    /// that is empty, and returns the path. The name comes from GetTempFileName, built from the
    /// title plus a table prefix, with another table string appended.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(
      System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private string CreateThumbnailPath(AlnoZa.Utils.DliItem item) {
      string path, folder;

      AlnoZa.AppFx.DvsMain.Log.Debug(StringTable.
        StringTable.GetString(8486));

      // UserData must be a DliItemInfo; otherwise the property access throws.
      folder = (item.UserData as AlnoZa.Utils.DliItemInfo).OutputFolder;
      if (IsNullOrEmptyText(folder)) {
        folder = (string)GetDefaultOutputFolder();
      }

      path = (string)ConcatTwo(
        AlnoZa.Utils.FileUtils.GetTempFileName(item.Title, folder,
        (string)ConcatTwo(StringTable.StringTable.
        GetString(8520), item.Title)), StringTable.StringTable.
        GetString(8544));

      // Any exception from SaveImageToFile is logged at debug level, and the caller receives null
      // instead of the exception.
      try {
        SaveImageToFile(item.Thumbnail, path);
      } catch {
        AlnoZa.AppFx.DvsMain.Log.Debug(StringTable.
          StringTable.GetString(8556));
        return null;
      }

      return path;
    }

    /// <summary>
    /// Returns early when the selected format is JPEG. Otherwise it fills conversion tags, ensures
    /// an output path, chooses the artwork and then calls SaveConversionInfo.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(
      System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void ApplyArtwork(AlnoZa.Utils.DliItem item) {
      AlnoZa.Utils.VssHelpers.StreamDef format;
      AlnoZa.Utils.ConversionInfo info;
      string artworkPath;

      format = (item.UserData as AlnoZa.Utils.DliItemInfo).GetSelectedFormat();
      if ((object)format != null && format.VideoFormat == AlnoZa.
        dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_JPEG) {
        return;
      }

      try {
        ApplyConversionTags(item);
        info = (item.UserData as AlnoZa.Utils.DliItemInfo).ConvItem.
          Info as AlnoZa.Utils.ConversionInfo;

        // An empty output path is filled with the post-conversion file name, or with the
        // post-download name when the conversion name is also empty.
        if (IsNullOrEmptyText((item.UserData as AlnoZa.Utils.DliItemInfo).
          ConvItem.OutFilePath)) {
          (item.UserData as AlnoZa.Utils.DliItemInfo).ConvItem.OutFilePath = 
            IsNullOrEmptyText((item.UserData as AlnoZa.Utils.
            DliItemInfo).OutputFileNameAfterConversion) ? (item.UserData as
            AlnoZa.Utils.DliItemInfo).OutputFileNameAfterDownloading :
            (item.UserData as AlnoZa.Utils.DliItemInfo).
            OutputFileNameAfterConversion;
        }

        // An existing artwork file on the item is preferred, and only when it is missing is the
        // thumbnail written to disk.
        artworkPath = FileExists(item.YTArtworkPath) ? item.YTArtworkPath :
          CreateThumbnailPath(item);

        // When the chosen file exists, it is registered as FromYoutube artwork and marked usable;
        // otherwise the usable type becomes FrameAsArtwork.
        if (FileExists(artworkPath)) {
          ((item.UserData as AlnoZa.Utils.DliItemInfo).ConvItem.Info as
            AlnoZa.Utils.ConversionInfo).Artworks.Add(AlnoZa.
            Utils.ArtworkType.FromYoutube, artworkPath);
          info.Artworks.UsableArtwork = AlnoZa.Utils.ArtworkType.
            FromYoutube;
        } else {
          info.Artworks.UsableArtwork = AlnoZa.Utils.ArtworkType.
            FrameAsArtwork;
        }
      } catch {}

      // This runs after the empty catch, so tags are saved with whatever state was set before any
      // exception in the block above.
      SaveConversionInfo((item.UserData as AlnoZa.Utils.DliItemInfo).ConvItem);
    }

    /// <summary>
    /// Prepares the artwork or analysis data for a conversion item and writes its tags to the
    /// item's output file.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(
      System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void SaveConversionInfo(AlnoZa.Utils.ConversionItem conversionItem) {
      AlnoZa.Utils.ConversionInfo info;

      AlnoZa.AppFx.DvsMain.Log.Debug(StringTable.
        StringTable.GetString(8618));

      info = conversionItem.Info as AlnoZa.Utils.ConversionInfo;

      // With AutoCompleteTags on, AnalyzeConversion runs while holding the lock on
      // pendingConversionState, so it is serialized with any other code locking that object. With
      // the preference off, the artwork file name comes straight from the usable artwork chosen in
      // ApplyArtwork.
      if (GetProvider().getBool(((Object)AlnoZa.AppFxApi.Defs.PN.
        AutoCompleteTags).ToString())) {
        lock (pendingConversionState) {
          AnalyzeConversion(conversionItem);
        }
      } else {
        info.ArtworkFileName = info.Artworks.GetUsableArtworkFile();
      }

      // An empty output path skips writing entirely. Exceptions from the tag writer are logged at
      // debug level and not rethrown.
      try {
        if (!IsNullOrEmptyText(conversionItem.OutFilePath)) {
          GetTagWriter().Write(conversionItem.OutFilePath, info);
        }
      } catch (System.Exception ex) {
        AlnoZa.AppFx.DvsMain.Log.Debug((string)ConcatTwo(
          StringTable.StringTable.GetString(8648),
          GetExceptionMessage(ex)));
      }
    }

    /// <summary>
    /// Builds nothing when debug logging is off. Otherwise it appends the formatted source, then
    /// either the formatted details or a fixed string when details are empty, and the value only
    /// when it is above zero. For example, a progress of 0 leaves the value out.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(
      System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void WriteDebugLog(string message, string source, string details, float value) {
      System.Text.StringBuilder builder;

      if (!AlnoZa.AppFx.DvsMain.Log.IsDebugEnabled) {
        return;
      }

      builder = new System.Text.StringBuilder(message);

      AppendFormattedToBuilder(builder, StringTable.
        StringTable.GetString(8694), source);

      if (IsNullOrEmptyText(details)) {
        AppendToBuilder(builder, StringTable.StringTable.
          GetString(8722));
      } else {
        AppendFormattedToBuilder(builder, StringTable.StringTable.
          GetString(8708), details);
      }

      if (value > 0f) {
        AppendFormattedToBuilder(builder, StringTable.StringTable.
          GetString(8728), (object)value);
      }

      AlnoZa.AppFx.DvsMain.Log.Debug(builder.ToString());
      SetBuilderLength(builder, 0);
      SetBuilderCapacity(builder, 0);
      builder = null;
    }

    /// <summary>
    /// When m_bActivated is true, reads the content slot preference with ContentSlots passed as the
    /// second argument. Otherwise the count is fixed at 1.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(
      System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private int GetContentSlotCount() {
      if (m_bActivated) {
        return GetProvider().@get<int>(
          ((Object)Main.PreferenceKeys.SlotsForContentDownload).ToString(),
          ContentSlots);
      }

      return 1;
    }

    /// <summary>
    /// Sets two dlhpr properties: the stored NicoVideo login, and the result of ecdc.make applied
    /// to the stored password. A null from either source becomes an empty string.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(
      System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void ApplyNicoVideoCredentials() {
      AlnoZa.AppFx.DvsMain.Log.Debug(StringTable.
        StringTable.GetString(8742));
      AlnoZa.Utils.dlhpr.setProperty(StringTable.
        StringTable.GetString(8796), GetProvider().getString(
        ((Object)Main.PreferenceKeys.NicoVideoLogin).ToString()) ?? "");
      AlnoZa.Utils.dlhpr.setProperty(StringTable.
        StringTable.GetString(8812), AlnoZa.Utils.ecdc.
        make(GetProvider().getString(((Object)Main.PreferenceKeys.NicoVideoPasswd).
        ToString()), ((Object)Main.PreferenceKeys.NicoVideoPasswd).ToString(), false) ??
        "");
    }

    /// <summary>
    /// Reads the proxy mode. Mode 0 leaves user name, password, address and port text empty.
    /// SystemProxy reads the system-proxy keys, and any other nonzero mode reads the manual-proxy
    /// keys.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(
      System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void UpdateProxySettings() {
      AlnoZa.AppFx.DvsMain.Log.Debug(StringTable.StringTable.
        GetString(8828));

      try {
        AlnoZa.Utils.NetUtils.ProxyConfiguration configuration = (AlnoZa.
          Utils.NetUtils.ProxyConfiguration)GetProvider().getInt(
          ((Object)AlnoZa.AppFxApi.Defs.CommonPN.UseProxy).ToString());

        string userName = (int)configuration != 0 ? GetProvider().getString(configuration ==
          AlnoZa.Utils.NetUtils.ProxyConfiguration.SystemProxy ?
          ((Object)AlnoZa.AppFxApi.Defs.PN.SystemProxyUserName).
            ToString() : ((Object)AlnoZa.AppFxApi.Defs.PN.
            ProxyUserName).ToString()) : "";

        string password = (int)configuration != 0 ? GetProvider().getString(configuration ==
          AlnoZa.Utils.NetUtils.ProxyConfiguration.SystemProxy ?
          ((Object)AlnoZa.AppFxApi.Defs.PN.SystemProxyPassword).
            ToString() : ((Object)AlnoZa.AppFxApi.Defs.PN.ProxyPassword).
            ToString()) : "";

        string address = (int)configuration != 0 ? GetProvider().getString(configuration ==
          AlnoZa.Utils.NetUtils.ProxyConfiguration.SystemProxy ?
          ((Object)AlnoZa.AppFxApi.Defs.PN.SystemProxyAddress).
            ToString() : ((Object)AlnoZa.AppFxApi.Defs.PN.ProxyAddress).
            ToString()) : "";

        string portText = (int)configuration != 0 ? GetProvider().getString(configuration ==
          AlnoZa.Utils.NetUtils.ProxyConfiguration.SystemProxy ?
          ((Object)AlnoZa.AppFxApi.Defs.PN.SystemProxyPort).ToString()
            : ((Object)AlnoZa.AppFxApi.Defs.PN.ProxyPort).ToString()) :
          "";

        int port = 80;
        int.TryParse(portText, out port);
        // dlhpr receives the port as the raw preference text.
        AlnoZa.Utils.dlhpr.init(address, portText, userName, password);

        // With an address, the URL is built from a table prefix, FormatProxyHost(address), a table
        // separator and the port text. An empty address clears the default proxy by passing null.
        if (!IsNullOrEmptyText(address)) {
          string url = (string)ConcatFour(StringTable.
            StringTable.GetString(8878), FormatProxyHost(address),
            StringTable.StringTable.GetString(8896),
            portText.ToString());

          // If the Uri constructor throws, the error is logged and uri stays null when it reaches
          // the WebProxy constructors below.
          Uri uri = null;
          try {
            uri = new Uri(url);
          } catch (System.Exception ex) {
            AlnoZa.AppFx.DvsMain.Log.Error((string)ConcatTwo(
              StringTable.StringTable.GetString(8902),
              ex.ToString()));
          }

          // Credentials are attached only when a user name is set. Passing false as bypassOnLocal
          // sends local addresses through the proxy as well.
          if (!IsNullOrEmptyText(userName)) {
            SetDefaultWebProxy(new System.Net.WebProxy(uri, false, null,
              new System.Net.NetworkCredential(userName, password)));
          } else {
            SetDefaultWebProxy(new System.Net.WebProxy(uri));
          }
        } else {
          SetDefaultWebProxy(null);
        }
      } catch (System.Exception ex) {
        AlnoZa.AppFx.DvsMain.Log.Error((string)ConcatTwo(
          StringTable.StringTable.GetString(8962), GetExceptionMessage(
          ex)));
      }

      // Written whether or not the block above threw, since any exception there is caught and
      // logged as an error.
      AlnoZa.AppFx.DvsMain.Log.Debug(StringTable.StringTable.
        GetString(9030));
    }
  } // class Main
}
