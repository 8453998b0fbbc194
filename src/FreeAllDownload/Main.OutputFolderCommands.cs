/*
 * Partial class of the main form that handles its download-list commands: conversion of the
 * selected downloads after tag editing, opening or choosing output folders, statistics, drawing of
 * the preset list, aggregate progress, placement of header controls and the website link. Most
 * handlers read the current selection of downloadView. OnConvertClicked passes that selection to
 * QueueConversions on a new thread. UpdateProgress combines the overall progress value with
 * per-item states and the queuedItems collection.
 */
namespace FreeAllDownload
{

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using System.Threading;

using AlnoZa.Utils;
using AlnoZa.AppFx;
using AlnoZa;
using AlnoZa.AppFxApi;
using AlnoZa.Resources;
using AlnoZa.Presets;
using AlnoZa.Controls;

using DvsCommonData = AlnoZa.Resources.CommonData;
using AlnoZa.YouTubeResources;

using AlnoZa.RockIdHelper;

public partial class Main : DvsMain
{
	/// <summary>
	/// Saves the conversion item of each passed entry; a multi-item contributes the conversion
	/// items of all its sub-items instead of its own, and entries with no conversion item are
	/// skipped.
	/// </summary>
	private void QueueConversions(object e)
	{
		ConversionItem conv;

		Main.Log.Debug("convert_click: checked items");

		IList<DliItem> items = e as IList<DliItem>;
		foreach (DliItem item in items)
		{
			if(item.IsMultiItem)
			{
				foreach(DliItem subItem in (item.UserData as DliItemInfo).SubItems)
				{
					conv = (subItem.UserData as DliItemInfo).ConvItem;
					if(conv != null)
					{
						SaveConversionInfo(conv);
					}
				}

				continue;
			}
			
			conv = (item.UserData as DliItemInfo).ConvItem;
			if(conv != null)
			{
				SaveConversionInfo(conv);
			}
		}

		Main.Log.Debug("convert_click: not checked items");
	}

	/// <summary>
	/// Conversion needs every selected item to be Completed; an empty selection passes this check
	/// because the loop never clears allCompleted.
	/// </summary>
	private void OnConvertClicked(object e, EventArgs m)
	{
		TagsFormStateData state_data;
		TagsFormStateData new_state_data;
		IList<ConversionInfo> conv_infos;
		Thread converterThread;
		bool allCompleted = true;

		if (Log.IsDebugEnabled)
			Log.Debug("convert_click: Some items were checked");

		foreach (DliItem item in downloadView.SelectedItems)
		{
			if(item.State != DliItem.ItemState.Completed)
			{
				allCompleted = false;
				break;
			}
		}

		if(!allCompleted)
		{
			MessageBox.Show((string)GetTagsAfterDownloadText(), GetMessageCaption(), MessageBoxButtons.OK);
			return;
		}

		conv_infos = CollectConversionInfos(downloadView.SelectedItems, out state_data);

		// Cancelling the tags editor ends the command before any conversion info is applied or
		// queued.
		if(!GetTagsEditor().ShowModal(this, conv_infos, out new_state_data, state_data, true))
			return;

		ApplyConversionInfos(conv_infos, new_state_data);

		// QueueConversions runs on a new thread; SelectedItems gives it a copy, so a selection
		// change while it iterates does not affect what is queued.
		converterThread = new Thread(new ParameterizedThreadStart(QueueConversions));
		converterThread.Start(downloadView.SelectedItems);
	}

