/*
 * Fills the options dialog's combo boxes from saved preferences and handles the registration step
 * and what the UI does after it. Each Load method keeps the current selection if the box already
 * has one. Otherwise it reads a stored index from provider. It then rebuilds the item list and
 * clamps the selection to a valid index, falling back to the first item. OnRegistrationWork is a
 * DoWork handler that calls the PerformRegistration delegate and turns exceptions into an
 * ActivationResult. AfterPerformRegistration moves to the UI thread, shows the outcome and, on
 * success, raises the connection limits.
 */
using System;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.SubscriptionMgr2;

namespace FreeAllDownload
{
    public partial class OptionsForm : OptionsFormBase
    {
        /// <summary>
        /// Clearing first lets this run more than once without the same keys being added again to
        /// the shared DelimiterChoices.
        /// </summary>
        private static void BuildDelimiterChoices()
        {
            DelimiterChoices.Clear();
            DelimiterChoices.Add("_", StringResources.Underline);
            DelimiterChoices.Add(".", StringResources.Dot);
            DelimiterChoices.Add(",", StringResources.Comma);
            DelimiterChoices.Add("-", StringResources.Dash);
            DelimiterChoices.Add(" ", StringResources.Space);
            DelimiterChoices.Add("", StringResources.None);
        }

        #region PRIVATE: Get/Set comboboxes values
        /// <summary>
        /// Only one site is offered, so the selection is always index 0.
        /// </summary>
        private void LoadCookieSite()
        {
            cookieSiteBox.Items.Clear();
            cookieSiteBox.Items.Add(VideoSite.NicoVideo.ToString());
            cookieSiteBox.SelectedIndex = 0;
        }

        private void LoadUpdateSettings()
        {
            // SelectedIndex is -1 when nothing is selected, as on first fill. A later reload keeps
            // the user's pick instead of reverting to the stored preference.
            int idx = updateCheckCombo.SelectedIndex;

            if (idx == -1)
            {
                idx = provider.get(Defs.PN.CheckForUpdatesIndex.ToString(), 0);
            }

            updateCheckCombo.Items.Clear();
            updateCheckCombo.Items.Add(Main.CHECK_FOR_NEW_VERSION_VALUES[0]);
            updateCheckCombo.Items.Add(Main.CHECK_FOR_NEW_VERSION_VALUES[1]);

            // Out-of-range stored values fall back to the first entry. For example, a stored 5
            // gives 0, since there are only two items.
            updateCheckCombo.SelectedIndex = (idx >= 0 && idx < updateCheckCombo.Items.Count) ? idx : 0;
            // Update checks are editable only when the stored activation flag is true. A
            // successful activation in AfterPerformRegistration enables them.
            updateCheckCombo.Enabled = provider.get(Defs.PN.IsActivated.ToString(), false);
        }

        /// <summary>
        /// Translates a stored cookie policy into a combo index whose order matches the list in
        /// LoadCookiePolicy. Stored 1 maps to index 2 (Firefox) and 100 maps to index 1 (Internal).
        /// Any unlisted value maps to 0 (None).
        /// </summary>
        private int MapCookiePolicy(int value)
        {
            switch (value)
            {
                case 0:
                    return 0;
                case 1:
                    return 2;
                case 2:
                    return 3;
                case 3:
                    return 4;
                case 4:
                    return 5;
                default:
                    break;
            }

            if (value == 100)
                return 1;

            return 0;
        }

        private void LoadCookiePolicy()
        {
            int index = cookiePolicyBox.SelectedIndex;

            if (index == -1)
            {
                // Only the stored value needs mapping, because an existing SelectedIndex is
                // already a combo index.
                index = MapCookiePolicy(provider.get(Defs.CommonPN.CookiePolicy.ToString(), 0));
            }

            cookiePolicyBox.Items.Clear();
            cookiePolicyBox.Items.Add("None");
            cookiePolicyBox.Items.Add("Internal");
            cookiePolicyBox.Items.Add("Firefox");
            cookiePolicyBox.Items.Add("Chrome");
            cookiePolicyBox.Items.Add("Chromium");
            cookiePolicyBox.Items.Add("Edge");

            cookiePolicyBox.SelectedIndex = (index >= 0 && index < cookiePolicyBox.Items.Count) ? index : 0;
        }

        private void LoadProxyMode()
        {
            int index = proxyModeCombo.SelectedIndex;

            if (index == -1)
            {
                // The stored proxy value is used directly as the index, so the item order below
                // must match the stored numbering.
                index = provider.get(Defs.CommonPN.UseProxy.ToString(), 0);
            }

            proxyModeCombo.Items.Clear();
            proxyModeCombo.Items.Add(GlobalConst.CommonPN.ProxySetting.No);
            proxyModeCombo.Items.Add(GlobalConst.CommonPN.ProxySetting.System);
            proxyModeCombo.Items.Add(GlobalConst.CommonPN.ProxySetting.Manual);

            proxyModeCombo.SelectedIndex = (index >= 0 && index < proxyModeCombo.Items.Count) ? index : 0;
        }

