using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace AlnoZa.Presets
{
    /// <summary>
    /// The presets of a profile file and their categories, in file order. The file is
    /// &lt;Presets DefaultPreset="n" DefaultCategory="name"&gt; holding one &lt;Preset .../&gt;
    /// per format, its settings in attributes named like Preset's properties.
    /// </summary>
    public class PresetCollection
    {
        public IList<Preset> Presets { get; private set; } = new List<Preset>();

        /// <summary>Every category that a preset names, in the order they first appear.</summary>
        public IList<string> Categories { get; private set; } = new List<string>();

        /// <summary>Index in Presets of the preset selected when the user chose none.</summary>
        public int DefaultPreset { get; set; }

        public string DefaultCategory { get; set; } = "";

        /// <summary>
        /// Replaces the content with the profile in path. Throws when the file is missing or is
        /// no valid profile.
        /// </summary>
        public void Load(string path)
        {
            var document = new XmlDocument();
            document.Load(path);
            XmlElement root = document.DocumentElement;
            if (root == null || root.Name != "Presets")
                throw new FormatException("Not a presets profile: " + path);

            var presets = new List<Preset>();
            var categories = new List<string>();
            foreach (XmlElement node in root.GetElementsByTagName("Preset"))
            {
                var preset = new Preset
                {
                    Name = Text(node, "Name"),
                    Description = Text(node, "Description"),
                    Category = Text(node, "Category"),
                    Extension = Text(node, "Extension"),
                    Container = Text(node, "Container"),
                    VideoCodec = Text(node, "VideoCodec"),
                    AdditionalParams = Text(node, "AdditionalParams"),
                    AudioFormat = Number(node, "AudioFormat"),
                    AudioBitrate = Number(node, "AudioBitrate"),
                    AudioSampleRate = Number(node, "AudioSampleRate"),
                    AudioChannels = Number(node, "AudioChannels"),
                    VideoBitrate = Number(node, "VideoBitrate"),
                    VideoWidth = Number(node, "VideoWidth"),
                    VideoHeight = Number(node, "VideoHeight"),
                    VideoFrameRate = string.IsNullOrEmpty(Text(node, "VideoFrameRate")) ? 0
                        : double.Parse(Text(node, "VideoFrameRate"), CultureInfo.InvariantCulture)
                };
                presets.Add(preset);
                if (!categories.Contains(preset.Category))
                    categories.Add(preset.Category);
            }

            Presets = presets;
            Categories = categories;
            DefaultPreset = Math.Max(0, Math.Min(Number(root, "DefaultPreset"), presets.Count - 1));
            DefaultCategory = Text(root, "DefaultCategory");
        }

        static string Text(XmlElement node, string name)
        {
            return node.GetAttribute(name);
        }

        static int Number(XmlElement node, string name)
        {
            string text = node.GetAttribute(name);
            return string.IsNullOrEmpty(text) ? 0 : int.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
