using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using AlnoZa.Utils;

namespace AlnoZa.VideoUtils
{
    /// <summary>
    /// Converts downloaded files one after another on a worker thread, with Debian's ffmpeg and the
    /// audio and video settings last set by setAudioPreset / setVideoPreset. Each task reports its
    /// start, progress in percent, a changed output name, and its end or an error (the ffmpeg exit
    /// code, -1 when ffmpeg can't be started) through the handler fields, on the worker thread.
    /// </summary>
    public class MediaConverter
    {
        public delegate void OnConversionStartEventHandler(ulong id, object userData);
        public delegate void OnProgressEventHandler(ulong id, double progress);
        public delegate void OnCompletedEventHandler(ulong id);
        public delegate void OnOutputNameChangedEventHandler(object userData, string newOutputName);
        public delegate void OnErrorEventHandler(ulong id, int error);

        public OnConversionStartEventHandler conversionStartEventHandler;
        public OnProgressEventHandler progressEventHandler;
        public OnCompletedEventHandler completedEventHandler;
        public OnOutputNameChangedEventHandler outputNameChanged;
        public OnErrorEventHandler errorEventHandler;

        /// <summary>0: normal priority, 1: conversions run at low priority.</summary>
        public static int convPriority;

        /// <summary>
        /// 1 asks for GPU acceleration: ffmpeg then uses a hardware decoder where the machine has
        /// one, and software where it has none.
        /// </summary>
        public static int acceleratorActivated;

        /// <summary>When false, an existing output file is kept and the task writes to a new name.</summary>
        public bool overrideExistingFiles;

        /// <summary>ffmpeg encoders by the audio format codes of the presets.</summary>
        static readonly string[] AudioEncoders = { "libmp3lame", "aac", "libvorbis", "pcm_s16le", "flac", "ac3", "mp2" };

        static readonly object presetLock = new object();
        static Settings currentSettings = new Settings { AudioFormat = 0, AudioBitrate = 128, AudioSampleRate = 44100, AudioChannels = 2 };

        class Settings
        {
            public int AudioFormat, AudioBitrate, AudioSampleRate, AudioChannels, VideoBitrate, VideoWidth, VideoHeight;
            public string VideoCodec, Container;
            public double VideoFrameRate;
            public bool KeepAspectRatio;

            public Settings Clone()
            {
                return (Settings)MemberwiseClone();
            }
        }

        class ConversionTask
        {
            public ulong Id;
            public string Input, Output;
            public object UserData;
            public bool CopyAudio;
            public Settings Settings;
            public Process Process;
            public bool Removed;
        }

        // ffmpeg's messages as the converter and the DVD muxer stand-in read them.
        internal static readonly Regex DurationPattern = new Regex(@"Duration:\s*(\d+):(\d+):(\d+(?:\.\d+)?)");
        internal static readonly Regex TimePattern = new Regex(@"time=\s*(\d+):(\d+):(\d+(?:\.\d+)?)");

        readonly ILogWriter log;
        readonly object sync = new object();
        readonly List<ConversionTask> queue = new List<ConversionTask>();
        ConversionTask current;
        Thread worker;
        ulong lastId;

        public MediaConverter(ILogWriter log)
        {
            this.log = log;
        }

        /// <summary>The sound settings of the tasks added from now on (bitrate in kbit/s).</summary>
        public static void setAudioPreset(int format, int bitrate, int sampleRate, int channels)
        {
            lock (presetLock)
            {
                Settings s = currentSettings.Clone();
                s.AudioFormat = format;
                s.AudioBitrate = bitrate;
                s.AudioSampleRate = sampleRate;
                s.AudioChannels = channels;
                currentSettings = s;
            }
        }

        /// <summary>
        /// The picture settings of the tasks added from now on: ffmpeg's encoder and container names
        /// (an empty codec drops the picture), frames per second, bitrate in kbit/s and frame size
        /// (0 keeps the source's). With keepAspectRatio the picture is fitted into the frame size.
        /// </summary>
        public static void setVideoPreset(string codec, string container, double frameRate, int bitrate,
            int width, int height, bool keepAspectRatio)
        {
            lock (presetLock)
            {
                Settings s = currentSettings.Clone();
                s.VideoCodec = codec;
                s.Container = container;
                s.VideoFrameRate = frameRate;
                s.VideoBitrate = bitrate;
                s.VideoWidth = width;
                s.VideoHeight = height;
                s.KeepAspectRatio = keepAspectRatio;
                currentSettings = s;
            }
        }

        /// <summary>
        /// Queues the conversion of input into output with the current settings; copyAudio keeps
        /// the source's sound as it is. With startNow the worker starts at once, otherwise at the
        /// next start(). Returns the task's id.
        /// </summary>
        public ulong addTask(string input, string output, object userData, bool copyAudio, bool startNow)
        {
            ConversionTask task;
            lock (presetLock)
                task = new ConversionTask { Input = input, Output = output, UserData = userData, CopyAudio = copyAudio, Settings = currentSettings };
            lock (sync)
            {
                task.Id = ++lastId;
                queue.Add(task);
            }
            if (log != null && log.IsDebugEnabled)
                log.Debug("MediaConverter: task " + task.Id + " queued: " + input + " -> " + output);
            if (startNow)
                start();
            return task.Id;
        }

