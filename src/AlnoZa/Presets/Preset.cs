using System.Globalization;

namespace AlnoZa.Presets
{
    /// <summary>
    /// One output format: the file type and the audio and video settings the converter encodes
    /// with. Bitrates are in kbit/s. An empty VideoCodec makes an audio-only preset.
    /// </summary>
    public class Preset
    {
        /// <summary>AudioFormat value: the source's sound is kept as it is.</summary>
        public const int AudioFormatCopy = -2;

        /// <summary>AudioFormat value: no sound in the output.</summary>
        public const int AudioFormatNone = -1;

        public string Name { get; set; } = "";
        public string Description { get; set; } = "";
        public string Category { get; set; } = "";
        /// <summary>File extension without the dot, such as "mp3".</summary>
        public string Extension { get; set; } = "";
        /// <summary>ffmpeg's name of the output container, such as "mp4".</summary>
        public string Container { get; set; } = "";
        /// <summary>ffmpeg's name of the video encoder, such as "libx264"; empty for sound only.</summary>
        public string VideoCodec { get; set; } = "";
        public string AdditionalParams { get; set; } = "";

        /// <summary>One of the MediaConverter audio format codes, or AudioFormatCopy / AudioFormatNone.</summary>
        public int AudioFormat { get; set; }
        public int AudioBitrate { get; set; }
        public int AudioSampleRate { get; set; }
        public int AudioChannels { get; set; }

        public int VideoBitrate { get; set; }
        public int VideoWidth { get; set; }
        public int VideoHeight { get; set; }
        public double VideoFrameRate { get; set; }

        public bool IsAudioOnly()
        {
            return string.IsNullOrEmpty(VideoCodec);
        }

        /// <summary>The preset's settings on one line, for logs.</summary>
        public string AsString()
        {
            return string.Format(CultureInfo.InvariantCulture,
                "{0} [{1}] .{2} container={3} vcodec={4} {5}x{6} {7}fps {8}kbps; acodec={9} {10}kbps {11}Hz {12}ch {13}",
                Name, Category, Extension, Container, VideoCodec, VideoWidth, VideoHeight, VideoFrameRate,
                VideoBitrate, AudioFormat, AudioBitrate, AudioSampleRate, AudioChannels, AdditionalParams);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
