/*
 * Stores a download queue as XML files and reads it back. The constructor sets three file paths
 * under a storage folder inside the data folder, and moves a legacy folder into place when the
 * current files are absent. LoadItems parses the main file with one shared XmlTextReader. It
 * collects the URLs of ready entries in pendingUrls, rebuilds completed entries as DliItem objects
 * in RestoredItems, copies those to a backup file, and then empties the list; LoadFromBackup later
 * refills RestoredItems from that backup. SaveItems writes restored, in-memory and on-screen items
 * back, and the popular list has its own file with a separate load and save pair. Item file reads
 * and writes are serialized on fileLock, and the parsers call Application.DoEvents so the UI keeps
 * pumping messages during long loads.
 */
namespace YouTubeDownloadQueue
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Threading;
	using System.Windows.Forms;
	using System.Xml;
	using AlnoZa.AppFx;
	using AlnoZa.Utils;
	using StringTable = global::StringTable.StringTable;
	using Startup;

	internal partial class DownloadListStore
	{
		/// <summary>
		/// Element and attribute names shared by both XML formats. The static constructor fills
		/// them all from the string table, and every use casts them back to string. A file only
		/// round-trips if reader and writer use the same field for each name.
		/// </summary>
		public static readonly object RootElement;
		public static readonly object VersionAttribute;
		public static readonly object ListElement;
		public static readonly object ItemElement;
		public static readonly object PlaylistElement;
		public static readonly object ThumbnailElement;
		public static readonly object InfoElement;
		public static readonly object SubItemElement;
		public static readonly object ErrorElement;
		public static readonly object DetailElement;
		public static readonly object ReservedAttribute;
		public static readonly object VideoCountAttribute;
		public static readonly object CheckedCountAttribute;
		public static readonly object EstimatedSizeAttribute;
		public static readonly object DefaultFormatAttribute;
		public static readonly object KindAttribute;
		public static readonly object StateAttribute;
		public static readonly object StatusAttribute;
		public static readonly object UrlAttribute;
		public static readonly object TitleAttribute;
		public static readonly object DurationAttribute;
		public static readonly object SelectedFormatAttribute;
		public static readonly object ImagePathAttribute;
		public static readonly object OutputFileNameAttribute;
		public static readonly object CheckedAttribute;
		public static readonly object LastErrorAttribute;
		public static readonly object LastErrorMessageAttribute;
		public static readonly object DownloadDateAttribute;
		public static readonly object LocaleAttribute;
		public static readonly object GroupIdAttribute;
		public static readonly object ImageResourceAttribute;
		public static readonly object CategoryAttribute;
		private object syncRoot;
		/// <summary>
		/// Items held in memory by the caller. SaveItems writes only the completed ones, and it
		/// skips any view row that is also in this list so that row is not written twice.
		/// </summary>
		public List<DliItem> Items;
		/// <summary>
		/// Completed entries rebuilt from disk by the Read helpers. Every parse failure clears this
		/// list, so a partly read file never leaves entries behind.
		/// </summary>
		public List<DliItem> RestoredItems;
		/// <summary>
		/// Popular-list entries read by LoadFromFile and written by SavePopularItems. A failed load
		/// leaves the list empty.
		/// </summary>
		public List<MediaFormatHelper.PopularListItem> PopularItems;
		private bool hasChanges;
		/// <summary>
		/// Shared by all instances and created by the first constructor call. Every method here
		/// logs through it, so an instance must exist before any method runs.
		/// </summary>
		private static ILogWriter log;
		private static readonly string StorageFolderName;
		private static readonly string PopularFilePrefix;
		private static readonly string FormatVersion;
		private string storageFolder;
		private string itemsFilePath;
		private string listFilePath;
		private string backupFilePath;
		/// <summary>
		/// The single reader that all private Read helpers advance. Each helper continues from
		/// wherever the previous one stopped, so the call order inside the Load methods matters.
		/// </summary>
		private XmlTextReader reader;
		/// <summary>
		/// Created only by LoadItems, which must run before GetPendingUrls, JoinFileNames or
		/// LoadFromBackup touch it. It holds the URL of every entry read in the Ready state, in
		/// file order.
		/// </summary>
		private List<string> pendingUrls;
		/// <summary>
		/// Rows currently shown in the view. SaveItems writes them in their current states, not
		/// only the completed ones.
		/// </summary>
		private AlnoZa.Controls.Dl2View.DliItemCollection viewItems;
		private static string dateFormat;
		/// <summary>
		/// Serializes LoadFromBackup, LoadItems and SaveItems. LoadItems calls SaveItems while
		/// already holding it, which works because a C# lock can be re-entered by the same thread.
		/// </summary>
		private object fileLock;
		private DliItem selectedItem;

		public DliItem SelectedItem
		{
			get { return selectedItem; }
			set { selectedItem = value; }
		}

		/// <summary>
		/// Returns true when the flag is set or when Items holds anything. The setter writes only
		/// the flag, so setting false still reads back true while Items is non-empty.
		/// </summary>
		public bool HasPendingChanges
		{
			get { return hasChanges || Items != null && Items.Count > 0; }
			set { hasChanges = value; }
		}

		public bool RefreshChangeState
		{
			// Returns true as soon as one item in Items is Completed, and otherwise returns the
			// flag. Reading this property changes nothing.
			get
			{
				if (Items != null && Items.Count > 0)
				{
					foreach (DliItem item in Items)
					{
						if (item.State == DliItem.ItemState.Completed)
							return true;
					}
				}
				return hasChanges;
			}
		}

		/// <summary>
		/// Write-only counterpart of the HasPendingChanges setter; it stores the given value in the
		/// flag.
		/// </summary>
		public bool ResetChangeFlag
		{
			set { hasChanges = value; }
		}

		/// <summary>
		/// Fixes the file paths and migrates legacy data, but reads no file; a Load method has to
		/// be called afterwards.
		/// </summary>
		public DownloadListStore(AlnoZa.Controls.Dl2View.DliItemCollection items, string dataFolder)
		{
			Bootstrapper.Prepare();
			syncRoot = new object();
			Items = new List<DliItem>();
			RestoredItems = new List<DliItem>();
			PopularItems = new List<MediaFormatHelper.PopularListItem>();
			fileLock = new object();
			AttachInstance(this);
			if (log == null)
				log = (ILogWriter)Logger.GetLogger(typeof(DownloadListStore).Name);
			viewItems = items;
			// All three files live in the same storage folder. Only their suffixes from the string
			// table differ, and the items and backup files both start with the folder name.
			storageFolder = Path.Combine(dataFolder, StorageFolderName);
			itemsFilePath = Path.Combine(storageFolder, StorageFolderName + StringTable.Get(69212));
			listFilePath = Path.Combine(storageFolder, PopularFilePrefix + StringTable.Get(69224));
			backupFilePath = Path.Combine(storageFolder, StorageFolderName + StringTable.Get(69236));

			// When the items file is missing, looks for the same file under a legacy app-data root
			// and moves that whole folder into place. Any exception is logged and construction
			// continues.
			if (!File.Exists(itemsFilePath))
			{
				try
				{
					string oldRoot = FileUtils.GetDvsPath(FileUtils.DvsFolderType.AppData, StringTable.Get(69256)) + StringTable.Get(69272);
					// If dataFolder ends with the looked-up suffix, those characters are trimmed
					// from its end before Path.GetFileName takes the last segment, which names the
					// legacy subfolder.
					string folderPath = dataFolder.EndsWith(StringTable.Get(69278)) ? dataFolder.TrimEnd(StringTable.Get(69284).ToCharArray()) : dataFolder;
					string oldFolder = Path.Combine(Path.Combine(oldRoot, Path.GetFileName(folderPath)), StorageFolderName);
					string oldFile = Path.Combine(oldFolder, StorageFolderName + StringTable.Get(69290));
					if (File.Exists(oldFile))
						Directory.Move(oldFolder, storageFolder);
				}
				catch (Exception ex)
				{
					log.Error(StringTable.Get(69302) + ex.Message);
				}
			}

			// Runs after the items migration. If that migration moved a folder that held a list
			// file, the file now exists and this block is skipped.
			if (!File.Exists(listFilePath))
			{
				try
				{
					string oldRoot = FileUtils.GetDvsPath(FileUtils.DvsFolderType.AppData, StringTable.Get(69378)) + StringTable.Get(69394);
					string folderPath = dataFolder.EndsWith(StringTable.Get(69400)) ? dataFolder.TrimEnd(StringTable.Get(69406).ToCharArray()) : dataFolder;
					string oldFolder = Path.Combine(Path.Combine(oldRoot, Path.GetFileName(folderPath)), StorageFolderName);
					string oldFile = Path.Combine(oldFolder, PopularFilePrefix + StringTable.Get(69412));
					if (File.Exists(oldFile))
						Directory.Move(oldFolder, storageFolder);
				}
				catch (Exception ex)
				{
					log.Error(StringTable.Get(69424) + ex.Message);
				}
			}
		}

		public string ListFilePath
		{
			get { return listFilePath; }
		}

		/// <summary>
		/// Returns a read-only wrapper over pendingUrls. It throws NullReferenceException if
		/// LoadItems has never run.
		/// </summary>
		public IList<string> GetPendingUrls()
		{
			return pendingUrls.AsReadOnly();
		}

		/// <summary>
		/// Puts the looked-up separator before every URL except when nothing has been built yet.
		/// For URLs a and b the result is a, separator, b. An empty list returns null, and an empty
		/// first URL means no separator goes before the second.
		/// </summary>
		public string JoinFileNames()
		{
			string result = null;
			foreach (string url in pendingUrls)
			{
				if (!string.IsNullOrEmpty(result))
					result = result + StringTable.Get(69500);
				result = result + url;
			}
			return result;
		}

		/// <summary>
		/// Resets only in-memory state: both lists, the selection and the flag. Files on disk are
		/// untouched.
		/// </summary>
		public void ClearItems()
		{
			Items.Clear();
			RestoredItems.Clear();
			SelectedItem = null;
			hasChanges = false;
		}

		/// <summary>
		/// Deletes the contents of the storage folder through FileUtils and clears the flag. The
		/// in-memory lists keep their items.
		/// </summary>
		public void EmptyStorageFolder()
		{
			if (log.IsInfoEnabled)
				log.Info(StringTable.Get(69506));
			FileUtils.EmptyDirectory(storageFolder, (IList<string>)null);
			hasChanges = false;
		}

		/// <summary>
		/// DTD processing is set to Ignore and the resolver is null, so a DOCTYPE is skipped rather
		/// than processed and no external resource is fetched while parsing.
		/// </summary>
		private static XmlTextReader OpenReader(string path)
		{
			XmlTextReader xmlReader = new XmlTextReader(path);
			xmlReader.DtdProcessing = DtdProcessing.Ignore;
			xmlReader.XmlResolver = null;
			return xmlReader;
		}

		/// <summary>
		/// Refills RestoredItems from the backup file written by LoadItems. A missing backup
		/// returns without changing anything. Ready entries found here are appended to pendingUrls,
		/// which therefore must already exist.
		/// </summary>
		public void LoadFromBackup()
		{
			if (log.IsDebugEnabled)
				log.Debug(StringTable.Get(69548));
			if (!File.Exists(backupFilePath))
				return;
			lock (fileLock)
			{
				try
				{
					reader = OpenReader(backupFilePath);
				}
				catch (Exception ex)
				{
					if (log.IsWarningEnabled)
						log.Warning(string.Format(StringTable.Get(69600), ex.Message));
				}
				try
				{
					try
					{
						// Expects the same layout as the main items file: a declaration, then the
						// root element, then item entries.
						ReadDeclaration();
						ReadRootElement((string)RootElement);
						ReadItems();
					}
					catch (XmlException ex)
					{
						if (log.IsWarningEnabled)
							log.Warning(string.Format(StringTable.Get(69758), ex.Message));
						// Parse errors and all other failures are handled the same way, so the
						// backup is applied completely or not at all.
						RestoredItems.Clear();
					}
					catch (Exception ex)
					{
						if (log.IsWarningEnabled)
							log.Warning(string.Format(StringTable.Get(69916), ex.Message));
						RestoredItems.Clear();
					}
				}
				finally
				{
					reader.Close();
				}
			}
		}

		/// <summary>
		/// Rebuilds PopularItems from the list file. It does not take fileLock, and a missing file
		/// leaves the current list unchanged.
		/// </summary>
		public void LoadFromFile()
		{
			if (log.IsDebugEnabled)
				log.Debug(StringTable.Get(70038));
			if (!File.Exists(listFilePath))
				return;
			try
			{
				reader = OpenReader(listFilePath);
			}
			catch (Exception ex)
			{
				if (log.IsWarningEnabled)
					log.Warning(string.Format(StringTable.Get(70090), ex.Message));
			}
			try
			{
				try
				{
					// Cleared first so that a successful load replaces the list instead of adding
					// to it.
					PopularItems.Clear();
					ReadDeclaration();
					ReadRootElement((string)ListElement);
					// Both the root and every child use the list element name, matching what
					// SavePopularItems writes. Any other element name aborts the load and empties
					// the list.
					while (reader.Read())
					{
						if (reader.NodeType == XmlNodeType.Element)
						{
							if (reader.Name.Equals((string)ListElement))
								ReadPopularItem();
							else
								throw new XmlException(StringTable.Get(70248) + reader.Name);
						}
					}
				}
				catch (XmlException ex)
				{
					if (log.IsWarningEnabled)
						log.Warning(string.Format(StringTable.Get(70302), ex.Message));
					PopularItems.Clear();
				}
				catch (Exception ex)
				{
					if (log.IsWarningEnabled)
						log.Warning(string.Format(StringTable.Get(70460), ex.Message));
					PopularItems.Clear();
				}
			}
			finally
			{
				reader.Close();
			}
		}

		/// <summary>
		/// Main load. It collects pending URLs, rebuilds completed items, saves those to the backup
		/// file, and leaves RestoredItems empty again.
		/// </summary>
		public void LoadItems()
		{
			if (log.IsDebugEnabled)
				log.Debug(StringTable.Get(70582));
			lock (fileLock)
			{
				try
				{
					reader = OpenReader(itemsFilePath);
				}
				catch (Exception ex)
				{
					if (log.IsErrorEnabled)
						log.Error(string.Format(StringTable.Get(70634), ex.Message));
				}
				try
				{
					try
					{
						// A new list on every call, so URLs from an earlier load do not
						// accumulate.
						pendingUrls = new List<string>();
						RestoredItems.Clear();
						ReadDeclaration();
						ReadRootElement((string)RootElement);
						ReadItems();
						// Writes only the restored completed entries to the backup path.
						// LoadFromBackup can bring them back later without parsing the main file
						// again.
						SaveItems(true);
						// Emptied after the backup copy, so on success RestoredItems is empty when
						// this method returns.
						RestoredItems.Clear();
					}
					catch (XmlException ex)
					{
						if (log.IsWarningEnabled)
							log.Warning(string.Format(StringTable.Get(70792), ex.Message));
						RestoredItems.Clear();
					}
					catch
					{
						if (log.IsWarningEnabled)
							log.Warning(StringTable.Get(70950));
						RestoredItems.Clear();
					}
				}
				finally
				{
					reader.Close();
				}
			}
		}

		/// <summary>
		/// The first node must be the XML declaration that WriteStartDocument emits; anything else
		/// makes the file invalid.
		/// </summary>
		private void ReadDeclaration()
		{
			reader.Read();
			if (reader.NodeType != XmlNodeType.XmlDeclaration)
				throw new XmlException(StringTable.Get(71032));
		}

		/// <summary>
		/// IsStartElement first moves to content, skipping whitespace and comments, and then checks
		/// the element name.
		/// </summary>
		private void ReadRootElement(string name)
		{
			reader.Read();
			if (!reader.IsStartElement(name))
				throw new XmlException(StringTable.Get(71094) + name);
		}

		/// <summary>
		/// Walks every node after the root. Known elements become items, list elements are passed
		/// over, and any other element or node type throws XmlException.
		/// </summary>
		private void ReadItems()
		{
			bool rootClosed = false;
			while (reader.Read())
			{
				XmlNodeType nodeType = reader.NodeType;
				if (nodeType == XmlNodeType.Element)
				{
					if (IsKnownElement(reader.Name))
					{
						int kind;
						// A missing or unparsable kind becomes 0, because int.TryParse overwrites
						// the out value; such entries are read as single videos.
						ParseInt(reader.GetAttribute((string)KindAttribute), out kind);
						ReadItem(kind);
					}
					else if (!reader.Name.Equals((string)ListElement))
					{
						// Unknown element names abort the whole load, and the calling Load method
						// then clears what was read.
						throw new XmlException(StringTable.Get(71164) + reader.Name);
					}
				}
				else if (nodeType == XmlNodeType.EndElement)
				{
					// End tags of known and list elements are ignored. Only the root end tag is
					// accepted among the rest, and it marks the document as complete.
					if (!IsKnownElement(reader.Name) && !reader.Name.Equals((string)ListElement))
					{
						if (!reader.Name.Equals((string)RootElement))
							throw new XmlException(StringTable.Get(71218) + reader.Name);
						rootClosed = true;
					}
				}
				else if (nodeType != XmlNodeType.Comment && nodeType != XmlNodeType.Whitespace)
				{
					throw new XmlException(StringTable.Get(71268) + nodeType.ToString());
				}
				// Pumps window messages after every node so a large file does not freeze the UI
				// while it parses.
				Application.DoEvents();
			}
			// A file cut off before the root end tag is rejected as a whole, even if every item
			// before that point parsed cleanly.
			if (!rootClosed)
				throw new XmlException(StringTable.Get(71314));
		}

		/// <summary>
		/// Sorts one entry by its state attribute. Ready entries only contribute their URL,
		/// Completed entries become DliItem objects, and Failed or Cancelled entries are dropped.
		/// </summary>
		private void ReadItem(int kind)
		{
			DliItem.ItemState state = ParseState(reader.GetAttribute((string)StateAttribute));
			if (state == DliItem.ItemState.Ready)
			{
				pendingUrls.Add(reader.GetAttribute((string)UrlAttribute));
				// For a ready playlist, its child entries are consumed so that ReadItems does not
				// treat them as separate items.
				if (kind > 0)
					SkipPlaylistItems();
				return;
			}
			if (state != DliItem.ItemState.Completed)
				return;
			// Any completed entry marks the store as changed, even before the item is built.
			HasPendingChanges = true;
			string url = reader.GetAttribute((string)UrlAttribute);
			DliItem item = new DliItem(url);
			item.State = state;
			// Kind 0 reads video details and kind 1 reads a playlist with its children. Any other
			// kind adds an item that has only its URL and state.
			if (kind == 0)
				ReadItemDetails(item, false);
			else if (kind == 1)
				ReadPlaylist(item);
			RestoredItems.Add(item);
		}

		/// <summary>
		/// Adds one popular entry from the reader's current element. A title containing the
		/// looked-up text is skipped.
		/// </summary>
		private void ReadPopularItem()
		{
			string url = reader.GetAttribute((string)UrlAttribute);
			string title = reader.GetAttribute((string)TitleAttribute);
			// The title attribute is required here. If it is missing, ToLower throws, and
			// LoadFromFile empties the whole list.
			if (title.ToLower().Contains(StringTable.Get(71412)))
				return;
			string groupIdText = reader.GetAttribute((string)GroupIdAttribute);
			string imageResource = reader.GetAttribute((string)ImageResourceAttribute);
			string categoryText = reader.GetAttribute((string)CategoryAttribute);
			uint groupId = 0u;
			// Group and category fall back to 0 when missing or unparsable. The category number is
			// cast to the enum without any range check.
			uint.TryParse(groupIdText, out groupId);
			uint category = 0u;
			uint.TryParse(categoryText, out category);
			MediaFormatHelper.PopularListItem item = new MediaFormatHelper.PopularListItem(url, title, groupId, (MediaFormatHelper.PopularListCategory)(int)category, imageResource);
			PopularItems.Add(item);
		}

		/// <summary>
		/// Turns a stored date string into a DateTime. Both empty text and text that does not match
		/// dateFormat yield the current time.
		/// </summary>
		private DateTime ParseDownloadDate(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				log.Debug(StringTable.Get(71434));
				return DateTime.Now;
			}
			// Set before the try block, so a failed ParseExact returns this load-time value.
			DateTime result = DateTime.Now;
			CultureInfo culture = CultureInfo.InvariantCulture;
			text = text.Replace(StringTable.Get(71538), StringTable.Get(71544));
			text = text.Replace(StringTable.Get(71550), StringTable.Get(71556));
			text = text.Replace(StringTable.Get(71562), StringTable.Get(71568));
			text = text.Replace(StringTable.Get(71574), StringTable.Get(71580));
			text = text.Replace(StringTable.Get(71586), StringTable.Get(71592));
			try
			{
				// Parsed with the invariant culture after the five replacements above. WriteItem
				// formats the date with the current culture.
				result = DateTime.ParseExact(text, dateFormat, culture);
			}
			catch (Exception ex)
			{
				log.Debug(StringTable.Get(71598) + text + StringTable.Get(71660) + ex.ToString());
			}
			return result;
		}

		/// <summary>
		/// Copies the attributes of a video element onto item and attaches a new DliItemInfo as its
		/// UserData. With inPlaylist set, it also reads the checked flag and the sub-item's own
		/// state.
		/// </summary>
		private void ReadItemDetails(DliItem item, bool inPlaylist)
		{
			string title = reader.GetAttribute((string)TitleAttribute);
			string duration = reader.GetAttribute((string)DurationAttribute);
			string selectedFormat = reader.GetAttribute((string)SelectedFormatAttribute);
			string downloadDate = reader.GetAttribute((string)DownloadDateAttribute);
			string imagePath = reader.GetAttribute((string)ImagePathAttribute);
			string status = reader.GetAttribute((string)StatusAttribute);
			string outputFileName = reader.GetAttribute((string)OutputFileNameAttribute);
			string lastErrorMessage = reader.GetAttribute((string)LastErrorMessageAttribute);
			string estimatedSize = reader.GetAttribute((string)EstimatedSizeAttribute);
			uint lastError = 0u;
			TimeSpan length = TimeSpan.FromSeconds(0d);
			item.Title = title;
			item.EstimatedSize = estimatedSize;
			item.ImagePath = imagePath;
			try
			{
				uint.TryParse(reader.GetAttribute((string)LastErrorAttribute), out lastError);
				// Duration is stored as TimeSpan text. For example, 00:03:25 parses to 205
				// seconds, and a missing or bad value gives 0.
				TimeSpan.TryParse(duration, out length);
			}
			catch
			{
			}
			item.Duration = (int)length.TotalSeconds;
			item.SelectedFormat = selectedFormat;
			DliItemInfo info = new DliItemInfo();
			info.InfoDetectedSuccessfully = true;
			info.BelongsToPlaylist = inPlaylist;
			info.OutputFileNameAfterDownloading = outputFileName;
			info.DownloadDate = ParseDownloadDate(downloadDate);
			// Top-level items keep the state that ReadItem already assigned. Only sub-items take
			// their state from this element.
			if (inPlaylist)
			{
				int isChecked;
				ParseInt(reader.GetAttribute((string)CheckedAttribute), out isChecked);
				item.Checked = isChecked == 1;
				item.State = ParseState(reader.GetAttribute((string)StateAttribute));
			}
			item.Status = status;
			// A failed item with no status text gets the no-video message, so the fatal-error
			// check that follows matches it.
			if (item.State == DliItem.ItemState.Failed && string.IsNullOrEmpty(item.Status))
				item.Status = AlnoZa.YouTubeResources.Strings.NoVideoToDownload;
			// Status is compared with the three resource strings of the current UI language.
			// Matching any of them marks the item as failed fatally.
			if (item.Status.Equals(AlnoZa.YouTubeResources.Strings.NoVideoToDownload)
				|| item.Status.Equals(AlnoZa.YouTubeResources.Strings.DownloadingError)
				|| item.Status.Equals(AlnoZa.YouTubeResources.Strings.ConversionError))
			{
				item.IsFailedFatally = true;
			}
			info.LastError = lastError;
			info.LastErrorMessage = lastErrorMessage;
			item.UserData = info;
		}

		/// <summary>
		/// Reads the playlist attributes, then each child element as a sub-item, and returns when
		/// the playlist end tag is reached.
		/// </summary>
		private void ReadPlaylist(DliItem playlist)
		{
			DliItemInfo info = ReadPlaylistDetails(playlist);
			// A self-closing playlist has no children and produces no end tag, so reading stops
			// here.
			if (reader.IsEmptyElement)
				return;
			while (reader.Read())
			{
				XmlNodeType nodeType = reader.NodeType;
				if (nodeType == XmlNodeType.Element)
				{
					if (!IsKnownElement(reader.Name))
						throw new XmlException(StringTable.Get(71676) + reader.Name);
					// Every child must have a known name. Its URL comes from the attribute named
					// by this looked-up string, not from the UrlAttribute field.
					DliItem subItem = new DliItem(reader.GetAttribute(StringTable.Get(71666)));
					ReadItemDetails(subItem, true);
					info.AddSubItem(subItem);
				}
				else if (nodeType == XmlNodeType.EndElement)
				{
					// If the input ends before this end tag, the loop just stops. ReadItems then
					// finds no root end tag and rejects the file.
					if (reader.Name == (string)PlaylistElement)
						return;
					if (reader.Name != (string)ItemElement)
						throw new XmlException(StringTable.Get(71730) + reader.Name);
				}
				else if (nodeType != XmlNodeType.Comment && nodeType != XmlNodeType.Whitespace)
				{
					throw new XmlException(StringTable.Get(71780) + nodeType.ToString());
				}
				Application.DoEvents();
			}
		}

		/// <summary>
		/// Fills the playlist item from its element's attributes and returns the new DliItemInfo,
		/// which ReadPlaylist then adds sub-items to.
		/// </summary>
		private DliItemInfo ReadPlaylistDetails(DliItem playlist)
		{
			string title = reader.GetAttribute((string)TitleAttribute);
			string imagePath = reader.GetAttribute((string)ImagePathAttribute);
			string status = reader.GetAttribute((string)StatusAttribute);
			string downloadDate = reader.GetAttribute((string)DownloadDateAttribute);
			string estimatedSize = reader.GetAttribute((string)EstimatedSizeAttribute);
			string duration = reader.GetAttribute((string)DurationAttribute);
			int videoCount = 0;
			int checkedCount = 0;
			int defaultFormat = 0;
			// The output-file attribute holds the folder of a playlist. It is stored both as
			// OutputFolder and as the output file name.
			string outputFolder = reader.GetAttribute((string)OutputFileNameAttribute);
			string selectedFormat = reader.GetAttribute((string)SelectedFormatAttribute);
			string lastErrorMessage = reader.GetAttribute((string)LastErrorMessageAttribute);
			uint lastError = 0u;
			TimeSpan length = TimeSpan.FromSeconds(0d);
			try
			{
				uint.TryParse(reader.GetAttribute((string)LastErrorAttribute), out lastError);
				// Counts and the default format stay 0 when missing or unparsable.
				int.TryParse(reader.GetAttribute((string)VideoCountAttribute), out videoCount);
				int.TryParse(reader.GetAttribute((string)CheckedCountAttribute), out checkedCount);
				int.TryParse(reader.GetAttribute((string)DefaultFormatAttribute), out defaultFormat);
				TimeSpan.TryParse(duration, out length);
			}
			catch (Exception)
			{
			}
			playlist.Kind = DliItem.ItemKind.Playlist;
			playlist.Title = title;
			playlist.VideoCount = videoCount;
			playlist.CheckedVideoCount = checkedCount;
			playlist.Duration = (int)length.TotalSeconds;
			playlist.EstimatedSize = estimatedSize;
			playlist.SelectedFormat = selectedFormat;
			playlist.ImagePath = imagePath;
			playlist.State = ParseState(reader.GetAttribute((string)StateAttribute));
			playlist.Status = status;
			if (playlist.State == DliItem.ItemState.Failed && string.IsNullOrEmpty(playlist.Status))
				playlist.Status = AlnoZa.YouTubeResources.Strings.NoVideoToDownload;
			if (playlist.Status.Equals(AlnoZa.YouTubeResources.Strings.NoVideoToDownload)
				|| playlist.Status.Equals(AlnoZa.YouTubeResources.Strings.DownloadingError)
				|| playlist.Status.Equals(AlnoZa.YouTubeResources.Strings.ConversionError))
			{
				playlist.IsFailedFatally = true;
			}
			DliItemInfo info = new DliItemInfo();
			info.InfoDetectedSuccessfully = true;
			info.BelongsToPlaylist = false;
			info.ItemsReadyToDownload = true;
			info.OutputFolder = outputFolder;
			info.OutputFileNameAfterDownloading = outputFolder;
			info.LastErrorMessage = lastErrorMessage;
			info.LastError = lastError;
			info.DefaultFormatForPlaylist = defaultFormat;
			info.DownloadDate = ParseDownloadDate(downloadDate);
			playlist.UserData = info;
			return info;
		}

		/// <summary>
		/// Consumes the children of a ready playlist until the end tag with the looked-up name.
		/// Children must be item elements, and reaching end of input just returns.
		/// </summary>
		private void SkipPlaylistItems()
		{
			while (reader.Read())
			{
				XmlNodeType nodeType = reader.NodeType;
				if (nodeType == XmlNodeType.Element)
				{
					if (reader.Name != (string)ItemElement)
						throw new XmlException(StringTable.Get(71826) + reader.Name);
				}
				else if (nodeType == XmlNodeType.EndElement)
				{
					if (reader.Name != (string)ItemElement)
					{
						if (reader.Name == StringTable.Get(71892))
							return;
						throw new XmlException(StringTable.Get(71912) + reader.Name);
					}
				}
				else if (nodeType != XmlNodeType.Comment && nodeType != XmlNodeType.Whitespace)
				{
					throw new XmlException(StringTable.Get(71978) + nodeType.ToString());
				}
			}
		}

		/// <summary>
		/// Matches the enum names exactly and case-sensitively. Null, unknown text and any other
		/// state, such as Opening, all count as Ready.
		/// </summary>
		private DliItem.ItemState ParseState(string text)
		{
			if (DliItem.ItemState.Ready.ToString().Equals(text))
				return DliItem.ItemState.Ready;
			if (DliItem.ItemState.Completed.ToString().Equals(text))
				return DliItem.ItemState.Completed;
			if (DliItem.ItemState.Failed.ToString().Equals(text))
				return DliItem.ItemState.Failed;
			if (DliItem.ItemState.Cancelled.ToString().Equals(text))
				return DliItem.ItemState.Cancelled;
			return DliItem.ItemState.Ready;
		}

		/// <summary>
		/// Case-sensitive membership test against seven element names. The array is rebuilt on
		/// every call.
		/// </summary>
		private bool IsKnownElement(string name)
		{
			string[] names = new string[7];
			names[0] = (string)PlaylistElement;
			names[1] = (string)ThumbnailElement;
			names[2] = (string)InfoElement;
			names[3] = (string)SubItemElement;
			names[4] = (string)ErrorElement;
			names[5] = (string)DetailElement;
			names[6] = (string)ItemElement;
			List<string> list = new List<string>(names);
			return list.IndexOf(name) != -1;
		}

		/// <summary>
		/// Sets value to -1 and then lets int.TryParse overwrite it, so unparsable or null text
		/// gives 0, never -1.
		/// </summary>
		private void ParseInt(string text, out int value)
		{
			value = -1;
			try
			{
				int.TryParse(text, out value);
			}
			catch (Exception)
			{
				throw new XmlException(StringTable.Get(72024) + text);
			}
		}

		/// <summary>
		/// Writes the main items file, including in-memory and view items, rather than the backup.
		/// </summary>
		public void SaveItemsQuiet()
		{
			SaveItems(false);
		}

		/// <summary>
		/// Removes the backup file. Failures are logged, and a missing file does not count as a
		/// failure for File.Delete.
		/// </summary>
		public void DeleteBackupFile()
		{
			try
			{
				File.Delete(backupFilePath);
			}
			catch (Exception)
			{
				if (log.IsErrorEnabled)
					log.Error(StringTable.Get(72062) + backupFilePath);
			}
		}

		/// <summary>
		/// Writes PopularItems to the list file in the layout that LoadFromFile expects. If the
		/// storage folder cannot be created, nothing is written.
		/// </summary>
		public void SavePopularItems()
		{
			if (log.IsInfoEnabled)
				log.Info(StringTable.Get(72114));
			if (!Directory.Exists(storageFolder))
			{
				try
				{
					Directory.CreateDirectory(storageFolder);
				}
				catch (Exception)
				{
					if (log.IsErrorEnabled)
						log.Error(StringTable.Get(72156) + storageFolder);
					return;
				}
			}
			try
			{
				// A null encoding makes XmlTextWriter write UTF-8. WriteStartDocument emits the
				// declaration that ReadDeclaration requires.
				using (XmlTextWriter writer = new XmlTextWriter(listFilePath, null))
				{
					writer.WriteStartDocument();
					writer.WriteStartElement((string)ListElement);
					writer.WriteAttributeString((string)VersionAttribute, FormatVersion);
					foreach (MediaFormatHelper.PopularListItem item in PopularItems)
					{
						writer.WriteStartElement((string)ListElement);
						writer.WriteAttributeString((string)UrlAttribute, item.Url);
						writer.WriteAttributeString((string)TitleAttribute, item.Title);
						writer.WriteAttributeString((string)GroupIdAttribute, item.GroupId.ToString());
						writer.WriteAttributeString((string)ImageResourceAttribute, item.ImageResourceName);
						writer.WriteAttributeString((string)CategoryAttribute, ((int)item.Category).ToString());
						writer.WriteFullEndElement();
					}
					writer.WriteFullEndElement();
					writer.Flush();
					writer.Close();
				}
			}
			catch (Exception ex)
			{
				if (log.IsErrorEnabled)
					log.Error(StringTable.Get(72188) + ex.Message);
			}
			if (log.IsInfoEnabled)
				log.Info(StringTable.Get(72248));
		}

		/// <summary>
		/// With backup set, writes only completed restored items to the backup path. Otherwise it
		/// writes completed restored items, completed Items, and then every view row not in Items,
		/// to the main path.
		/// </summary>
		public void SaveItems(bool backup = false)
		{
			if (log.IsInfoEnabled)
				log.Info(StringTable.Get(72290));
			if (!Directory.Exists(storageFolder))
			{
				try
				{
					Directory.CreateDirectory(storageFolder);
				}
				catch (Exception)
				{
					if (log.IsErrorEnabled)
						log.Error(StringTable.Get(72310) + storageFolder);
					return;
				}
			}
			try
			{
				lock (fileLock)
				{
					// The target file is written while holding fileLock, so it cannot overlap a
					// read by LoadItems or LoadFromBackup.
					using (XmlTextWriter writer = new XmlTextWriter(backup ? backupFilePath : itemsFilePath, null))
					{
						writer.WriteStartDocument();
						writer.WriteStartElement((string)RootElement);
						writer.WriteAttributeString((string)VersionAttribute, FormatVersion);
						for (int i = 0; i < RestoredItems.Count; i++)
						{
							DliItem item = RestoredItems[i];
							// WriteItem returns true only after opening an element, so the end
							// element is written only in that case; this keeps the tags balanced.
							if (item.State == DliItem.ItemState.Completed && WriteItem(writer, item))
								writer.WriteFullEndElement();
						}
						// Items and view rows are left out of the backup, which holds only entries
						// that came from disk.
						if (!backup)
						{
							for (int i = 0; i < Items.Count; i++)
							{
								DliItem item = Items[i];
								if (item.State == DliItem.ItemState.Completed && WriteItem(writer, item))
									writer.WriteFullEndElement();
							}
							// Walks the view backwards from the last row, so every row is written
							// whatever row is selected.
							int index = viewItems.Count - 1;
							for (; index >= 0; index--)
							{
								DliItem item = viewItems[index];
								// The count check is a shortcut; a row already written from Items
								// is skipped so it appears only once.
								if (Items.Count > 0 && Items.IndexOf(item) >= 0)
									continue;
								if (WriteItem(writer, item))
									writer.WriteFullEndElement();
							}
						}
						// Closes the root element, which ReadItems needs to accept the file on the
						// next load.
						writer.WriteFullEndElement();
						writer.Flush();
						writer.Close();
					}
				}
			}
			catch (Exception ex)
			{
				if (log.IsErrorEnabled)
					log.Error(StringTable.Get(72342) + ex.Message);
			}
			if (log.IsInfoEnabled)
				log.Info(StringTable.Get(72402));
		}

		/// <summary>
		/// Writes one element per sub-item of a playlist. It does nothing when the playlist has no
		/// info, is not a multi-item, or has no sub-item list.
		/// </summary>
		private void WriteSubItems(XmlTextWriter writer, DliItem playlist)
		{
			DliItemInfo info;
			if (!DownloadItems.ItemInfoHelper.TryGetInfo(playlist, out info))
				return;
			if (!playlist.IsMultiItem || info.SubItems == null)
				return;
			foreach (DliItem subItem in info.SubItems)
			{
				DliItemInfo subInfo;
				// A sub-item still opening is saved as Cancelled with the current time as its
				// status. ReadItem drops Cancelled entries on load.
				if (subItem.State == DliItem.ItemState.Opening)
				{
					writer.WriteStartElement((string)ItemElement);
					writer.WriteAttributeString((string)KindAttribute, StringTable.Get(72422));
					writer.WriteAttributeString((string)StateAttribute, DliItem.ItemState.Cancelled.ToString());
					writer.WriteAttributeString((string)UrlAttribute, subItem.Url);
					writer.WriteAttributeString((string)TitleAttribute, subItem.Title);
					writer.WriteAttributeString((string)DurationAttribute, string.Empty);
					writer.WriteAttributeString((string)SelectedFormatAttribute, string.Empty);
					writer.WriteAttributeString((string)ImagePathAttribute, string.Empty);
					writer.WriteAttributeString((string)StatusAttribute, DateTime.Now.ToString(StringTable.Get(72428)));
					writer.WriteAttributeString((string)OutputFileNameAttribute, string.Empty);
					writer.WriteEndElement();
				}
				else if (DownloadItems.ItemInfoHelper.TryGetInfo(subItem, out subInfo))
				{
					writer.WriteStartElement((string)ItemElement);
					writer.WriteAttributeString((string)StateAttribute, subItem.State.ToString());
					writer.WriteAttributeString((string)UrlAttribute, subItem.Url);
					writer.WriteAttributeString((string)TitleAttribute, subItem.Title);
					writer.WriteAttributeString((string)DurationAttribute, TimeSpan.FromSeconds(subItem.Duration).ToString());
					writer.WriteAttributeString((string)SelectedFormatAttribute, subItem.SelectedFormat);
					writer.WriteAttributeString((string)EstimatedSizeAttribute, subItem.EstimatedSize);
					// When the playlist has no image file on disk but has a thumbnail, the
					// thumbnail is saved under a name built from this sub-item's title. If a file
					// already exists there, an index is appended to the name.
					if ((string.IsNullOrEmpty(playlist.ImagePath) || !File.Exists(playlist.ImagePath)) && playlist.Thumbnail != null)
					{
						string fileName = string.Format(StringTable.Get(72456), FileUtils.MakeSafeName(subItem.Title), StringTable.Get(72472));
						string imagePath = Path.Combine(storageFolder, fileName);
						if (File.Exists(imagePath))
							imagePath = FileUtils.AppendIndexToFileName(imagePath);
						try
						{
							playlist.Thumbnail.Save(imagePath);
							writer.WriteAttributeString((string)ImagePathAttribute, imagePath);
							// Storing the path on the playlist means later sub-items find an
							// existing file and reuse it. For example, with three sub-items only
							// the first one saves the image.
							playlist.ImagePath = imagePath;
						}
						catch (Exception ex)
						{
							log.Error(StringTable.Get(72484) + ex.ToString());
						}
					}
					else
					{
						writer.WriteAttributeString((string)ImagePathAttribute, playlist.ImagePath);
					}
					// The checked flag uses one of two looked-up values. ReadItemDetails counts it
					// as checked only when it parses to 1.
					writer.WriteAttributeString((string)CheckedAttribute, subItem.Checked ? StringTable.Get(72540) : StringTable.Get(72534));
					writer.WriteAttributeString((string)StatusAttribute, subItem.Status);
					writer.WriteAttributeString((string)OutputFileNameAttribute, subInfo.OutputFileNameAfterDownloading);
					if (subItem.State == DliItem.ItemState.Failed)
					{
						writer.WriteAttributeString((string)LastErrorAttribute, subInfo.LastError.ToString());
						writer.WriteAttributeString((string)LastErrorMessageAttribute, subInfo.LastErrorMessage);
					}
					if (subItem.State == DliItem.ItemState.Completed)
					{
						// Completed sub-items record the playlist's download date, not their own.
						writer.WriteAttributeString((string)DownloadDateAttribute, info.DownloadDate.ToString(dateFormat));
						writer.WriteAttributeString((string)LocaleAttribute, Thread.CurrentThread.CurrentUICulture.Name);
					}
					writer.WriteEndElement();
				}
			}
		}

		/// <summary>
		/// Opens one element for item and fills its attributes, leaving the caller to close it.
		/// Returns false when nothing was written.
		/// </summary>
		private bool WriteItem(XmlTextWriter writer, DliItem item)
		{
			DliItemInfo info;
			// An item still opening is saved as Ready with empty image, status and output values.
			// On the next load, its URL lands in pendingUrls.
			if (item.State == DliItem.ItemState.Opening)
			{
				writer.WriteStartElement((string)ItemElement);
				writer.WriteAttributeString((string)KindAttribute, StringTable.Get(72546));
				writer.WriteAttributeString((string)StateAttribute, DliItem.ItemState.Ready.ToString());
				writer.WriteAttributeString((string)UrlAttribute, item.Url);
				writer.WriteAttributeString((string)TitleAttribute, item.Title);
				writer.WriteAttributeString((string)DurationAttribute, TimeSpan.FromSeconds(item.Duration).ToString());
				writer.WriteAttributeString((string)SelectedFormatAttribute, item.SelectedFormat);
				writer.WriteAttributeString((string)ImagePathAttribute, string.Empty);
				writer.WriteAttributeString((string)StatusAttribute, string.Empty);
				writer.WriteAttributeString((string)OutputFileNameAttribute, string.Empty);
				return true;
			}
			// Items without info are skipped and no element is opened.
			if (!DownloadItems.ItemInfoHelper.TryGetInfo(item, out info))
				return false;

			writer.WriteStartElement(item.IsMultiItem ? (string)PlaylistElement : (string)ItemElement);
			writer.WriteAttributeString((string)KindAttribute, item.IsMultiItem ? StringTable.Get(72558) : StringTable.Get(72552));
			writer.WriteAttributeString((string)StateAttribute, item.State.ToString());
			writer.WriteAttributeString((string)UrlAttribute, item.Url);
			writer.WriteAttributeString((string)TitleAttribute, item.Title);
			writer.WriteAttributeString((string)EstimatedSizeAttribute, item.EstimatedSize);
			if (item.IsMultiItem)
			{
				writer.WriteAttributeString((string)VideoCountAttribute, item.VideoCount.ToString());
				// Prefers the live count of checked sub-items and falls back to the stored count
				// when that list is null.
				writer.WriteAttributeString((string)CheckedCountAttribute, info.CheckedSubItems != null ? info.CheckedSubItems.Count.ToString() : item.CheckedVideoCount.ToString());
				writer.WriteAttributeString((string)DurationAttribute, TimeSpan.FromSeconds(item.Duration).ToString());
				writer.WriteAttributeString((string)DefaultFormatAttribute, info.DefaultFormatForPlaylist.ToString());
			}
			else
			{
				writer.WriteAttributeString((string)DurationAttribute, TimeSpan.FromSeconds(item.Duration).ToString());
				writer.WriteAttributeString((string)SelectedFormatAttribute, item.SelectedFormat);
			}

			// Keeps the stored path when its file exists or when there is no thumbnail to save.
			// Otherwise it saves the thumbnail into the storage folder and records the new path on
			// the item.
			if (!string.IsNullOrEmpty(item.ImagePath) && File.Exists(item.ImagePath) || item.Thumbnail == null)
			{
				writer.WriteAttributeString((string)ImagePathAttribute, item.ImagePath);
			}
			else
			{
				string fileName = string.Format(StringTable.Get(72564), FileUtils.MakeSafeName(item.Title), StringTable.Get(72580));
				string imagePath = Path.Combine(storageFolder, fileName);
				if (File.Exists(imagePath))
					imagePath = FileUtils.AppendIndexToFileName(imagePath);
				try
				{
					item.Thumbnail.Save(imagePath);
					writer.WriteAttributeString((string)ImagePathAttribute, imagePath);
					item.ImagePath = imagePath;
				}
				catch (Exception ex)
				{
					log.Error(StringTable.Get(72592) + ex.ToString());
				}
			}

			writer.WriteAttributeString((string)StatusAttribute, item.Status);
			writer.WriteAttributeString((string)OutputFileNameAttribute, info.OutputFileNameAfterDownloading);
			if (item.State == DliItem.ItemState.Failed)
			{
				writer.WriteAttributeString((string)LastErrorAttribute, info.LastError.ToString());
				writer.WriteAttributeString((string)LastErrorMessageAttribute, info.LastErrorMessage);
			}
			if (item.State == DliItem.ItemState.Completed)
			{
				// Uses the same dateFormat that ParseDownloadDate reads with, plus the current UI
				// culture name.
				writer.WriteAttributeString((string)DownloadDateAttribute, info.DownloadDate.ToString(dateFormat));
				writer.WriteAttributeString((string)LocaleAttribute, Thread.CurrentThread.CurrentUICulture.Name);
			}
			return true;
		}

		/// <summary>
		/// Fills every element, attribute and file-name field from the string table after
		/// Bootstrapper.Prepare runs, before any instance or static member is used.
		/// </summary>
		static DownloadListStore()
		{
			Bootstrapper.Prepare();
			RootElement = StringTable.Get(72642);
			VersionAttribute = StringTable.Get(72660);
			ListElement = StringTable.Get(72678);
			ItemElement = StringTable.Get(72704);
			PlaylistElement = StringTable.Get(72718);
			ThumbnailElement = StringTable.Get(72738);
			InfoElement = StringTable.Get(72764);
			SubItemElement = StringTable.Get(72794);
			ErrorElement = StringTable.Get(72820);
			DetailElement = StringTable.Get(72836);
			ReservedAttribute = StringTable.Get(72858);
			VideoCountAttribute = StringTable.Get(72874);
			CheckedCountAttribute = StringTable.Get(72912);
			EstimatedSizeAttribute = StringTable.Get(72952);
			DefaultFormatAttribute = StringTable.Get(72982);
			KindAttribute = StringTable.Get(73038);
			StateAttribute = StringTable.Get(73050);
			StatusAttribute = StringTable.Get(73064);
			UrlAttribute = StringTable.Get(73080);
			TitleAttribute = StringTable.Get(73090);
			DurationAttribute = StringTable.Get(73104);
			SelectedFormatAttribute = StringTable.Get(73124);
			ImagePathAttribute = StringTable.Get(73140);
			OutputFileNameAttribute = StringTable.Get(73162);
			CheckedAttribute = StringTable.Get(73186);
			LastErrorAttribute = StringTable.Get(73204);
			LastErrorMessageAttribute = StringTable.Get(73226);
			DownloadDateAttribute = StringTable.Get(73254);
			LocaleAttribute = StringTable.Get(73282);
			GroupIdAttribute = StringTable.Get(73314);
			ImageResourceAttribute = StringTable.Get(73332);
			CategoryAttribute = StringTable.Get(73364);
			StorageFolderName = StringTable.Get(73406);
			PopularFilePrefix = StringTable.Get(73424);
			FormatVersion = StringTable.Get(73442);
			dateFormat = StringTable.Get(73452);
		}
	}
}