        /// <summary>Starts the worker if it is not running and tasks are queued.</summary>
        public void start()
        {
            lock (sync)
            {
                if (worker != null || queue.Count == 0)
                    return;
                worker = new Thread(Work) { IsBackground = true, Name = "MediaConverter" };
                worker.Priority = convPriority == 1 ? ThreadPriority.BelowNormal : ThreadPriority.Normal;
                worker.Start();
            }
        }

        public bool isQueuedTasks()
        {
            lock (sync)
                return queue.Count > 0;
        }

        /// <summary>True when no task is queued or running.</summary>
        public bool isFinished
        {
            get
            {
                lock (sync)
                    return current == null && queue.Count == 0;
            }
        }

        /// <summary>Drops the tasks of userData; a running one is stopped and its output deleted.</summary>
        public void removeTask(object userData)
        {
            removeTasks(new List<object> { userData });
        }

        public void removeTasks(IList<object> userData)
        {
            lock (sync)
            {
                queue.RemoveAll(t => userData.Contains(t.UserData));
                if (current != null && userData.Contains(current.UserData))
                    Stop(current);
            }
        }

        public void removeAllTasks()
        {
            lock (sync)
            {
                queue.Clear();
                if (current != null)
                    Stop(current);
            }
        }

        void Stop(ConversionTask task)
        {
            task.Removed = true;
            try
            {
                if (task.Process != null && !task.Process.HasExited)
                    task.Process.Kill();
            }
            catch (InvalidOperationException)
            {
                // It ended meanwhile.
            }
            catch (Win32Exception)
            {
            }
        }

        void Work()
        {
            while (true)
            {
                ConversionTask task;
                lock (sync)
                {
                    if (queue.Count == 0)
                    {
                        current = null;
                        worker = null;
                        return;
                    }
                    task = queue[0];
                    queue.RemoveAt(0);
                    current = task;
                }

                if (!overrideExistingFiles && File.Exists(dlhpr.LocalPath(task.Output)))
                {
                    task.Output = FileUtils.AppendIndexToFileName(task.Output);
                    if (outputNameChanged != null)
                        outputNameChanged(task.UserData, task.Output);
                }
                if (conversionStartEventHandler != null)
                    conversionStartEventHandler(task.Id, task.UserData);

                int result;
                try
                {
                    result = Convert(task);
                }
                catch (Exception ex)
                {
                    if (log != null)
                        log.Error("MediaConverter: task " + task.Id + " failed: " + ex);
                    result = -1;
                }

                // The task counts as done before its end is reported.
                lock (sync)
                    current = null;
                if (task.Removed)
                    continue;
                if (result == 0)
                {
                    if (progressEventHandler != null)
                        progressEventHandler(task.Id, 100.0);
                    if (completedEventHandler != null)
                        completedEventHandler(task.Id);
                }
                else if (errorEventHandler != null)
                {
                    errorEventHandler(task.Id, result);
                }
            }
        }

        /// <summary>Converts the task's file; returns 0 or the error.</summary>
        int Convert(ConversionTask task)
        {
            string input = dlhpr.LocalPath(task.Input);
            string target = dlhpr.LocalPath(task.Output);
            string folder = Path.GetDirectoryName(Path.GetFullPath(target));
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            // ffmpeg can't write over its own input: such a task writes beside it first.
            bool sameFile = string.Equals(Path.GetFullPath(input), Path.GetFullPath(target), StringComparison.OrdinalIgnoreCase);
            string written = sameFile ? Path.Combine(folder, Path.GetFileNameWithoutExtension(target) + ".converting" + Path.GetExtension(target)) : target;

            int exitCode = RunFfmpeg(task, BuildArguments(task, input, written));
            if (exitCode != 0 || task.Removed)
            {
                TryDelete(written);
                return exitCode;
            }
            if (sameFile)
            {
                File.Delete(target);
                File.Move(written, target);
            }
            return 0;
        }

