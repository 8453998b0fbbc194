/*
 * Supports the main window in three ways: a layout helper that rescales and recentres controls, a
 * set of small wrappers that cast untyped arguments to WinForms types before setting a property,
 * subscribing a handler or fetching a text, and a class that compares version strings. The layout
 * helper reads the owning form's controls: Init must run first to record the base font and
 * positions, and Adjust then reapplies DPI scaling before centring. The version class keeps its
 * parsed major and minor numbers as the baseline for later comparisons.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Utils;
using AlnoZa.YouTubeResources;

namespace FreeAllDownload
{
	public partial class Main : DvsMain
	{
		private partial class DownloadWorker : LayoutAdjusterBase
		{
			private Main form;

			/// <summary>
			/// Font that linksPanel had at Init, kept so that DPI scaling always starts from the
			/// unscaled size.
			/// </summary>
			private Font baseFont;

			/// <summary>
			/// Location of presetComboBox at Init; the DPI shift is computed from it, not from the
			/// current position.
			/// </summary>
			private Point lowerPosition;

			private Point savedLocation;

			/// <summary>
			/// Must run before Adjust, because the DPI and centring steps read the values captured
			/// here.
			/// </summary>
			public override void Init(Form form = null)
			{
				base.Init(form);
				baseFont = this.form.linksPanel.Font;
				lowerPosition = this.form.presetComboBox.Location;
				savedLocation = this.form.addButton.Location;
			}

			public override void Adjust(bool isPositionChanged, bool isSizeChanged)
			{
				// DPI scaling runs before centring, so the centring step sees control widths after
				// the font has been replaced.
				AdjustOnDpiChange();
				AdjustOnCultureChange(isPositionChanged);
			}

			public override void AdjustOnCultureChange(bool isPositionChanged)
			{
				// Each control is centred against linksPanel's width with integer division; panel
				// 400 and label 121 wide gives Left = 279 / 2 = 139.
				form.FooterLinkLabel.Left = (form.linksPanel.Width - form.FooterLinkLabel.Width) / 2;
				form.HelpLinkLabel.Left = (form.linksPanel.Width - form.HelpLinkLabel.Width) / 2;
				form.statusLabel.Left = (form.linksPanel.Width - form.statusLabel.Width) / 2;
				form.downloadButton.Left = (form.linksPanel.Width - form.downloadButton.Width) / 2;
			}

			public override void AdjustOnDpiChange()
			{
				// 96 is the standard 100% DPI, so only scaled displays take this branch.
				if (form.dpiX > 96f)
				{
					// Built from baseFont rather than the current font, so repeated calls don't
					// compound: a 10 pt base stays at 9 pt however often this runs.
					form.linksPanel.Font = new Font(baseFont.FontFamily, 0.9f * baseFont.Size, baseFont.Style);
					// Moved 1 pixel up from the recorded position, so repeated calls give the same
					// spot instead of drifting.
					form.presetComboBox.Location = new Point(lowerPosition.X, lowerPosition.Y - 1);
				}
				form.linksPanel.Text = form.linksPanel.Text;
			}
		}

		/// <summary>
		/// Each wrapper casts its untyped argument to the needed WinForms type and does one
		/// assignment or subscription. A wrong type throws InvalidCastException, and handlers must
		/// already be the exact delegate type named in the cast. NoInlining keeps each wrapper a
		/// separate call frame.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetButtonUseVisualStyleBackColor(object control, bool value)
		{
			((ButtonBase)control).UseVisualStyleBackColor = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Color GetWhiteColor()
		{
			return Color.White;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetToolStripBackColor(object control, Color value)
		{
			((ToolStrip)control).BackColor = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddDropDownOpenedHandler2(object control, object handler)
		{
			((ToolStripDropDownItem)control).DropDownOpened += (EventHandler)handler;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetToolStripMenuItemCheckOnClick(object control, bool value)
		{
			((ToolStripMenuItem)control).CheckOnClick = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddCheckedChangedHandler(object control, object handler)
		{
			((ToolStripMenuItem)control).CheckedChanged += (EventHandler)handler;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetToolStripItemForeColor(object control, Color value)
		{
			((ToolStripItem)control).ForeColor = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetComboBoxDropDownStyle(object control, ComboBoxStyle value)
		{
			((ComboBox)control).DropDownStyle = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetListControlFormattingEnabled(object control, bool value)
		{
			((ListControl)control).FormattingEnabled = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddComboBoxDrawItemHandler(object control, object handler)
		{
			((ComboBox)control).DrawItem += (DrawItemEventHandler)handler;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddComboBoxMeasureItemHandler(object control, object handler)
		{
			((ComboBox)control).MeasureItem += (MeasureItemEventHandler)handler;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddComboBoxSelectedIndexChangedHandler(object control, object handler)
		{
			((ComboBox)control).SelectedIndexChanged += (EventHandler)handler;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Color GetWindowColor()
		{
			return SystemColors.Window;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetControlContextMenuStrip(object control, object menu)
		{
			((Control)control).ContextMenuStrip = (ContextMenuStrip)menu;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetControlTabStop(object control, bool value)
		{
			((Control)control).TabStop = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddMouseMoveHandler(object control, object handler)
		{
			((Control)control).MouseMove += (MouseEventHandler)handler;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetNotifyIconContextMenuStrip(object icon, object menu)
		{
			((NotifyIcon)icon).ContextMenuStrip = (ContextMenuStrip)menu;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddNotifyIconMouseClickHandler(object icon, object handler)
		{
			((NotifyIcon)icon).MouseClick += (MouseEventHandler)handler;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetPictureBoxTabStop(object control, bool value)
		{
			((PictureBox)control).TabStop = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetContainerAutoScaleMode(object control, AutoScaleMode value)
		{
			((ContainerControl)control).AutoScaleMode = value;
		}

		/// <summary>
		/// Returns the ControlCollection as object; callers cast it back before adding children.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetControlControls(object control)
		{
			return ((Control)control).Controls;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetControlName(object control, object name)
		{
			((Control)control).Name = (string)name;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddFormActivatedHandler(object form, object handler)
		{
			((Form)form).Activated += (EventHandler)handler;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddFormLoadHandler(object form, object handler)
		{
			((Form)form).Load += (EventHandler)handler;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddFormShownHandler(object form, object handler)
		{
			((Form)form).Shown += (EventHandler)handler;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddControlLocationChangedHandler(object control, object handler)
		{
			((Control)control).LocationChanged += (EventHandler)handler;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddControlHelpRequestedHandler(object control, object handler)
		{
			((Control)control).HelpRequested += (HelpEventHandler)handler;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddControlResizeHandler(object control, object handler)
		{
			((Control)control).Resize += (EventHandler)handler;
		}

		/// <summary>
		/// Does the same as ResumeControlLayoutDeferred; both call ResumeLayout with the given
		/// flag.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ResumeControlLayout(object control, bool performLayout)
		{
			((Control)control).ResumeLayout(performLayout);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void PerformControlLayout(object control)
		{
			((Control)control).PerformLayout();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void CompleteInitialization(object component)
		{
			((ISupportInitialize)component).EndInit();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ResumeControlLayoutDeferred(object control, bool performLayout)
		{
			((Control)control).ResumeLayout(performLayout);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void PerformControlLayoutDeferred(object control)
		{
			((Control)control).PerformLayout();
		}

		/// <summary>
		/// The text getters return a Strings property typed as object, so callers must cast it to
		/// string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetInternetConnectionErrorText()
		{
			return Strings.InternetConnectionError;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetNetworkConnectionRefusedText()
		{
			return Strings.NetworkConnectionRefused;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetControlTabIndex(object control, int value)
		{
			((Control)control).TabIndex = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDescriptionText()
		{
			return Strings.Description;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetResolutionText()
		{
			return Strings.Resolution;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetTryYTDownloaderLiteText()
		{
			return Strings.TryYTDownloaderLite;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetLinkLabelLinkArea(object control, LinkArea value)
		{
			((LinkLabel)control).LinkArea = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetToDownloadSingleLinkText()
		{
			return Strings.ToDownloadSingleLink;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetLinkLabelUseCompatibleTextRendering(object control, bool value)
		{
			((LinkLabel)control).UseCompatibleTextRendering = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetMakeSureYouCanSuccessfullyText()
		{
			return Strings.MakeSureYouCanSuccessfully;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetAccessVideoWithBrowserText()
		{
			return Strings.AccessVideoWithBrowser;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLinkLabelLinks(object control)
		{
			return ((LinkLabel)control).Links;
		}

		/// <summary>
		/// Returns the Link that the collection creates, covering length characters from start and
		/// carrying linkData.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object AddLinkLabelLink(object links, int start, int length, object linkData)
		{
			return ((LinkLabel.LinkCollection)links).Add(start, length, linkData);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetTemporarilyDisableSoftwareText()
		{
			return Strings.TemporarilyDisableSoftware;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetIfNetworkBehindProxyText()
		{
			return Strings.IfNetworkBehindProxy;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetConfigureOurSoftwareText()
		{
			return Strings.ConfigureOurSoftware;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetToUseProxyText()
		{
			return Strings.ToUseProxy;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetContactSupportTeamText()
		{
			return Strings.ContactSupportTeam;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDescribeProblemText()
		{
			return Strings.DescribeProblem;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetContactInternetProviderText()
		{
			return Strings.ContactInternetProvider;
		}

		/// <summary>
		/// Holds a major.minor baseline parsed from a string and says whether another version is
		/// above it. Both fields stay 0 when parsing gives up.
		/// </summary>
		internal class UpdateVersion
		{
			private int major;

			private int minor;

			/// <summary>
			/// Splits at the last '.', drops every occurrence of a looked-up text from the part
			/// before it, and parses both sides. If "3.7" does not contain the dropped text, it
			/// gives major 3 and minor 7. A string with no dot, or one whose major part is empty
			/// after removal, leaves both at 0. A null string throws.
			/// </summary>
			public UpdateVersion(string version)
			{
				int dotIndex = version.LastIndexOf('.');
				if (dotIndex == -1)
				{
					return;
				}
				string text = version.Substring(0, dotIndex).Replace(StringTable.StringTable.Lookup(44040), "");
				if (string.IsNullOrEmpty(text))
				{
					return;
				}
				if (!int.TryParse(text, out major))
				{
					major = 0;
				}
				// Everything after the last dot becomes the minor text, so "4." gives an empty
				// string, which fails to parse and yields 0.
				text = version.Substring(dotIndex + 1);
				if (!int.TryParse(text, out minor))
				{
					minor = 0;
				}
			}

			/// <summary>
			/// Unlike the constructor, this splits at the first looked-up separator. It returns
			/// false if the separator is missing, appears again later, or is the final character.
			/// </summary>
			public bool IsNewerThan(string version)
			{
				int separatorIndex = version.IndexOf(StringTable.StringTable.Lookup(44046));
				if (separatorIndex == -1)
				{
					return false;
				}
				if (version.IndexOf(StringTable.StringTable.Lookup(44052), separatorIndex + 1) != -1)
				{
					return false;
				}
				if (separatorIndex == version.Length - 1)
				{
					return false;
				}
				string majorText = version.Substring(0, separatorIndex);
				string minorText = version.Substring(separatorIndex + 1);
				// int.Parse throws FormatException here instead of returning false when either
				// side is not numeric, including an empty major side when the string starts with
				// the separator.
				return IsAboveStoredVersion(int.Parse(majorText), int.Parse(minorText));
			}

			/// <summary>
			/// Major numbers are compared first and minor only when majors are equal. With a stored
			/// 2.5, (3,0) and (2,6) are newer, while (2,5) and (1,9) are not.
			/// </summary>
			public bool IsAboveStoredVersion(int majorVersion, int minorVersion)
			{
				if (majorVersion > major)
				{
					return true;
				}
				return majorVersion == major && minorVersion > minor;
			}
		}
	}
}
