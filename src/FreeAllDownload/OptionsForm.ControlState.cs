/*
 * Sets up and lays out the controls of the options dialog. It shows the activation or trial status
 * and places the license link. It places optionsPanel below the license area, shows proxy fields
 * to match the selected mode, and fills the link labels. It also fits the example file name to its
 * label. InitializeOptionControls stores licenseLinkTop on its first run, and later runs shift the
 * link from that stored value. LayoutOptionControls also refreshes the example name label, which
 * is first shortened to fit and then repositioned. SetNecessaryTab stores currentTab, which
 * GetNecessaryTabPage later maps to a page.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing;
using AlnoZa.Utils;
using AlnoZa.Controls;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;

namespace FreeAllDownload
{
    using StringTable = global::StringTable.StringTable;
	public partial class OptionsForm : OptionsFormBase
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void RefreshLabelLayout()
		{
			// Keeps exampleNameLabel 2 pixels to the right of exampleLabel. It is run after the label
			// text changes.
			exampleNameLabel.Left = exampleLabel.Right + 2;
		}
		
		/// <summary>
		/// Repositions controls after layout-affecting changes. The connections spinner moves only
		/// when repositionConnections is true.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void LayoutOptionControls(bool repositionConnections = false)
		{
			UpdateGpuLogo();
			UpdateOriginalNameLabel();

			newVersionButton.Left = mainTabControl.Right - newVersionButton.Width;

			if (repositionConnections)
			{
				int afterLabel = connectionsLabel.Right + 16;
				int beforeBanner = gpuLogoPicture.Left - accelerationConnectionsUpDown.Width - 18;
				// The spinner takes the larger of two left edges. Example: connectionsLabel.Right
				// 100 gives 116; gpuLogoPicture.Left 300 with a 50-wide spinner gives 232. It
				// lands at 232, near the logo, and never closer to the label than 16 pixels.
				accelerationConnectionsUpDown.Location = new Point(Math.Max(afterLabel, beforeBanner), accelerationConnectionsUpDown.Top);
			}

			PositionFormControls();
			// Calls the format-selection handler directly, passing videoQualityCombo as sender and
			// null event arguments.
			OnFormatSelectionChanged(videoQualityCombo, null);

			// With the M3U option disabled, these controls move up into the row of
			// m3uPlaylistCheck. The spinner sits 3 pixels higher to line up with the check box.
			if (!provider.@get<bool>(Defs.PN.EnableM3UOption.ToString()))
			{
				limitTitleCheck.Top = m3uPlaylistCheck.Top;
				maxTitleLengthUpDown.Top = m3uPlaylistCheck.Top - 3;
			}

			bool isActivated = provider.getBool(Defs.PN.IsActivated.ToString());

			if (isActivated)
			{
				// Sizes the link to its measured text height plus 2 pixels, so the panel placed
				// below it clears wrapped text.
				Graphics graphics = premiumPage.CreateGraphics();
				licenseLink.Height = (int)graphics.MeasureString(licenseLink.Text, licenseLink.Font).Height + 2;
			}

			// Activated: 10 pixels below the license link. Otherwise: 14 pixels below the
			// activation key box.
			optionsPanel.Top = isActivated ? licenseLink.Top + licenseLink.Height + 10 : activationKeyTextBox.Top + activationKeyTextBox.Height + 14;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private int GetRemainingTrialDays()
		{
			// A missing expiry date yields default(DateTime), making the difference hugely
			// negative and the day count negative.
			DateTime expiryDate = provider.@get<DateTime>(Defs.PN.ExpiryDate.ToString(), default(DateTime));
			TimeSpan remaining = expiryDate - DateTime.Now;
			// TimeSpan.Days counts whole days only, truncated toward zero. So 1 day 23 hours gives
			// 1, and 20 hours gives 0.
			return remaining.Days;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitializeOptionControls()
		{
			// Zero marks "not yet recorded". Capturing the designer position once keeps repeated
			// calls from compounding the shift.
			if (licenseLinkTop == 0)
			{
				licenseLinkTop = licenseLink.Top;
			}

			bool isActivated = provider.getBool(Defs.PN.IsActivated.ToString());
			int remainingDays = GetRemainingTrialDays();

			if (isActivated)
			{
				// Only a positive day count uses the days-left format; zero or negative shows the
				// plain activated text.
				if (remainingDays > 0)
				{
					activationStatusLabel.Text = string.Format(GetDaysLeftText(), remainingDays);
				}
				else
				{
					activationStatusLabel.Text = GetActivatedText();
				}
			}

			int shift = 3;

			if (this.dpiX > 96f)
			{
				licenseLink.Font = connectionsLabel.Font;
			}

			if (!isActivated)
			{
				// Unactivated: longer link text (137 characters or more) moves up 9 pixels instead
				// of 3.
				shift = licenseLink.Text.Length >= 137 ? -9 : -3;
			}

			licenseLink.Top = licenseLinkTop + shift;

			activationStatusLabel.Enabled = isActivated;
			licenseLink.Enabled = !isActivated;
			// The key entry controls are usable only while not activated, the opposite of the
			// status label.
			activationKeyLabel.Enabled = activationKeyTextBox.Enabled = activateButton.Enabled = !isActivated;

			if (isActivated)
			{
				Graphics graphics = premiumPage.CreateGraphics();
				licenseLink.Height = (int)graphics.MeasureString(licenseLink.Text, licenseLink.Font).Height + 2;
			}

			optionsPanel.Top = isActivated ? licenseLink.Top + licenseLink.Height + 10 : activationKeyTextBox.Top + activationKeyTextBox.Height + 14;

			if (isActivated)
			{
				// Activated mode raises the spinner's ceiling to the acceleration connection
				// limit.
				accelerationConnectionsUpDown.Maximum = Main.MAX_NR_OF_CONNECTIONS_WITH_ACCELERATION;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitializeLinkLabels()
		{
			websiteLink.Links.Clear();

			string rootUrl = AlnoZa.Utils.LocaleUtils.FormatDvsStringWithCultureName(
				AlnoZa.Utils.DvsUrls.CompanyWwwRootUrlLangTemplate, false, 0);

			// Indexes the last character, then appends a string-table suffix when that character
			// is not '/'.
			if (rootUrl[rootUrl.Length - 1] != '/')
			{
				rootUrl = rootUrl + StringTable.GetString(50232);
			}

			string websiteUrl = rootUrl + AlnoZa.Utils.DvsUrls.GuidesUrlPart + StringTable.GetString(50238);
			websiteLink.Links.Add(0, websiteUrl.Length, websiteUrl);

			helpLink.Links.Clear();

			string guideUrl = AlnoZa.Utils.LocaleUtils.FormatDvsStringWithCultureID(
				AlnoZa.Utils.DvsUrls.CompanyWwwRootUrlLangTemplate, CultureInfo.CurrentUICulture.LCID.ToString(), false, 0, false);

			if (!guideUrl.EndsWith(StringTable.GetString(50360)))
			{
				guideUrl = guideUrl + StringTable.GetString(50366);
			}

			// Builds the guide address from the culture-ID root, the guides part and the
			// application title with one substring replaced, then a string-table suffix.
			guideUrl = guideUrl + AlnoZa.Utils.DvsUrls.GuidesUrlPart + provider.getString(Defs.PN.AppTitle.ToString()).Replace(StringTable.GetString(50372), StringTable.GetString(50378)) + StringTable.GetString(50384);

			helpLink.Links.Add(0, guideUrl.Length, guideUrl);

			accelerationHelpLink.Links.Clear();
			// The acceleration help link opens the same guide address as helpLink.
			accelerationHelpLink.Links.Add(0, guideUrl.Length, guideUrl);

			licenseLink.Links.Clear();

			string separator = StringTable.GetString(50396);
			string subscriptionText = string.Format(GetBuySubscriptionText(), Main.SUBSCRIPTION_PRICE).Replace(StringTable.GetString(50402), StringTable.GetString(50410));
			// The '|' marks where the clickable part begins. Without it the method returns,
			// leaving licenseLink's text as is and with no links.
			int splitIndex = subscriptionText.IndexOf('|');

			if (splitIndex == -1)
			{
				return;
			}

			string textBefore = subscriptionText.Substring(0, splitIndex).TrimEnd();
			string linkText = subscriptionText.Substring(splitIndex + 1);

			licenseLink.Text = textBefore + separator + linkText;
			// The link covers only the text after the separator. Example: textBefore "Buy" (3) and
			// a 1-character separator start the link at 4. Its data is a LinkType value rather
			// than an address.
			licenseLink.Links.Add(textBefore.Length + separator.Length, linkText.Length, OptionsForm.LinkType.BuySubscription);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateProxyFields()
		{
			bool showBasic = false;
			bool showExtended = false;

			// Index 2 shows user, password, address and port. Any other positive index shows only
			// user and password. Index 0 or -1 hides all of them.
			if (proxyModeCombo.SelectedIndex == 2)
			{
				showExtended = true;
				showBasic = true;
			}
			else if (proxyModeCombo.SelectedIndex > 0)
			{
				showBasic = true;
				showExtended = false;
			}
			else
			{
				showBasic = false;
				showExtended = false;
			}

			proxyUserTextBox.Visible = showBasic;
			proxyUserLabel.Visible = showBasic;

			proxyAddressLabel.Visible = showExtended;
			proxyAddressTextBox.Visible = showExtended;


			proxyPortTextBox.Visible = showExtended;
			proxyPasswordLabel.Visible = showBasic;

			proxyPasswordTextBox.Visible = showBasic;
			portLabel.Visible = showExtended;

		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateOriginalNameLabel()
		{
			string originalName = AlnoZa.DialogForms.StringResources.OriginalName;
			string displayName = TruncateTextToWidth(MakeName(originalName, true));

			exampleNameLabel.Text = string.Format(StringTable.GetString(50416), displayName);

			RefreshLabelLayout();

			ToolTipHelper.SetToolTip(exampleNameLabel, exampleNameLabel.Text.Replace(StringTable.GetString(50430), StringTable.GetString(50438)));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string TruncateTextToWidth(string text)
		{
			Size labelSize = exampleNameLabel.Size;
			// Leaves a 40-pixel margin inside the label width.
			int maxWidth = labelSize.Width - 40;
			int removedChars = 0;

			string result = text;
			int width = (int)this.GetGraphics().MeasureString(result, exampleNameLabel.Font).Width;

			while (width > maxWidth)
			{
				// Each pass cuts one more character from the end of the original text and appends
				// a string-table suffix. For a 20-character name, the passes try 19, 18, 17
				// characters and so on, until the measured width fits.
				result = text.Substring(0, text.Length - removedChars++ - 1) + StringTable.GetString(50444);
				width = (int)this.GetGraphics().MeasureString(result, exampleNameLabel.Font).Width;
			}

			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private TabPage GetNecessaryTabPage()
		{

			TabPage page;
			OptionsForm.TabType tab = currentTab;

			switch (tab)
			{
				case TabType.Premium:
					page = premiumPage;
					break;

				case TabType.General:
					page = generalPage;
					break;

				case TabType.Output:
					page = folderTab;
					break;
				case TabType.Filename:
					page = fileNamePage;
					break;

				case TabType.Tags:
					// The Tags tab may be removed from the control; the General page is used
					// instead.
					if (mainTabControl.TabPages.Contains(tagsPage))
					{
						page = tagsPage;
					}
					else
					{
						page = generalPage;
					}
					break;

				case TabType.Advanced:
					page = advancedPage;
					break;

				case TabType.Proxy:
					page = proxyPage;
					break;

				case TabType.Accounts:
					page = accountsPage;
					break;

				default:
					page = generalPage;
					break;
			}
			return page;
			
		}

		#region Public

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetNecessaryTab(OptionsForm.TabType tab)
		{
			// Only records the choice; GetNecessaryTabPage resolves it to a page.
			currentTab = tab;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetFocusToProxyOptions()
		{
		}
		#endregion
	}

}