	/// <summary>
	/// Opens the best existing location for the first selected item, tried in order: the converted
	/// file, the downloaded file, the item's folder, then the configured output folder.
	/// </summary>
	private void OnOpenOutputClicked(object e, EventArgs m)
	{
		DliItem item;
		DliItemInfo info;
		string outputFile;
		bool b;

		if (Log.IsDebugEnabled)
			Log.Debug("folder_click: Some items were selected");

		// With nothing selected, the configured default output folder is opened.
		if(downloadView.SelectedItems.Count == 0)
		{
			FileUtils.OpenDirectory(GetProvider().getString(Defs.PN.OutputFolder.ToString()));
			return;
		}

		item = downloadView.SelectedItems[0];

		// If the item has no info, nothing is opened at all.
		if(!VideoDownloader.DownloadHelpers.TryGetItemInfo(item, out info))
			return;

		outputFile = info.OutputFileNameAfterConversion;
		if(!System.IO.File.Exists(outputFile))
		{
			outputFile = info.OutputFileNameAfterDownloading;
		}

		b = System.IO.File.Exists(outputFile);
		if(b)
		{
			try
			{
				FileUtils.OpenContainingFolder(outputFile);
			}
			catch(Exception e2)
			{
				Log.Error("FileUtils.OpenContainingFolder failed for file '" + outputFile + "'; " + e2.Message);
				b = false;
			}
		}

		if(!b)
		{
			if(System.IO.Directory.Exists(info.OutputFolder))
			{
				FileUtils.OpenDirectory(info.OutputFolder);
			}
			else
			{
				FileUtils.OpenDirectory(GetProvider().getString(Defs.PN.OutputFolder.ToString()));
			}
		}
	}

	private void OnBrowseOutputClicked(object e, EventArgs m)
	{
		FolderBrowserDialog dlg;
		DliItemInfo info;

		if (Log.IsDebugEnabled)
			Log.Debug("browse_click: Some items were selected");

		dlg = new FolderBrowserDialog();

		// The dialog starts in the first selected item's folder only when that folder still
		// exists.
		if(downloadView.SelectedItems.Count > 0)
		{
			info = downloadView.SelectedItems[0].UserData as DliItemInfo;
			if(info != null && System.IO.Directory.Exists(info.OutputFolder))
			{
				dlg.SelectedPath = info.OutputFolder;
			}
		}

		if(dlg.ShowDialog() == DialogResult.OK)
		{
			// The chosen folder is applied to the selected items only.
			SetOutputFolderForItems(downloadView.SelectedItems, dlg.SelectedPath);
		}
	}

	private void OnStatisticsClicked(object e, EventArgs m)
	{
		using (StatisticsForm f = new StatisticsForm(this))
		{
			f.ShowForm(ComputeStatistics());
		}
	}

	private void OnDrawPresetItem(object e, DrawItemEventArgs m)
	{
		string text;
		Font interfaceFont;

		m.DrawBackground();
		m.DrawFocusRectangle();

		// Presets are offset by one from list indexes, so row 0 draws Presets[1] and the first
		// preset is never listed; an Index of -1 maps to Presets[0].
		text = presetCollection.Presets[m.Index + 1].Category + " - " + presetCollection.Presets[m.Index + 1].Name;

		interfaceFont = this.Font;

		m.Graphics.DrawString(text, interfaceFont, new SolidBrush(Color.Black), m.Bounds);
	}

	private void OnMeasurePresetItem(object e,MeasureItemEventArgs m)
	{
		// Every preset row has a fixed height of 21 pixels.
		m.ItemHeight = 21;
	}

	private void OnHelpLinkClicked(object e, LinkLabelLinkClickedEventArgs m)
	{
		OpenHelpPage(e, m);
	}