        private void LoadClearHistory()
        {
            int clearHistoryPeriod = clearHistoryCombo.SelectedIndex;

            if (clearHistoryPeriod == -1)
            {
                // With no stored value this defaults to 1, the second history period.
                clearHistoryPeriod = provider.get(Main.PreferenceKeys.ClearHistoryIndex.ToString(), 1);
            }

            clearHistoryCombo.Items.Clear();
            clearHistoryCombo.Items.Add(Main.CLEAR_HISTORY_VALUES[0]);
            clearHistoryCombo.Items.Add(Main.CLEAR_HISTORY_VALUES[1]);
            clearHistoryCombo.Items.Add(Main.CLEAR_HISTORY_VALUES[2]);

            clearHistoryCombo.SelectedIndex = (clearHistoryPeriod >= 0 && clearHistoryPeriod < clearHistoryCombo.Items.Count) ? clearHistoryPeriod : 0;
        }

        #endregion

        private void OnRegistrationWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // A missing or wrong argument returns with e.Result left unset. A null
            // PerformRegistration does the same.
            if (e.Argument == null || !(e.Argument is ActivationData)) return;

            ActivationData activationData = (ActivationData)e.Argument;

            try
            {
                if (PerformRegistration != null)
                {
                    e.Result = PerformRegistration(activationData);
                }
            }
            catch (SubscriptionMgrException ex)
            {
                ActivationResult errorResult = new ActivationResult();

                // The manager's own codes are passed through so AfterPerformRegistration can
                // report the specific failure.
                errorResult.ErrorCode = ex.SystemError;
                errorResult.ExtendedErrorCode = ex.CustomError;

                e.Result = errorResult;

                logWriter.Debug("SystemError: " + ex.SystemError + " CustomError: " + ex.CustomError + " Message: " + ex.ToString());
            }
            catch (Exception ex)
            {
                ActivationResult errorResult = new ActivationResult();

                // Any other exception gets the same fixed value in both codes.
                errorResult.ErrorCode = 100001;
                errorResult.ExtendedErrorCode = 100001;

                e.Result = errorResult;

                logWriter.Debug("Unhandled exception from SubscriptionMgr: " + ex.ToString());
            }

        }

        public void AfterPerformRegistration(ActivationResult res)
        {
            // Invoke reruns this method on the UI thread and then returns, so the control updates
            // below only happen on that thread.
            if (InvokeRequired)
            {
                AfterRegistrationHandler wrk = new AfterRegistrationHandler(AfterPerformRegistration);
                Invoke(wrk, new object[] { res });
                return;
            }

            UpdateControlValues();
            logWriter.Debug("Activation result error: " + res.WebServerActivationInfo);

            int regResultCode;

            // ErrorCode takes precedence. For example, ErrorCode 0 with ExtendedErrorCode 7 gives
            // 7, while ErrorCode 5 gives 5 whatever the extended code is.
            if (res.ErrorCode == 0)
            {
                regResultCode = res.ExtendedErrorCode;
            }
            else
            {
                regResultCode = res.ErrorCode;
            }

            SubscriptionHelper.ShowRegistrationResult(res, this);
            SubscriptionHelper.GetRegistrationResultString(regResultCode);

            // Success needs both a zero code and activation state 1. Maximum is raised before
            // Value because NumericUpDown throws when Value exceeds Maximum.
            if (regResultCode == 0 && res.WebServerActivationState == 1)
            {
                updateCheckCombo.Enabled = true;
                accelerationConnectionsUpDown.Maximum = Main.MAX_NR_OF_CONNECTIONS_WITH_ACCELERATION;
                accelerationConnectionsUpDown.Value = Main.DEFAULT_NR_OF_CONNECTIONS_WITH_ACCELERATION;
                provider.set(Main.PreferenceKeys.NumberOfConnections.ToString(), Main.DEFAULT_NR_OF_CONNECTIONS_WITH_ACCELERATION);

                proxyConnectionsUpDown.Maximum = Main.MAX_NR_OF_CONNECTIONS_WITH_ACCELERATION;
                proxyConnectionsUpDown.Value = Main.DEFAULT_NR_OF_CONNECTIONS_THROUGH_PROXY;
            }

            // Re-enabled whatever the outcome, so the user can try another key.
            activationKeyTextBox.Enabled = true;
            activateButton.Enabled = true;
        }

    }
}
