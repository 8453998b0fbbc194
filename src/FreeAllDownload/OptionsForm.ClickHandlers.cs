/*
 * Handles the options dialog's user actions: license activation, link and folder buttons, linked
 * checkboxes, output-format selection and reordering of list view items. CheckActivation runs on
 * the UI thread, locks the key input, builds an ActivationData and starts RunActivationThread on a
 * new thread. That thread calls the PerformRegistration delegate and maps any exception to an
 * ActivationResult with error codes. It then clears the activationInProgress flag it shares with
 * CheckActivation and hands the result to AfterPerformRegistration if the form's handle exists.
 * The move handlers swap cloned items with their neighbours and then call OnNameOptionChanged.
 */
using System;
using System.IO;
using System.Windows.Forms;

using AlnoZa.AppFx;	
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using AlnoZa.VideoFileToIPOD_EXTERN;
using AlnoZa.dlhpr_extern;

using AlnoZa.DialogForms;

using AlnoZa.Presets;
using AlnoZa.AppFxApi;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.YouTubeResources;
using System.Threading;

namespace FreeAllDownload
{
	/// <summary>
	/// Display application Options dialog
	/// </summary>
	public partial class OptionsForm : OptionsFormBase
	{
		#region Functions

		private void CheckActivation( object sender, EventArgs e )
		{
			string licenseKey = activationKeyTextBox.Text.Trim();

			// The key is trimmed first, so a key of only spaces counts as empty and the click does
			// nothing.
			if ( string.IsNullOrEmpty( licenseKey ) )
			{
				return;
			}

			if ( activationInProgress )
			{
				return;
			}

			// The flag is set before the thread starts, so a second click returns at the guard
			// above; RunActivationThread clears it.
			activationInProgress = true;
			activationKeyTextBox.Enabled = false;
			activateButton.Enabled = false;

			string hardwareId = "";
			string orderNumber = "40267";

			// The serial number of the disk holding the system folder is sent as the license
			// serial.
			var diskSerialNumber =
				AlnoZa.Utils.SysUtils.GetDiskSerialNumber(
					Environment.GetFolderPath( Environment.SpecialFolder.System ) ).ToString();

			var activationData = new ActivationData(
				licenseKey,			// LicenseKey
				diskSerialNumber,	// LicenseSerial
				"",
				hardwareId,			// HardwareId
				orderNumber,		// OrderNumber
				"",
				""
			);

			// Registration runs on a separate thread, so the dialog keeps processing messages
			// while it waits.
			var thread = new Thread( RunActivationThread );
			thread.Start( activationData );
		}

		private void RunActivationThread( object data )
		{
			// Thread entry point; anything other than an ActivationData ends the thread at once.
			if ( !( data is ActivationData ) )
			{
				return;
			}

			logWriter.Debug( "Performing Activation" );

			var activationData = data as ActivationData;

			// This empty result is what gets reported when no PerformRegistration delegate is
			// attached.
			ActivationResult result = new ActivationResult();
			try
			{
				if ( PerformRegistration != null )
				{
					result = PerformRegistration( activationData );
				}
			}
			catch ( SubscriptionMgrException exc )
			{
				// Subscription manager errors keep their own system and custom codes; any other
				// exception is reported as 100001 in both fields.
				result = new ActivationResult {	ErrorCode = exc.SystemError, ExtendedErrorCode = exc.CustomError };
				logWriter.Debug( string.Concat( new object[] { "SystemError", exc.SystemError, "CustomError", exc.CustomError, "Details", exc.ToString() } ) );
			}
			catch ( Exception exc )
			{
				result = new ActivationResult { ErrorCode = 100001, ExtendedErrorCode = 100001 };
				logWriter.Debug( string.Concat( "PassportInfo", exc.ToString() ) );
			}
			// Clearing the flag before reporting lets the next click start a new attempt.
			activationInProgress = false;

			// If the form's window handle does not exist, the result is logged but never
			// delivered.
			if ( IsHandleCreated )
			{
				AfterPerformRegistration( result );
			}

			logWriter.Debug( "Activation finished" );
		}

		#endregion

		#region Event Handlers

		private void OnInputKeyPress( object sender, KeyPressEventArgs e )
		{
			// Only characters above 'A' are converted, so 'b' becomes 'B' while 'A' itself and
			// digits pass through unchanged.
			if ( e.KeyChar > 'A' )
			{
				e.KeyChar = e.KeyChar.ToString().ToUpperInvariant()[ 0 ];
			}
		}

		private void OnPlaceholderEvent( object sender, EventArgs e )
		{
		}

		private void OnResetFolderClicked( object sender, EventArgs e )
		{
			folderTextBox.Text = ( parent as Main ).GetDefaultOutputFolder();
		}

		private void OnLimitEnabledChanged( object sender, EventArgs e )
		{
			// The connection count can be edited only while accelerated download is checked.
			accelerationConnectionsUpDown.Enabled = acceleratedDownloadCheck.Checked;
			connectionsLabel.Enabled = acceleratedDownloadCheck.Checked;
		}

		private void OnProxyModeChanged( object sender, EventArgs e )
		{
			UpdateProxyFields();
		}

		private void OnAboutCudaClicked( object sender, EventArgs e )
		{
			string url = BrareniaUrls.AboutCuda;

			// If no transcoder type is stored, it reads as 0; only the ATI type switches to the
			// ATI page, and every other value keeps the CUDA page.
			if ( provider.get< int >( Defs.PN.TranscoderAvailableType.ToString(), 0 ) == ( int ) EGpuTranscoder.kGpu_ATI )
			{
				url = BrareniaUrls.AboutAti;
			}

			// A nonzero return is treated as failure and only logged.
			if ( NetUtils.OpenUrlInBrowser( url ) != 0 )
			{
				logWriter.Error( "Failed to launch browser with url: " + url );
			}
		}

