using System.Collections.Generic;
using AlnoZa.Presets;
using AlnoZa.Utils;

namespace AlnoZa.Controls
{
    /// <summary>
    /// Helpers that turn data into list entries for the controls.
    /// </summary>
    public static class GuiLib
    {
        /// <summary>One entry per preset: its name, then its description when it has one.</summary>
        public static IList<CustomListItem<CustomListItemRow>> CreateCustomItemsList(IList<Preset> presets)
        {
            List<CustomListItem<CustomListItemRow>> result = new List<CustomListItem<CustomListItemRow>>();
            if (presets == null)
                return result;
            foreach (Preset preset in presets)
            {
                if (preset == null)
                    continue;
                CustomListItem<CustomListItemRow> item = new CustomListItem<CustomListItemRow>(preset, new CustomListItemRow(preset.Name));
                if (!string.IsNullOrEmpty(preset.Description))
                    item.Rows.Add(new CustomListItemRow(preset.Description));
                result.Add(item);
            }
            return result;
        }
    }
}