	private void UpdateProgress(bool e = false)
	{
		float max = 0f;
		int count = 0, value = 0;
		DliItem item;

		max = GetTotalProgress();

		// No pending work, a negative overall progress, or NaN, which fails the >= test, means
		// nothing is running, so the progress display is cleared.
		if(!hasPendingItems || !(max >= 0f))
		{
			changeProgressState(UIProgressState.NoProgress);
			return;
		}

		// Counts items that are in progress or queued. A multi-item adds its checked sub-items
		// instead of itself, and Completed or Failed both count as done. Example: a multi-item
		// with 3 checked sub-items, 1 completed, plus one queued single item, gives count 4 and
		// value 1.
		IEnumerator en = downloadView.Items.GetEnumerator();
		while (en.MoveNext())
		{
			item = (DliItem)en.Current;

			if(VideoDownloader.DownloadHelpers.IsItemInProgress(item) || queuedItems.Contains(item))
			{
				if(item.IsMultiItem)
				{
					DliItemInfo info = item.UserData as DliItemInfo;
					if(info != null)
					{
						count += info.CheckedSubItems.Count;
						foreach(DliItem subItem in info.CheckedSubItems)
						{
							if(subItem.State == DliItem.ItemState.Completed ||
							   subItem.State == DliItem.ItemState.Failed)
							{
								value++;
							}
						}
					}

					continue;
				}

				count++;
				if(item.State == DliItem.ItemState.Completed || 
				   item.State == DliItem.ItemState.Failed)
				{
					value++;
				}
			}			
		}

		// An overall value above 100 leaves the display as it was.
		if(max > 100f)
		{
			return;
		}

		displayProgress(max, value, count);
	}

	private void SetOutputFolderForItems(IEnumerable<DliItem> items, string folder)
	{
		if (Log.IsDebugEnabled)
			Log.Debug("SetNewOutputFolder: " + folder);

		IEnumerable list = items;
		// A null list applies the folder to every item in the view.
		if(items == null)
		{
			list = downloadView.Items;
		}

		foreach(DliItem item in list)
		{
			ApplyOutputFolder(item, folder);
		}

		if (Log.IsDebugEnabled)
			Log.Debug("SetNewOutputFolder: done");
	}

	private void LayoutControls()
	{
		if (Log.IsDebugEnabled)
			Main.Log.Debug("installAppExtender: install default extender");

		// A placeholder extender is replaced by installing the real one; an already installed
		// extender is instead told that the preset changed.
		if(appExtender is DummyExtender)
		{
			installAppExtender();
		}
		else
		{
			appExtender.DoAction(Defs.ACT.OnPresetChanged, this, presetCollection, null, null);
		}

		actionButton.Location = actionButton2.Location;

		ResourceManager obj = new ResourceManager("FreeAllDownload.Properties.Resources",typeof(DvsCommonData).Assembly);

		// Header controls are right-aligned from the client edge. Example: width 800 and a
		// 100-pixel link label give Left 683, with 17-pixel gaps before the settings button and
		// 6-pixel gaps before the add and remove buttons.
		TopLinkLabel.Left = ClientSize.Width - TopLinkLabel.Width - 17;
		SettingsIconButton.Left = TopLinkLabel.Left - SettingsIconButton.Width - 17;
		AddIconButton.Left = SettingsIconButton.Left - AddIconButton.Width - 6;
		RemoveIconButton.Left = AddIconButton.Left - RemoveIconButton.Width - 6;

		HelpLinkLabel.Location = FooterLinkLabel.Location;
	}

	private void PauseProgress()
	{
		changeProgressState(UIProgressState.Paused);
	}

	private void OnWebsiteLinkClicked(object e, LinkLabelLinkClickedEventArgs m)
	{
		string urlTail;
		string url;

		urlTail = "?";

		// The site section is added to the query only for cultures the site supports.
		if(LocaleUtils.CulturesSupportedOnSite.Contains(locMgr.CurrentCulture))
		{
			urlTail += LocaleUtils.FormatDvsStringWithCultureID("LINK_CAPTION_SITE_SECTION", Thread.CurrentThread.CurrentUICulture.Name, false, 0, false);
		}

		url = DvsUrls.CompanyWwwRoot + urlTail + DvsUrls.FromDvsAppPart;

		// A nonzero result from opening the browser is logged as an error.
		if(NetUtils.OpenUrlInBrowser(url) != 0)
		{
			Main.Log.Error("visit_us_LinkClicked: Trying to follow url '" + url + "'");
		}
	}
}

}
