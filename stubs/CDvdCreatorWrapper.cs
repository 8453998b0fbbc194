// Stands in for the native DVD muxer (the TaldeBex DVD creator library behind CDvdCreatorWrapper.wr_*),
// which authors a DVD-Video folder from the movies it is given. It runs Debian's ffmpeg: each movie is
// encoded as a DVD MPEG-2 program stream (ffmpeg's pal-dvd or ntsc-dvd target, with the movie's output
// bitrates and channels) into the temp folder, then moved into <output>/VIDEO_TS as its title set's
// first VOB file: VTS_01_1.VOB for the first movie, VTS_02_1.VOB for the second, and so on. ffmpeg
// can't write the navigation files (VIDEO_TS.IFO, VTS_nn_0.IFO, their .BUP copies), so there are none.
// wr_start runs until done and throws when ffmpeg fails; wr_cancel stops it from another thread.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;

namespace AlnoZa.TaldeBex
{
    public static class CDvdCreatorWrapper
    {
        private class Movie
        {
            public string Path;
            public TDVSVideoStreamOptions Video;
            public TDVSAudioStreamOptions Audio;
            public double Duration;
        }

        private static readonly object sync = new object();
        private static List<Movie> movies = new List<Movie>();
        private static OnProgressCallback progressCallback;
        private static OnStatusCallback statusCallback;
        private static bool pal;
        private static string tmpDirectory, outputDirectory;
        private static Process running;
        private static volatile bool cancelled;

        public static void wr_create()
        {
            lock (sync)
            {
                movies = new List<Movie>();
                pal = false;
                tmpDirectory = outputDirectory = null;
                cancelled = false;
            }
        }

        public static void wr_setProgressDelegate(OnProgressCallback callback)
        {
            progressCallback = callback;
        }

        public static void wr_setStatusDelegate(OnStatusCallback callback)
        {
            statusCallback = callback;
        }

        public static void wr_setPal(bool isPal)
        {
            pal = isPal;
        }

        /// <summary>Adds a movie; nId receives its id for the output formats.</summary>
        public static void wr_movieAdd(string path, ref int nId)
        {
            lock (sync)
            {
                movies.Add(new Movie { Path = dlhpr.LocalPath(path) });
                nId = movies.Count - 1;
            }
        }

        /// <summary>The output video settings of movie nId; nStreamId -1 is its first video stream.</summary>
        public static void wr_addOutputVideoFormat(int nId, int nStreamId, TDVSVideoStreamOptions options)
        {
            movies[nId].Video = options;
        }

        /// <summary>The output audio settings of movie nId; nStreamId -1 is its first audio stream.</summary>
        public static void wr_addOutputAudioFormat(int nId, int nStreamId, TDVSAudioStreamOptions options)
        {
            movies[nId].Audio = options;
        }

        public static void wr_setTmpDirectory(string path)
        {
            tmpDirectory = dlhpr.LocalPath(path);
        }

        public static void wr_setOutputDirectory(string path)
        {
            outputDirectory = dlhpr.LocalPath(path);
        }

        /// <summary>Authors the VIDEO_TS folder; progress goes to the progress delegate as a fraction of the whole.</summary>
        public static void wr_start()
        {
            string videoTs = Path.Combine(outputDirectory, "VIDEO_TS");
            Directory.CreateDirectory(videoTs);
            Directory.CreateDirectory(Path.Combine(outputDirectory, "AUDIO_TS"));
            string work = string.IsNullOrEmpty(tmpDirectory) ? outputDirectory : tmpDirectory;
            double total = 0, done = 0;
            foreach (Movie movie in movies)
                total += movie.Duration = ProbeDuration(movie.Path);
            for (int i = 0; i < movies.Count && !cancelled; i++)
            {
                string vob = string.Format("VTS_{0:00}_1.VOB", i + 1);
                string encoded = Path.Combine(work, vob);
                Encode(movies[i], encoded, done, total);
                if (cancelled)
                    break;
                string target = Path.Combine(videoTs, vob);
                if (File.Exists(target))
                    File.Delete(target);
                File.Move(encoded, target);
                done += movies[i].Duration;
            }
            if (!cancelled && progressCallback != null)
                progressCallback(1.0);
        }

        public static void wr_cancel()
        {
            cancelled = true;
            lock (sync)
            {
                try
                {
                    if (running != null && !running.HasExited)
                        running.Kill();
                }
                catch (Exception)
                {
                }
            }
        }

        private static void Encode(Movie movie, string output, double done, double total)
        {
            var args = new StringBuilder("-nostdin -y -i " + MediaConverter.Quote(movie.Path) + " -map 0:v:0 -map 0:a:0? ");
            args.Append("-target ").Append(pal ? "pal-dvd" : "ntsc-dvd");
            // DVD video is at most 9.8 Mbit/s; the movie's own bitrate is used below that.
            if (movie.Video.nBitRate > 0)
                args.Append(" -b:v ").Append(Math.Min(movie.Video.nBitRate, 9000)).Append('k');
            if (movie.Audio.nBitRate > 0)
                args.Append(" -b:a ").Append(movie.Audio.nBitRate).Append('k');
            if (movie.Audio.nChannels > 0)
                args.Append(" -ac ").Append(Math.Min(movie.Audio.nChannels, 6));
            args.Append(' ').Append(MediaConverter.Quote(output));

            var info = new ProcessStartInfo("ffmpeg", args.ToString())
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                CreateNoWindow = true
            };
            Process process;
            lock (sync)
            {
                if (cancelled)
                    return;
                try
                {
                    process = running = Process.Start(info);
                }
                catch (Win32Exception ex)
                {
                    throw new InvalidOperationException("ffmpeg can't be started: " + ex.Message);
                }
            }
            using (process)
            {
                var messages = new StringBuilder();
                MediaConverter.ReadMessages(process, line =>
                {
                    Match m = MediaConverter.TimePattern.Match(line);
                    if (m.Success && total > 0 && !cancelled && progressCallback != null)
                        progressCallback(Math.Min(1.0, (done + MediaConverter.Seconds(m)) / total));
                    else if (!m.Success && line.Length > 0 && messages.Length < 8192)
                        messages.AppendLine(line);
                });
                process.WaitForExit();
                lock (sync)
                    running = null;
                if (cancelled)
                {
                    if (File.Exists(output))
                        File.Delete(output);
                    return;
                }
                if (process.ExitCode != 0)
                    throw new InvalidOperationException("ffmpeg exited with " + process.ExitCode + ": " + messages);
            }
        }

        /// <summary>The movie's duration in seconds as ffmpeg reads it; 0 when it can't be read.</summary>
        private static double ProbeDuration(string path)
        {
            var info = new ProcessStartInfo("ffmpeg", "-nostdin -hide_banner -i " + MediaConverter.Quote(path))
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                CreateNoWindow = true
            };
            try
            {
                using (Process process = Process.Start(info))
                {
                    Match m = MediaConverter.DurationPattern.Match(process.StandardError.ReadToEnd());
                    process.WaitForExit();
                    return m.Success ? MediaConverter.Seconds(m) : 0;
                }
            }
            catch (Win32Exception)
            {
                return 0;
            }
        }
    }
}
