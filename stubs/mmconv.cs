// Stands in for the native media converter (mmconv) that the download engine calls to join a
// video-only stream with its sound and to repack a downloaded sound stream. It runs Debian's ffmpeg:
// 0 is success, otherwise ffmpeg's exit code, or -1 when ffmpeg can't be started.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace AlnoZa.VideoUtils
{
    public static class mmconv
    {
        // ffmpeg's messages from the last run that failed.
        public static string LastError { get; private set; }

        // The video of videoIn and the sound of audioIn into output, copied as they are; encoded for
        // output's container when they can't be copied into it. An output whose name tells no
        // container becomes an MP4 file.
        public static int uniteStreams(string videoIn, string audioIn, string output)
        {
            int result = Ffmpeg("-i", videoIn, "-i", audioIn, "-map", "0:v:0", "-map", "1:a:0", "-c", "copy", output);
            if (result != 0)
                result = Ffmpeg("-i", videoIn, "-i", audioIn, "-map", "0:v:0", "-map", "1:a:0", output);
            if (result != 0)
                result = Ffmpeg("-i", videoIn, "-i", audioIn, "-map", "0:v:0", "-map", "1:a:0", "-c", "copy", "-f", "mp4", output);
            return result;
        }

        // The sound of input into output: copied for MP4-type outputs, encoded for the others
        // (.mp3, .ogg, .opus, .wav, .flac) as the extension asks. An output whose name tells no
        // container gets the sound copied into an MP4 file.
        public static int audioConvRaw(string input, string output)
        {
            string codec;
            switch (Path.GetExtension(output).ToLowerInvariant())
            {
                case ".mp3": codec = "libmp3lame"; break;
                case ".ogg": case ".oga": codec = "libvorbis"; break;
                case ".opus": codec = "libopus"; break;
                case ".wav": codec = "pcm_s16le"; break;
                case ".flac": codec = "flac"; break;
                default: codec = "copy"; break;
            }
            int result = Ffmpeg("-i", input, "-vn", "-c:a", codec, output);
            if (result != 0 && codec == "copy")
                result = Ffmpeg("-i", input, "-vn", output);
            if (result != 0 && codec == "copy")
                result = Ffmpeg("-i", input, "-vn", "-c:a", "copy", "-f", "mp4", output);
            return result;
        }

        static int Ffmpeg(params string[] args)
        {
            var line = new StringBuilder("-nostdin -y -loglevel error");
            foreach (string arg in args)
                line.Append(' ').Append(MediaConverter.Quote(AlnoZa.Utils.dlhpr.LocalPath(arg)));
            var info = new ProcessStartInfo("ffmpeg", line.ToString())
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                CreateNoWindow = true
            };
            try
            {
                using (Process p = Process.Start(info))
                {
                    string messages = p.StandardError.ReadToEnd();
                    p.WaitForExit();
                    if (p.ExitCode != 0)
                        LastError = messages;
                    return p.ExitCode;
                }
            }
            catch (Win32Exception ex)
            {
                LastError = ex.Message;
                return -1;
            }
        }
    }
}
