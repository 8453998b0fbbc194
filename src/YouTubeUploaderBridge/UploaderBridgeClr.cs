/*
 * Holds the settings for one YouTube upload and keeps a process-wide registry of running
 * uploaders. NetProxy, YoutubeCredentials and VideoOptions are plain holders that callers fill and
 * hand to an UploaderBridgeClr through its set methods, and its get methods expose the result
 * fields. The static list g_aUploaderObjects pairs each upload id with an Uploader and an
 * EventWaitHandle, and every read or change of that list happens under g_locker.
 * uploaderOnComplete, stopUpload and stopUploadAll signal a registered entry's event, and the
 * static credential methods turn YouTubeCredentialsException codes into numeric results from 1000
 * to 1010.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
using AlnoZa.Utils;
using AlnoZa.Utils.UploadTypes;
using YouTubeUploaderBridge;
using AlnoZa.YouTubeUploader;

namespace YouTubeUploaderBridge
{
	/// <summary>
	/// Proxy settings. The fields start as 0 and empty strings, so IsEmpty reports true until both
	/// an address and a port are set.
	/// </summary>
	class NetProxy
	{
		private int m_nPort;
		private string m_strAddress;
		private string m_strUserName;
		private string m_strUserPassword;

		public NetProxy()
		{
			m_nPort = 0;
			m_strAddress = "";
			m_strUserName = "";
			m_strUserPassword = "";
		}
		public int Port 
		{ 
			get { return m_nPort; } 
			set { m_nPort = value; } 
		}
		public string Address 
		{ 
			get { return m_strAddress; } 
			set { m_strAddress = value; } 
		}
		public string UserName 
		{ 
			get { return m_strUserName; } 
			set { m_strUserName = value; } 
		}
		public string UserPassword 
		{ 
			get { return m_strUserPassword; } 
			set { m_strUserPassword = value; } 
		}
		/// <summary>
		/// Returns false only when the address is non-empty and the port is non-zero, so a set
		/// address with port 0 still counts as empty. The U1 marshalling gives native callers a
		/// one-byte bool.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsEmpty() 
		{
			if (!String.IsNullOrEmpty(m_strAddress) && m_nPort != 0)
				return false;
			return true;
		}
	}
	/// <summary>
	/// Account name, channel name and password for one upload. Each starts as an empty string
	/// rather than null.
	/// </summary>
	class YoutubeCredentials
	{
		private string m_strUserName;
		private string m_strUserChannelName;
		private string m_strUserPassword;

		public YoutubeCredentials()
		{
			m_strUserName = "";
			m_strUserChannelName = "";
			m_strUserPassword = "";
		}
		public string UserName 
		{ 
			get { return m_strUserName; } 
			set { m_strUserName = value; } 
		}
		public string UserChannelName 
		{ 
			get { return m_strUserChannelName; } 
			set { m_strUserChannelName = value; } 
		}
		public string UserPassword 
		{ 
			get { return m_strUserPassword; } 
			set { m_strUserPassword = value; } 
		}
	}
	/// <summary>
	/// Describes one video to upload. All strings start empty, but Permissions starts null, so code
	/// that reads Permissions must handle null.
	/// </summary>
	class VideoOptions
	{
		private UInt64 m_nId;
		private string m_strFilePath;
		private string m_strTitle;
		private string m_strDescription;
		private string m_strCategory;
		private string m_strTags;
		private List<AlnoZa.Utils.UploadTypes.YouTubePermissions.IVideoPermission> m_aPermissions;

		public VideoOptions()
		{
			m_nId = 0;
			m_strFilePath = "";
			m_strTitle = "";
			m_strDescription = "";
			m_strCategory = "";	
			m_strTags = "";
			m_aPermissions = null;
		}	
		public UInt64 Id              
		{ 
			get { return m_nId; } 
			set { m_nId = value; } 
		}
		public string FilePath        
		{ 
			get { return m_strFilePath; } 
			set { m_strFilePath = value; } 
		}
		public string Title           
		{ 
			get { return m_strTitle; } 
			set { m_strTitle = value; } 
		}
		public string Description     
		{ 
			get { return m_strDescription; } 
			set { m_strDescription = value; } 
		}
		public string Category        
		{ 
			get { return m_strCategory; } 
			set { m_strCategory = value; } 
		}
		public string Tags            
		{ 
			get { return m_strTags; } 
			set { m_strTags = value; } 
		}
		public List<AlnoZa.Utils.UploadTypes.YouTubePermissions.IVideoPermission> Permissions
		{ 
			get { return m_aPermissions; }
			set { m_aPermissions = value; }
		}
	}
	/// <summary>
	/// Result of queryYoutubeUserId. On success errorCode is 0 and the id is filled in; on failure
	/// it holds a code from 1000 to 1010 and the id stays empty.
	/// </summary>
	public class YotubeUserIdResult
	{
		public string yotubeUserId;
		public int errorCode;

		public YotubeUserIdResult()
		{
			yotubeUserId = "";
			errorCode = 0;
		}
	};
	/// <summary>
	/// Result of checkYoutubeUserCredentials. errorCode stays 0 and both messages stay empty when
	/// the check throws nothing.
	/// </summary>
	public class CheckCredentialsResult
	{
		public string message;
		public string messageEx;
		public int errorCode;

		public CheckCredentialsResult()
		{
			message = "";
			messageEx = "";
			errorCode = 0;
		}
	};
	/// <summary>
	/// One registry entry: the id used for lookup, the Uploader to cancel, and the event to signal
	/// when that upload ends or is stopped.
	/// </summary>
	class UploaderObject : IDisposable
	{
		private UInt64        m_nId            = 0;
		private Uploader      m_uploader       = null;
		EventWaitHandle       m_completeEvent  = null;

		public UploaderObject(UInt64 id, Uploader uploader, EventWaitHandle completeEvent)
		{
			m_nId           = id;
			m_uploader      = uploader;
			m_completeEvent = completeEvent;
		}
		public UInt64 Id
		{ 
			get { return m_nId; } 
		}
		public Uploader Uploader
		{ 
			get { return m_uploader; } 
		}
		/// <summary>
		/// Signals the stored event and returns what Set returns, or false when there is no event.
		/// Copying the field into a local first means the null check and the Set call use the same
		/// reference.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool setCompleteEvent()
		{
			EventWaitHandle completeEvent = m_completeEvent;
			if (completeEvent != null)
			{
				return completeEvent.Set();
			}
			return false;
		}
		#region IDisposable Members
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
		{
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
	/// <summary>
	/// Per-upload bridge that holds the settings and results for one id. Its static members manage
	/// the registry shared by all instances.
	/// </summary>
	class UploaderBridgeClr : IDisposable
	{
		private UInt64                  m_nId                    = 0;
		private PropsProvider           m_props                  = null;
		private ILogWriter              m_logger                 = null;
		private NetProxy                m_proxy                  = null;
		private YoutubeCredentials      m_youtubeCredentials     = null;
		private VideoOptions            m_videoOptions           = null;
		private float                   m_fMaxUploadSpeed        = 0.0f;
		private float                   m_fMaxUploadSpeedDelta   = 0.0f;
		/// <summary>
		/// Stays ItemUploadNone until a result is stored.
		/// </summary>
		private UploadResult            m_nUploadResult          = UploadResult.ItemUploadNone;
		private UInt64                  m_nUploadTime            = 0;	
		private string                  m_strUploadVideoLink     = "";
		/// <summary>
		/// Unlike the link, the error message starts as null, so getUploadErrorMessage can return
		/// null.
		/// </summary>
		private string                  m_strUploadErrorMessage  = null;
		/// <summary>
		/// Guards g_aUploaderObjects. Every static method that touches the list takes it with
		/// Monitor.Enter and releases it in a finally block, so the lock is freed even if the body
		/// throws.
		/// </summary>
		private static object           g_locker                 = new Object();
		/// <summary>
		/// Registry of live uploads. registerInstance keeps at most one entry per id.
		/// </summary>
		private static List<UploaderObject>  g_aUploaderObjects  = new List<UploaderObject>();

		public UploaderBridgeClr(UInt64 id, PropsProvider props, ILogWriter logger)
		{
			m_nId                  = id;
			m_props                = props;
			m_logger               = logger;
			m_nUploadResult        = UploadResult.ItemUploadNone;
			m_nUploadTime          = 0;
			m_strUploadVideoLink   = "";

			if (m_logger != null && m_logger.IsInfoEnabled)
			{
				m_logger.Info("[CLR] [UploaderBridgeClr] 'CLR Uploader Wrapper'-object was created, id: " + m_nId);
			}
		}
		/// <summary>
		/// Completion handler keyed by the Id carried in UploadEventArgs. A null argument or any
		/// other EventArgs type is ignored. Every registry entry whose id matches gets its event
		/// signaled, and the scan runs under g_locker so it never sees the list while another
		/// thread is changing it.
		/// </summary>
		public static void uploaderOnComplete(object sender, EventArgs e)
		{
			if (e != null)
			{
				if (e is UploadEventArgs)
				{
					UInt64 nUploaderId = ((UploadEventArgs)e).Id;

					Monitor.Enter(g_locker);
					try
					{
						if (g_aUploaderObjects != null)
						{
							for (int i = 0; i < g_aUploaderObjects.Count; i++)
							{
								UploaderObject item = g_aUploaderObjects[i];
								// Null entries are skipped instead of throwing.
								if (item != null && item.Id == nUploaderId)
								{
									item.setCompleteEvent();
								}
							}
						}
					}
					finally
					{
						Monitor.Exit(g_locker);
					}
				}
			}
		}
		public void setProxy(NetProxy proxy)
		{ 
			m_proxy = proxy;
		}
		public void setYoutubeCredentials(YoutubeCredentials youtubeCredentials)
		{ 
			m_youtubeCredentials = youtubeCredentials;
		}
		public void setVideoOptions(VideoOptions videoOptions)
		{ 
			m_videoOptions = videoOptions;
		}
		public void setMaxUploadSpeed(float fMaxUploadSpeed)
		{ 
			m_fMaxUploadSpeed = fMaxUploadSpeed;
		}
		public void setMaxUploadSpeedDelta(float fMaxUploadSpeedDelta)  
		{ 
			m_fMaxUploadSpeedDelta = fMaxUploadSpeedDelta;
		}
		public UploadResult getUploadResult() 
		{ 
			return m_nUploadResult; 
		}
		public UInt64 getUploadTime()
		{ 
			return m_nUploadTime; 
		}
		public string getUploadVideoLink()
		{ 
			return m_strUploadVideoLink; 
		}
		public string getUploadErrorMessage()
		{ 
			return m_strUploadErrorMessage; 
		}
		/// <summary>
		/// Cancels the first entry with the given id and signals its event, so anything waiting on
		/// it wakes. An unknown id does nothing. The entry stays in the list; only
		/// unregisterInstance removes entries.
		/// </summary>
		public static void stopUpload(UInt64 nId)
		{
			Monitor.Enter(g_locker);
			try
			{
				if (g_aUploaderObjects != null)
				{
					for (int i = 0; i < g_aUploaderObjects.Count; i++)
					{
						UploaderObject item = g_aUploaderObjects[i];
						if (item != null && item.Id == nId)
						{
							Uploader uploader = item.Uploader;
							uploader.Cancel();
							item.setCompleteEvent();
							break;
						}
					}
				}
			}
			finally
			{
				Monitor.Exit(g_locker);
			}
		}
		/// <summary>
		/// Works like stopUpload but applies to every non-null entry rather than stopping at the
		/// first match. No entries are removed.
		/// </summary>
		public static void stopUploadAll()
		{
			Monitor.Enter(g_locker);
			try
			{
				if (g_aUploaderObjects != null)
				{
					for (int i = 0; i < g_aUploaderObjects.Count; i++)
					{						
						UploaderObject item = g_aUploaderObjects[i];
						if (item != null)
						{
							Uploader uploader = item.Uploader;
							uploader.Cancel();
							item.setCompleteEvent();
						}
					}
				}
			}
			finally
			{
				Monitor.Exit(g_locker);
			}
		}
		/// <summary>
		/// A pause is carried out as a full stop of that id's upload, and the method always returns
		/// 0.
		/// </summary>
		public static int pauseUpload(UInt64 nId)
		{
			stopUpload(nId);
			return 0;
		}
		/// <summary>
		/// Returns the constant 50 for any id and does not touch the registry.
		/// </summary>
		public static int resumeUpload(UInt64 nId)
		{
			return 50;
		}
		/// <summary>
		/// Reads the entry count under the lock, so the value is a snapshot that can change as soon
		/// as the lock is released.
		/// </summary>
		public static int getUploaderCount()
		{
			int nCount = 0;
			Monitor.Enter(g_locker);
			try
			{
				if (g_aUploaderObjects != null)
				{	
					nCount = g_aUploaderObjects.Count;
				}
			}
			finally
			{
				Monitor.Exit(g_locker);
			}
			return nCount;
		}
		/// <summary>
		/// Calls Uploader.CheckUserCredentials and reports failure through the result instead of
		/// throwing. Any other exception also yields 1000 with message set, while messageEx stays
		/// empty.
		/// </summary>
		public static CheckCredentialsResult checkYoutubeUserCredentials(string userName, string userPassword)
		{
			CheckCredentialsResult result = new CheckCredentialsResult();
			try
			{
				Uploader.CheckUserCredentials(userName, userPassword);
			}
			catch (YouTubeCredentialsException eXcp)
			{
				// This is the default, set before the switch, so codes without their own case keep
				// 1000. ErrorEmptyPassword is one such code. For example, ErrorWrongPassword ends
				// at 1002 and ErrorTermsNotAgreed ends at 1010.
				result.errorCode = 1000;
				result.message = eXcp.ToString();
				result.messageEx = eXcp.ExtendedErrorMessage;
				switch (eXcp.Code)
				{
				case YouTubeCredentialsException.ErrorCode.ErrorEmptyUserName:
					result.errorCode = 1000;	
					break;
				case YouTubeCredentialsException.ErrorCode.ErrorEmptyPassword:
					break;
				case YouTubeCredentialsException.ErrorCode.ErrorWrongUserName:
					result.errorCode = 1001;	
					break;
				case YouTubeCredentialsException.ErrorCode.ErrorWrongPassword:
					result.errorCode = 1002;
					break;
				case YouTubeCredentialsException.ErrorCode.ErrorEmptyChannelName:
					result.errorCode = 1003;
					break;
				case YouTubeCredentialsException.ErrorCode.ErrorWrongChannelName:
					result.errorCode = 1004;
					break;
				case YouTubeCredentialsException.ErrorCode.ErrorCreatingChannel:
					result.errorCode = 1005;
					break;
				case YouTubeCredentialsException.ErrorCode.ErrorNotWorkingAccount:
					result.errorCode = 1006;
					break;
				case YouTubeCredentialsException.ErrorCode.ErrorInvalidAuthToken:
					result.errorCode = 1007;
					break;
				case YouTubeCredentialsException.ErrorCode.ErrorAccountDisabled:
					result.errorCode = 1008;
					break;
				case YouTubeCredentialsException.ErrorCode.ErrorCaptchaRequired:
					result.errorCode = 1009;
					break;
				case YouTubeCredentialsException.ErrorCode.ErrorTermsNotAgreed:
					result.errorCode = 1010;
					break;
				}
			}
			catch (Exception eXcp)
			{
				result.errorCode = 1000;
				result.message = eXcp.ToString();
			}
			return result;
		}
		/// <summary>
		/// Uses the same code mapping as checkYoutubeUserCredentials, but the default branch sets
		/// 1000 explicitly and no message text is returned. On any failure yotubeUserId stays the
		/// empty string set by the constructor.
		/// </summary>
		public static YotubeUserIdResult queryYoutubeUserId(string userName, string userPassword)
		{
			YotubeUserIdResult result = new YotubeUserIdResult();
			try
			{
				string strUserId = Uploader.QueryYoutubeUserId(userName, userPassword);
				result.yotubeUserId = strUserId;
			}
			catch (YouTubeCredentialsException eXcp)
			{
				switch (eXcp.Code)
				{
				case YouTubeCredentialsException.ErrorCode.ErrorEmptyUserName:
					result.errorCode = 1000;	
					break;
				case YouTubeCredentialsException.ErrorCode.ErrorWrongUserName:
					result.errorCode = 1001;	
					break;
				case YouTubeCredentialsException.ErrorCode.ErrorWrongPassword:
					result.errorCode = 1002;
					break;
				case YouTubeCredentialsException.ErrorCode.ErrorEmptyChannelName:
					result.errorCode = 1003;
					break;
				case YouTubeCredentialsException.ErrorCode.ErrorWrongChannelName:
					result.errorCode = 1004;
					break;
				case YouTubeCredentialsException.ErrorCode.ErrorCreatingChannel:
					result.errorCode = 1005;
					break;
				case YouTubeCredentialsException.ErrorCode.ErrorNotWorkingAccount:
					result.errorCode = 1006;
					break;
				case YouTubeCredentialsException.ErrorCode.ErrorInvalidAuthToken:
					result.errorCode = 1007;
					break;
				case YouTubeCredentialsException.ErrorCode.ErrorAccountDisabled:
					result.errorCode = 1008;
					break;
				case YouTubeCredentialsException.ErrorCode.ErrorCaptchaRequired:
					result.errorCode = 1009;
					break;
				case YouTubeCredentialsException.ErrorCode.ErrorTermsNotAgreed:
					result.errorCode = 1010;
					break;
				default:
					result.errorCode = 1000;
					break;
				}
			}
			catch (Exception)
			{
				result.errorCode = 1000;
			}
			return result;
		}
		/// <summary>
		/// One process-wide slot for the native callback pointer. setCallback overwrites it with no
		/// lock held.
		/// </summary>
		static unsafe YTU_ItemUploadCallback*    g_pCallback           = null;
                
		public unsafe static void setCallback(YTU_ItemUploadCallback* pCallback)
		{ 
			g_pCallback = pCallback;
		}
		/// <summary>
		/// Adds an entry for nId only if no entry with that id exists yet, and then returns true. A
		/// duplicate id returns false and leaves the earlier entry and its uploader in place. The
		/// search and the Add happen within one hold of g_locker, so two threads cannot both add
		/// the same id.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		static private bool registerInstance(UInt64 nId, Uploader uploader, EventWaitHandle completeEvent)
		{
			bool success = false;
			Monitor.Enter(g_locker);
			try
			{
				if (g_aUploaderObjects != null)
				{
					UploaderObject newItem;
					bool existing = false;
					for (int i = 0; i < g_aUploaderObjects.Count; i++)
					{
						UploaderObject item = g_aUploaderObjects[i];
						if (item != null && item.Id == nId)
						{
							existing = true;
							break;
						}
					}
					if (!existing)
					{
						newItem = new UploaderObject(nId, uploader, completeEvent);
						g_aUploaderObjects.Add(newItem);
						success = true;
					}	
				}
			}
			finally
			{
				Monitor.Exit(g_locker);
			}
			return success;
		}
		/// <summary>
		/// Removes the first entry with nId and returns true, or returns false if there is none.
		/// Breaking right after RemoveAt stops the index loop from running on over a shifted list.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		static private bool unregisterInstance(UInt64 nId)
		{
			bool success = false;
			Monitor.Enter(g_locker);
			try
			{
				if (g_aUploaderObjects != null)
				{
					for (int i = 0; i < g_aUploaderObjects.Count; i++)
					{
						UploaderObject item = g_aUploaderObjects[i];
						if (item != null && item.Id == nId)
						{
							g_aUploaderObjects.RemoveAt(i);
							success = true;
							break;
						}
					}
				}
			}
			finally
			{
				Monitor.Exit(g_locker);
			}
			return success;
		}
		/// <summary>
		/// Maps a category string to an index into CategoryList. The default is index 3, or 0 if
		/// the list has three or fewer entries, and null or empty input returns that default. An
		/// exact case-insensitive match in GetCategoryList(true) is taken first. Otherwise the
		/// first entry in GetCategoryList(false) that equals the text, or is contained in it,
		/// ignoring case, wins.
		/// </summary>
		int parseVideoCategory(string strCategory)
		{
			CategoryList catList = new CategoryList();   				

			int nSelection = 3;
			if (nSelection >= catList.Count)
			{
				nSelection = 0;
			}
			if (String.IsNullOrEmpty(strCategory))
			{
				return nSelection;
			}
			string[] aCategories = catList.GetCategoryList(true);
			if (aCategories != null)
			{
				for (int i = 0; i < aCategories.Length; i++)
				{
					string strCat = (string)aCategories.GetValue(i);
					if (String.Compare(strCategory, strCat, true) == 0)
					{
						nSelection = i;
						return nSelection;
					}
				};
			}
			// Lower-casing both sides makes the containment test case-insensitive. For example,
			// the input "Sports news" selects a label "Sports", if that label is present.
			string strCategoryL = strCategory.ToLower();
			string[] aCategoriesLabels = catList.GetCategoryList(false);
			if (aCategoriesLabels != null)
			{
				for (int i = 0; i < aCategoriesLabels.Length; i++)
				{
					string strCategoryLabel = (string)aCategoriesLabels.GetValue(i);
					if (String.Compare(strCategory, strCategoryLabel, true) == 0 || strCategoryL.Contains(strCategoryLabel.ToLower()))
					{
						nSelection = i;
						break;
					}
				};
			}
			return nSelection;
		}
		/// <summary>
		/// Replaces each of &amp; &lt; &gt; " ' with an underscore rather than an entity, so those
		/// characters are lost but cannot break XML markup. For example, "A&amp;B &lt;1&gt;"
		/// becomes "A_B _1_". Null and empty input come back unchanged.
		/// </summary>
		string escapeXmlText(string strText)
		{
			if (String.IsNullOrEmpty(strText)) return strText;
			StringBuilder sb = new StringBuilder(strText);
			sb.Replace("&", "_");
			sb.Replace("<", "_");
			sb.Replace(">", "_");
			sb.Replace("\"", "_");
			sb.Replace("'", "_");
			return sb.ToString();
		}
		#region IDisposable Members

		protected virtual void Dispose( [MarshalAs(UnmanagedType.U1)] bool bDisposing)
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize( this );
		}

		#endregion
	}
}