        static string BuildArguments(ConversionTask task, string input, string output)
        {
            Settings s = task.Settings;
            var args = new List<string> { "-nostdin", "-y", "-hide_banner" };
            if (acceleratorActivated != 0)
                args.AddRange(new[] { "-hwaccel", "auto" });
            args.AddRange(new[] { "-i", input });

            if (string.IsNullOrEmpty(s.VideoCodec))
            {
                args.Add("-vn");
            }
            else
            {
                args.AddRange(new[] { "-map", "0:v:0?", "-map", "0:a:0?", "-c:v", s.VideoCodec });
                if (s.VideoBitrate > 0)
                    args.AddRange(new[] { "-b:v", s.VideoBitrate + "k" });
                if (s.VideoFrameRate > 0)
                    args.AddRange(new[] { "-r", s.VideoFrameRate.ToString(CultureInfo.InvariantCulture) });
                if (s.VideoWidth > 0 && s.VideoHeight > 0)
                {
                    // Encoders want even frame sizes; a fitted picture is padded to the full frame.
                    string size = s.KeepAspectRatio
                        ? string.Format("scale={0}:{1}:force_original_aspect_ratio=decrease,pad={0}:{1}:(ow-iw)/2:(oh-ih)/2,setsar=1", Even(s.VideoWidth), Even(s.VideoHeight))
                        : string.Format("scale={0}:{1},setsar=1", Even(s.VideoWidth), Even(s.VideoHeight));
                    args.AddRange(new[] { "-vf", size });
                }
                if (s.VideoCodec == "libx264")
                    args.AddRange(new[] { "-pix_fmt", "yuv420p" });
            }

            if (task.CopyAudio || s.AudioFormat == -2)
            {
                args.AddRange(new[] { "-c:a", "copy" });
            }
            else if (s.AudioFormat < 0 || s.AudioFormat >= AudioEncoders.Length)
            {
                args.Add("-an");
            }
            else
            {
                string encoder = AudioEncoders[s.AudioFormat];
                args.AddRange(new[] { "-c:a", encoder });
                if (s.AudioBitrate > 0 && encoder != "pcm_s16le" && encoder != "flac")
                    args.AddRange(new[] { "-b:a", s.AudioBitrate + "k" });
                if (s.AudioSampleRate > 0)
                    args.AddRange(new[] { "-ar", s.AudioSampleRate.ToString(CultureInfo.InvariantCulture) });
                if (s.AudioChannels > 0)
                    args.AddRange(new[] { "-ac", s.AudioChannels.ToString(CultureInfo.InvariantCulture) });
            }

            if (!string.IsNullOrEmpty(s.Container))
                args.AddRange(new[] { "-f", s.Container });
            args.Add(output);

            var line = new StringBuilder();
            foreach (string arg in args)
                line.Append(line.Length == 0 ? "" : " ").Append(Quote(arg));
            return line.ToString();
        }

        static int Even(int size)
        {
            return size + size % 2;
        }

        /// <summary>Runs ffmpeg, reporting progress from its messages; returns its exit code.</summary>
        int RunFfmpeg(ConversionTask task, string arguments)
        {
            if (log != null && log.IsDebugEnabled)
                log.Debug("MediaConverter: ffmpeg " + arguments);
            var info = new ProcessStartInfo("ffmpeg", arguments)
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                CreateNoWindow = true
            };
            Process process;
            try
            {
                process = Process.Start(info);
            }
            catch (Win32Exception ex)
            {
                if (log != null)
                    log.Error("MediaConverter: ffmpeg can't be started: " + ex.Message);
                return -1;
            }
            using (process)
            {
                lock (sync)
                    task.Process = process;
                if (task.Removed)
                    Stop(task);
                try
                {
                    process.PriorityClass = convPriority == 1 ? ProcessPriorityClass.BelowNormal : ProcessPriorityClass.Normal;
                }
                catch (Exception)
                {
                }

                double duration = 0;
                var messages = new StringBuilder();
                ReadMessages(process, line =>
                {
                    Match m;
                    if (duration <= 0 && (m = DurationPattern.Match(line)).Success)
                        duration = Seconds(m);
                    else if (duration > 0 && (m = TimePattern.Match(line)).Success)
                    {
                        double percent = Math.Min(100.0, Seconds(m) * 100.0 / duration);
                        if (percent > 0 && !task.Removed && progressEventHandler != null)
                            progressEventHandler(task.Id, percent);
                    }
                    else if (line.Length > 0 && messages.Length < 8192)
                        messages.AppendLine(line);
                });
                process.WaitForExit();
                if (process.ExitCode != 0 && !task.Removed && log != null)
                    log.Error("MediaConverter: ffmpeg exited with " + process.ExitCode + ": " + messages);
                return process.ExitCode;
            }
        }

        /// <summary>Hands each line of ffmpeg's messages to onLine as it comes.</summary>
        internal static void ReadMessages(Process process, Action<string> onLine)
        {
            var text = new StringBuilder();
            int c;
            // ffmpeg ends its running status line with '\r' and other lines with '\n'.
            while ((c = process.StandardError.Read()) >= 0)
            {
                if (c != '\r' && c != '\n')
                {
                    text.Append((char)c);
                    continue;
                }
                onLine(text.ToString());
                text.Length = 0;
            }
        }

        internal static double Seconds(Match m)
        {
            return int.Parse(m.Groups[1].Value) * 3600 + int.Parse(m.Groups[2].Value) * 60
                + double.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture);
        }

        /// <summary>One ffmpeg argument, quoted for its command line.</summary>
        internal static string Quote(string arg)
        {
            return "\"" + arg.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        static void TryDelete(string path)
        {
            try
            {
                if (File.Exists(path))
                    File.Delete(path);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
