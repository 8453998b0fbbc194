/*
 * Adds a preset category selector to a host main form and keeps it in step with the form's
 * existing preset combo box. Init stores the logger, form and property provider, then finds the
 * preset combo and paste button by name, narrows and shifts the preset combo, and hooks the form's
 * SizeChanged. The host then calls DoAction: the first SetPresetList builds the category combo
 * between those two controls and fills it from the preset collection. Picking a category saves its
 * index through the provider and refills the preset combo with only that category's presets,
 * restoring a saved preset index. The Converting, ResetPreset and LicKeyDlg actions use the
 * category combo, so they need SetPresetList to have run first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using static AlnoZa.AppFxApi.Defs;
using AlnoZa.Controls;
using AlnoZa.Presets;
using AlnoZa.Resources;
using AlnoZa.Utils;

namespace AlnoZa.YTConverterAppExt
{
    public class AppExtender : IAppExtender
    {
        /// <summary>
        /// Static, so every instance shares the logger last passed to Init; each method logs
        /// through it, so Init must run before anything else.
        /// </summary>
        protected static ILogWriter Log;
        protected Form parentMainForm;
        protected IPropsCache propsCache;
        /// <summary>
        /// Same object as propsCache, cast with as, so it is null when the host's object is not a
        /// PropsProvider; it reads and saves the selected category and preset indices.
        /// </summary>
        protected PropsProvider provider;

        /// <summary>
        /// Set once, cleared on the first ModifyForm call so the category combo is created and
        /// added only once.
        /// </summary>
        protected bool firstTimeModifyFormCall;
        protected ComboBox cmbCategory;
        protected ComboBox cmbPreset;
        protected Button btnPaste;

        /// <summary>
        /// Supplied by the host through SetPresetList or LicKeyDlg; its Categories and Presets
        /// lists feed both combos.
        /// </summary>
        protected PresetCollection presets;

        public AppExtender()
        {
            firstTimeModifyFormCall = true;
        }

        public virtual void Init(ILogWriter log, Form mainForm, ILocalizedFormList locMgr,
            IPropsCache propsCacheAndProvider, IPropMan propman, string regKey)
        {
            Log = log;
            Log.Debug("AppExtender.Init()");

            parentMainForm = mainForm;

            propsCache = propsCacheAndProvider;
            provider = propsCacheAndProvider as PropsProvider;

            parentMainForm.SizeChanged += MainForm_SizeChanged;

            ActionManager();

            Log.Debug("AppExtender.Init. Registering mainForm.SizeChanged()");
        }

        void MainForm_SizeChanged(object sender, EventArgs e)
        {
            if (cmbCategory != null)
            {
                // The category combo has no anchor, so after a resize its Top is copied from the
                // preset combo to keep both on one row.
                cmbCategory.Top = cmbPreset.Top;
            }
        }

        private void ActionManager()
        {
            Log.Debug("AppExtender::ActionManager() looking up controls");

            // Found by name among the form's top-level controls; the as cast yields null if the
            // control is missing.
            cmbPreset = (parentMainForm.Controls["cmbPreset"] as ComboBox);
            // Narrows the combo and moves it 117 pixels right to leave room for the category
            // combo, e.g. Left 200 becomes 317.
            cmbPreset.Width = 325;
            var x = 117 + cmbPreset.Left;
            cmbPreset.Left = x;

            btnPaste = (parentMainForm.Controls["buttonPaste"] as Button);

            Log.Debug("AppExtender::ActionManager() controls adjusted");
        }

        public virtual object DoAction(string action, Form form, object obj1, object obj2, object obj3 = null)
        {
			// The string is parsed to ACT; obj3 is not passed on.
			return this.DoAction(Helper<ACT>.StringToEnum(action), form, obj1, obj2);
        }
        
        public virtual object DoAction(ACT action, Form form, object obj1, object obj2, object obj3 = null)
		{
            object retval = null;
            if (Log.IsInfoEnabled)
            {
                Log.Info("AppExtender.DoAction(" + action + ")");
            }
            try
            {
                switch (action)
                {
                    case ACT.SetPresetList:
                        presets = obj1 as PresetCollection;
                        ModifyForm();
                        break;
                    case ACT.Converting:
                        // Keeps the category combo enabled or disabled exactly as the preset combo
                        // is during a conversion.
                        cmbCategory.Enabled = cmbPreset.Enabled;
                        break;
                    case ACT.ResetPreset:
                        // Reloading the categories sets SelectedIndex, which in turn reloads the
                        // preset list.
                        cmbCategory.Top = cmbPreset.Top;
                        LoadCategories();
                        break;
                    case ACT.LicKeyDlg:
                        // Replaces the collection and refills only the presets for the current
                        // category; the category list is not rebuilt.
                        presets = obj1 as PresetCollection;
                        LoadPresets(cmbCategory.SelectedIndex);
                        break;
                    case ACT.SetCurrentPreset:
                    case ACT.OpenMediaFileContextMenu:
                    case ACT.Empty:
                    case ACT.HideMainformContextMenu:
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed; retval stays null for every action.
                Log.Error("DoAction catched Exception: " + ex.Message);
            }
            return retval;
		}

        protected virtual void ModifyForm()
        {
            if (firstTimeModifyFormCall)
            {
                firstTimeModifyFormCall = false;

                cmbCategory = new ComboBox();
                cmbCategory.Name = "cmbCategory";

                // Placed 15 pixels right of the paste button and ending 10 pixels before the
                // preset combo, e.g. paste Left 10 and Width 80 give Left 105, and preset Left 317
                // gives Width 202.
                cmbCategory.Left = 15 + btnPaste.Left + btnPaste.Width;
                cmbCategory.Top = cmbPreset.Top;
                cmbCategory.Width = cmbPreset.Left - cmbCategory.Left - 10;
                cmbCategory.Anchor = AnchorStyles.None;

                cmbCategory.DropDownStyle = ComboBoxStyle.DropDownList;
                // Also fires when code sets SelectedIndex, so LoadCategories both saves the index
                // and loads the presets through this handler.
                cmbCategory.SelectedIndexChanged += (s, x) =>
                {
                    provider.set(PN.PN_SEL_CATEGORY_INDEX.ToString(), cmbCategory.SelectedIndex);
                    LoadPresets(cmbCategory.SelectedIndex);
                };

                parentMainForm.Controls.Add(cmbCategory);

                // The flag is already cleared, so with no collection yet the combo stays empty
                // until ResetPreset calls LoadCategories.
                if (presets == null)
                {
                    return;
                }

                LoadCategories();
            }
        }

        private void LoadCategories()
        {
            int n = -1;
            if (Log.IsTraceEnabled)
            {
                Log.Trace("AppExtender getting preset categories and last selected index.");
            }
            cmbCategory.Items.Clear();
            foreach (var s in presets.Categories)
            {
                // Category names are used as resource keys; the raw name is shown when no text is
                // found.
                string text = CommonData.ResourceManager.GetString(s);
                cmbCategory.Items.Add(string.IsNullOrEmpty(text) ? s : text);
            }

            // Default is the current SelectedIndex, -1 right after Clear.
            n = provider.get(PN.PN_SEL_CATEGORY_INDEX.ToString(),
                cmbCategory.SelectedIndex);

            if (cmbCategory.Items.Count > 0)
            {
                // An invalid saved index falls back to the first category, e.g. saved 5 with 3
                // items gives 0.
                if ((n == -1) || (n > cmbCategory.Items.Count - 1))
                {
                    n = 0;
                }
            }
            else
            {
                n = -1;
            }

            cmbCategory.SelectedIndex = n;
        }

        private void LoadPresets(int n)
        {
            int num;
            IList<Preset> list;

            if (Log.IsTraceEnabled)
            {
                Log.Trace("AppExtender. Setting preset list");
            }

            // -1 means no category is selected, so every preset is listed.
            if (n != -1)
            {
                num = provider.get(PN.PN_SEL_PRESET_INDEX.ToString(),
                    (presets.DefaultPreset));

                list = FilterAvailablePresets(cmbCategory.SelectedIndex);
                SetPresetComboItems(GuiLib.CreateCustomItemsList(list));

                // The saved index is a position in the filtered list, not in the full collection.
                SelectPreset(num);
            }
            else
            {
                SetPresetComboItems(GuiLib.CreateCustomItemsList(presets.Presets));
                if (cmbPreset.Items.Count > 0)
                {
                    cmbPreset.SelectedIndex = 0;
                }
                cmbPreset.Enabled = true;
            }
        }

        public void SetPresetComboItems(IList<CustomListItem<CustomListItemRow>> items)
        {
            if (Log.IsTraceEnabled)
            {
                Log.Trace("AppExtender.SetPresetComboItems");
            }
            this.cmbPreset.Items.Clear();
            foreach (CustomListItem<CustomListItemRow> item in items)
            {
                // The visible text is the first row's text of each item.
                this.cmbPreset.Items.Add(new ComboBoxItem<CustomListItem<CustomListItemRow>>(item, item[0].Text));
            }
        }

        private void SelectPreset(int n)
        {
            if (Log.IsTraceEnabled)
            {
                Log.Trace("AppExtender setting selected preset index");
            }
            if (cmbPreset.Items.Count > 0)
            {
                // An out-of-range index selects the first preset instead.
                if ((n > -1) && (n < cmbPreset.Items.Count))
                {
                    cmbPreset.SelectedIndex = n;
                }
                else
                {
                    cmbPreset.SelectedIndex = 0;
                }
            }
        }

        private IList<Preset> FilterAvailablePresets(int n)
        {
            if (Log.IsTraceEnabled)
            {
                Log.Trace("AppExtender.FilterAvailablePresets");
            }
            // Out-of-range indices are clamped to the first category.
            if ((n < 0) || (n >= cmbCategory.Items.Count))
            {
                n = 0;
            }
            IList<Preset> list = new List<Preset>();
            // Matches on the raw category name, not the translated text shown in the combo.
            string text = presets.Categories[n];
            foreach (Preset current in presets.Presets)
            {
                if (current.Category == text)
                {
                    list.Add(current);
                }
            }
            return list;
        }

        /// <summary>
        /// No properties are exposed; both overloads return null.
        /// </summary>
        public virtual object Get(string name)
        {
            return null;
        }

        public virtual object Get(PN name)
        {
            return null;
        }
    }
}