		private void OnLinkLabelClicked( object sender, LinkLabelLinkClickedEventArgs e )
		{
			// Link tags other than these two cases fall through the switch and do nothing.
			LinkType tag = (LinkType) e.Link.LinkData;

			switch ( tag )
			{
			case LinkType.BuySubscription:
				if ( NetUtils.OpenStoreUrl() != 0 )
				{
					logWriter.Error( "Failed to open store url" );
				}
				return;

			case LinkType.InstallToolbar:
				if ( InstallToolbar != null )
				{
					InstallToolbar();
				}
				break;
			}
		}

		private void OnSecondOptionChanged( object sender, EventArgs e )
		{
			// The combined browser checkbox copies its state to both per-browser checkboxes.
			ieMenuCheck.Checked = browserMenuCheck.Checked;
			firefoxMenuCheck.Checked = browserMenuCheck.Checked;
		}

		private void OnFirstOptionChanged( object sender, EventArgs e )
		{
			// The combined checkbox is checked when at least one browser is checked.
			browserMenuCheck.Checked = ieMenuCheck.Checked || firefoxMenuCheck.Checked;
		}

		private void OnBrowseFolderClicked( object sender, EventArgs e )
		{
			// The dialog is preselected only with a folder that exists.
			if ( Directory.Exists( folderTextBox.Text ) )
			{
				folderBrowserDialog.SelectedPath = folderTextBox.Text;
			}

			if ( folderBrowserDialog.ShowDialog() == DialogResult.OK )
			{
				SetFolderText( folderBrowserDialog.SelectedPath );
			}
		}

		private void OnFormatSelectionChanged( object sender, EventArgs e )
		{
			// Index 0 disables conversion; the combo index doubles as the index into presets, so
			// both lists must stay in the same order.
			convertCheck.Enabled = videoQualityCombo.SelectedIndex > 0;

			WebMediaFormatType format = MediaFormatHelper.GetFormatByExt( presets[ videoQualityCombo.SelectedIndex ].Extension );

			string formatName;
			switch ( format )
			{
			case WebMediaFormatType.MEDIA_FORMAT_TYPE_MP4:
				formatName = "MP4";
				break;

			case WebMediaFormatType.MEDIA_FORMAT_TYPE_3GP:
				formatName = "3GP";
				break;

			case WebMediaFormatType.MEDIA_FORMAT_TYPE_WEBM:
				formatName = "WebM";
				break;

			case WebMediaFormatType.MEDIA_FORMAT_TYPE_FLV:
				formatName = "FLV";
				break;

			default:
				formatName = "video";
				break;
			}

			// For an MP4 preset, this is Strings.ConvertTo followed by "MP4".
			convertCheck.Text = string.Concat( Strings.ConvertTo, formatName );
		}

		#endregion

		#region Config List View handlers

		private void OnMoveItemsUp( object sender, EventArgs e )
		{
			// If the first selected item is already at index 0, nothing moves; the list only
			// regains focus.
			if ( itemsListView.SelectedIndices.Count != 0 && itemsListView.SelectedIndices[ 0 ] < 1 )
			{
				itemsListView.Focus();
				return;
			}

			itemsListView.BeginUpdate();

			foreach ( int index in itemsListView.SelectedIndices )
			{
				// Each selected item is swapped with its upper neighbour through clones, and the
				// selection and focus follow it.
				ListViewItem newItem = itemsListView.Items[ index ].Clone() as ListViewItem;

				itemsListView.Items[ index ] = itemsListView.Items[ index - 1 ].Clone() as ListViewItem;
				itemsListView.Items[ index - 1 ] = newItem;

				itemsListView.Focus();
				itemsListView.Items[ index ].Selected = false;
				itemsListView.Items[ index - 1 ].Focused = true;
				itemsListView.Items[ index - 1 ].Selected = true;
				itemsListView.Items[ index - 1 ].EnsureVisible();
			}

			itemsListView.EndUpdate();

			// Reports the new order through OnNameOptionChanged, as the move-down handler does.
			OnNameOptionChanged( sender, e );
		}

		private void OnMoveItemsDown( object sender, EventArgs e )
		{
			int selectedCount = itemsListView.SelectedIndices.Count;

			// With 5 items, a last selected index of 4 exceeds 3, so nothing moves.
			if ( selectedCount != 0 && itemsListView.SelectedIndices[ selectedCount - 1 ] > itemsListView.Items.Count - 2 )
			{
				itemsListView.Focus();
				return;
			}

			itemsListView.BeginUpdate();

			// Going from the last selected item backwards keeps moves from overlapping: with 1 and
			// 2 selected, item 2 moves to 3 first, then item 1 moves to 2.
			for ( int selected = selectedCount - 1; selected >= 0; selected-- )
			{
				int index = itemsListView.SelectedIndices[ selected ];
				ListViewItem newItem = itemsListView.Items[ index ].Clone() as ListViewItem;

				itemsListView.Items[ index ] = itemsListView.Items[ index + 1 ].Clone() as ListViewItem;
				itemsListView.Items[ index + 1 ] = newItem;

				itemsListView.Focus();
				itemsListView.Items[ index ].Selected = false;
				itemsListView.Items[ index + 1 ].Focused = true;
				itemsListView.Items[ index + 1 ].Selected = true;
				itemsListView.Items[ index + 1 ].EnsureVisible();
			}

			itemsListView.EndUpdate();

			OnNameOptionChanged( sender, e );
		}

		#endregion
	}
}
