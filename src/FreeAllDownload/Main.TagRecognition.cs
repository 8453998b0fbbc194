/*
 * Two jobs live here: switching the UI language from the languages menu, and filling track tags
 * for a converted file from a recognition pass. For tags, ShowTagsDialog starts a worker thread
 * that runs TagWorker and then AnalyzeConversion, and then shows the modal gettingTagsForm.
 * AnalyzeConversion calls RockIdHelper.Analyze and passes its dictionary and result code to
 * HandleTagResult, which moves onto the UI thread. From there FillTagsFromDict and PopulateTags
 * copy the values, and may save artwork through SaveArtworkToFile. When analysis is done, the
 * worker closes the shared gettingTagsForm field.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Diagnostics;

using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.Presets;
using AlnoZa.Utils;
using AlnoZa.RockId_EXTERN;
using AlnoZa.RockIdHelper;
using AlnoZa.DialogForms;
using AlnoZa.VideoUtils;
using AlnoZa.AppFxApi;

namespace FreeAllDownload
{	
	public partial class Main : DvsMain
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateMenuChecks(string cultureName)
		{
			string currentCulture;
			int currentIndex, newIndex, i;
			
			if (DvsMain.Log.IsTraceEnabled) 
			{
				DvsMain.Log.Trace(string.Format("Load language: {0}", cultureName));
			}
			
			// If the requested culture is already the current UI culture, the method returns early
			// and neither the menu checks nor the stored culture change.
			currentCulture = Thread.CurrentThread.CurrentUICulture.Name;
			
			if (cultureName == currentCulture)
			{
				return;
			}
			
			currentIndex = -1;
			newIndex = -1;
			
			// The loop scans every item and does not stop at a match, so if two items carry the
			// same Tag string, the last one wins.
			for (i = 0; i < this.languagesMenu.DropDownItems.Count; i++)
			{
				if (this.languagesMenu.DropDownItems [i].Tag as string == currentCulture)
				{
					currentIndex = i;
				}
				
				if (this.languagesMenu.DropDownItems [i].Tag as string == cultureName)
				{
					newIndex = i;
				}
			}
			
			(this.languagesMenu.DropDownItems [currentIndex] as ToolStripMenuItem).Checked = false;
			(this.languagesMenu.DropDownItems [newIndex] as ToolStripMenuItem).Checked = true;
			
			// The new culture is applied first and only then written back through locMgr.
			ApplyCulture (cultureName);
			
			locMgr.WriteCurrentCulture ();
		}


		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ApplyCulture(string cultureName)
		{
			locMgr.ApplyCultureForAll(cultureName);

			// Popular items are relabelled here because their text is built from their tag data. A
			// Latest item uses Defs.NAME_LATEST_CATEGORY as a format string with its Title as {0};
			// items outside LatestFunny and Latest show just the Title. Items without a
			// PopularListItem tag are skipped.
			foreach (ToolStripItem item in this.popularMenu.DropDownItems)
			{
				AlnoZa.Utils.MediaFormatHelper.PopularListItem userData = item.Tag as AlnoZa.Utils.MediaFormatHelper.PopularListItem;
				if(userData == null)
					continue;
				item.Text = string.Format(userData.Category == AlnoZa.Utils.MediaFormatHelper.PopularListCategory.LatestFunny ? Defs.NAME_FUNNY_CATEGORY : userData.Category == AlnoZa.Utils.MediaFormatHelper.PopularListCategory.Latest ? Defs.NAME_LATEST_CATEGORY : "{0}", userData.Title);
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AnalyzeConversion(ConversionItem item)
		{
			DictHelper dictionary;
			RockIdHelper rockIdHelper;
			int rsRes;
			
			// This runs on the worker thread, so the file is checked again at the time the thread
			// actually runs.
			if (!File.Exists (item.OutFilePath))
			{
				return;
			}
			
			dictionary = new DictHelper();
			rockIdHelper = new RockIdHelper();
			
			rsRes = rockIdHelper.Analyze(item.OutFilePath, dictionary);
			
			// Any exception from filling the tags is swallowed, including from date parsing or
			// loading artwork, so the worker still goes on to the close step below.
			try
			{
				HandleTagResult(item.Info as TagsInfo, rsRes, dictionary, false);
			}
			catch(Exception)
			{
			}
			
			if (gettingTagsForm != null)
			{
				gettingTagsForm.CloseForm();
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void TagWorker(object state)
		{
			DvsMain.Log.Debug("Tag analysis started");
			
			AnalyzeConversion(state as ConversionItem);
			
			DvsMain.Log.Debug("Tag analysis finished");
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ShowTagsDialog(ConversionItem item)
		{
			Thread tagThread;
			
			if (!File.Exists (item.OutFilePath)) 
			{
				return;
			}

			// Analysis runs off the UI thread while ShowModal shows the waiting form with the
			// output file's name.
			tagThread = new Thread(TagWorker);
			tagThread.Start(item);

			gettingTagsForm = new GettingTagsForm((Form)GetTagsEditor());

			gettingTagsForm.ShowModal(Path.GetFileName(item.OutFilePath));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void HandleTagResult(TagsInfo tags, int result, DictHelper dictionary, bool silent)
		{
			// When called from the worker, the method runs itself again on the UI thread through a
			// synchronous Invoke, because filling the tags touches the tags editor and the message
			// boxes use it as their owner.
			if (this.InvokeRequired)
			{
				this.Invoke(new TagResultCallback(HandleTagResult), new object[] { tags, result, dictionary, silent });
				return;
			}

			FillTagsFromDict (tags, dictionary);

			// Tags are filled whatever the result is; a zero result or silent mode skips both the
			// message and the log entry.
			if (result == 0 
				|| silent)
			{
				return;
			}

			// 1287 shows the unavailable message, 1288 and 1289 show no box, and any other nonzero
			// code shows the generic failure message; all of them are logged.
			if (result == 1287)
			{
				MessageBox.Show(GetTagsEditor(), Defs.MSG_RECOGNITION_UNAVAILABLE, Defs.MSG_TAGS_CAPTION);
			}
			else if (result != 1289 && result != 1288)
			{
				MessageBox.Show(GetTagsEditor(), Defs.MSG_RECOGNITION_FAILED, Defs.MSG_TAGS_CAPTION);
			}

			Log.Error ("Recognition of the track: " + tags.Title + " failed with the error: " + result);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void FillTagsFromDict(TagsInfo tags, DictHelper dictionary)
		{
			if (dictionary == null)
			{
				return;
			}
			
			if (tags == null)
			{
				return;
			}
			
			// While the editor is visible, a copy built from the original TagsInfo is filled and
			// then pushed into the editor; otherwise the original object is changed in place.
			if (GetTagsEditor().Visible)
			{
				tags = new TagsInfo (tags);
			}

			PopulateTags (dictionary, tags);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void PopulateTags(DictHelper dictionary, TagsInfo tags)
		{
			String s;
			int tn;

			if (dictionary == null)
			{
				return;
			}

			// Each field is overwritten only when the recognizer returned a non-empty value, so
			// tags that are already there survive missing entries.
			s = dictionary.FindEntry (RockIdEntryIds.Artist.ToString ()).GetValue ();
			if (!string.IsNullOrEmpty (s)) tags.Artist = s;

			s = dictionary.FindEntry (RockIdEntryIds.Track.ToString ()).GetValue ();
			if (!string.IsNullOrEmpty (s)) tags.Title = s;

			s = dictionary.FindEntry (RockIdEntryIds.Release.ToString ()).GetValue ();
			if (!string.IsNullOrEmpty (s)) tags.Album = s;

			s = dictionary.FindEntry (RockIdEntryIds.ReleaseGenre.ToString ()).GetValue ();
			if (!string.IsNullOrEmpty (s)) tags.Genre = s;

			s = dictionary.FindEntry (RockIdEntryIds.ReleaseDate.ToString ()).GetValue ();
			if (!string.IsNullOrEmpty (s))
			{
				// Only the year is kept from the release date, which may be a year alone.
				if (s.Length == 4 && int.TryParse (s, out tn)) tags.Year = s;
				else tags.Year = DateTime.Parse (s).Year.ToString ();
			}

			s = dictionary.FindEntry (RockIdEntryIds.TrackNumber.ToString ()).GetValue ();
			// The track is set only for a positive integer: "7" gives 7, while "0" or an empty
			// value leave it unchanged.
			if (int.TryParse (s, out tn) && tn > 0) tags.Track = tn;

			s = dictionary.FindEntry (RockIdEntryIds.ReleaseArtworkUrl.ToString ()).GetValue ();
			if (!string.IsNullOrEmpty (s))
			{
				// PictureBox.Load fetches the image from the URL synchronously. The artwork is
				// recorded as Original only when a saved file exists, and File.Exists returns
				// false for a null path.
				PictureBox pb = new PictureBox ();

				pb.Load (s);

				String fileName = SaveArtworkToFile(pb.Image);

				if (File.Exists(fileName))
				{
					tags.Artworks.Add(ArtworkType.Original, fileName);
					tags.Artworks.UsableArtwork = ArtworkType.Original;
					tags.ArtworkFileName = fileName;
				}
			}

			if (GetTagsEditor().Visible)
			{
				GetTagsEditor().Update (tags);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private TagsInfo FindTagsForFile(String a_FilePath)
		{
			// A multi item is matched through its sub items; every other item is matched through
			// its own conversion item. The paths are compared as exact strings, the first match is
			// returned, and null is returned when nothing matches.
			foreach (DliItem item in downloadView.Items)
			{
				DliItemInfo itemData = item.UserData as DliItemInfo;

				if (item.IsMultiItem)
				{
					foreach (DliItem subitem in itemData.SubItems)
					{
						DliItemInfo subItemData = subitem.UserData as DliItemInfo;
						if (subItemData.ConvItem == null) continue;
						if (subItemData.ConvItem.OutFilePath == a_FilePath)
						{
							return subItemData.ConvItem.Info as TagsInfo;
						}
					}
				}
				else 
				{
					if (itemData.ConvItem != null && itemData.ConvItem.OutFilePath == a_FilePath)
					{
						return itemData.ConvItem.Info as TagsInfo;
					}
				}
			}
			return null;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string SaveArtworkToFile(Image image)
		{
			string result;
			string outFile;
			string outFolder;

			if (image == null)
			{
				return null;
			}

			// The output folder comes from the provider settings; if creating it throws, the My
			// Videos folder path is used instead.
			outFolder = GetProvider ().getString(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString ());
			
			//try create output folder first
			try
			{
				if (!Directory.Exists(outFolder))
				{
					Directory.CreateDirectory(outFolder);
				}
			}
			catch
			{
				outFolder = FileUtils.GetMyVideoFolderPath();
			}
			
			if (String.IsNullOrEmpty(outFolder))
			{
				return null;
			}
			
			if (!Directory.Exists(outFolder))
			{
				return null;
			}
			
			// Image.Save given only a path does not pick its encoding from the .jpg extension.
			outFile = string.Format ("{0}\\artwork.jpg", outFolder);
			
			outFile = FileUtils.AppendIndexToFileName(outFile);
			
			try
			{
				// If saving fails, null is returned.
				image.Save (outFile);
				
				result = outFile;
			}
			catch
			{
				result = null;
			}
			
			return result;
		}
	}
}
