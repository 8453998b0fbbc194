/*
 * Wires up the application extender during startup and writes diagnostic text to two append-only
 * log files. InitializeExtender runs a fixed sequence: it loads settings, resolves the extender
 * through propman or falls back to a DummyExtender, copies conversion preferences into
 * MediaConverter statics, and finally hands the extender the logger, form, provider and registry
 * key. The static writers reach the preference provider through the static this_ cast to Main.
 * Each writer gates itself on EnableExtraDebugLogs or EnableTestLogs, and most log a failed append
 * instead of letting it escape. The extra debug lines share a running counter,
 * extraDebugLineCount, and the cpuCounter that InitCpuCounter builds.
 */
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using System;
using AlnoZa.Presets;
using AlnoZa.Utils;

using System.Diagnostics;
using System.Windows.Forms;

using AlnoZa.VideoUtils;
using AlnoZa.Controls;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeExtender()
        {
            if (Log.IsDebugEnabled)
                Log.Debug(StringTable.StringTable.Get(4890));

            Init();
            LoadSettings();
            // The settings are registered before they are read below, so the extender's Init
            // and its combos see the saved values.
            InitPropertyDescriptors();

            // If the lookup finds nothing or the object is not an IAppExtender, the DummyExtender
            // takes its place, so the Init and DoAction calls below always have a non-null target.
            this.appExtender = propman.GetCodeObject(StringTable.StringTable.Get(4940)) as IAppExtender;
            if (this.appExtender != null)
                Log.Debug(StringTable.StringTable.Get(4966));
            else
                this.appExtender = new DummyExtender();

            InitProperties();
            LoadConversionSettings();
            // This runs after InitProperties and LoadConversionSettings, and it passes the same
            // provider those methods read from.
            this.appExtender.Init(Log, this, locMgr, this.GetProvider(), propman, appRegKey);
            this.appExtender.DoAction(Defs.ACT.ModifyForm, this, this.presetCollection, null, null);

            if (Log.IsDebugEnabled)
                Log.Debug(StringTable.StringTable.Get(5016));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LoadConversionSettings()
        {
            // Both values go into static fields on MediaConverter, so every converter sees them.
            // The acceleration flag is stored as an int, either 1 or 0, not as a bool.
            MediaConverter.convPriority = this.GetProvider().getInt(PreferenceKeys.ConversionPriority.ToString());
            MediaConverter.acceleratorActivated = (this.GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.AccelerateEncoding.ToString()) ? 1 : 0);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void WriteExtraDebugLog(string sIn, int nLogLevel = 1)
        {
            // A preference of 0 turns this writer off, and so does an nLogLevel of 0 or less. With
            // the default level of 1, any non-zero preference lets the line through.
            if (((Main)this_).GetProvider().get<int>(PreferenceKeys.EnableExtraDebugLogs.ToString(), 0) == 0 || nLogLevel <= 0)
                return;

            try
            {
                Logging.AppendToFile(s_sExtraDebugFileName, sIn);
            }
            catch (Exception ex)
            {
                Logging.Debug(ex);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static String BuildItemSummary(object e)
        {
            bool bIsPlaylist = false;
            bool bAudioOnly = false;
            bool bHasOptions = false;

            // The argument must be a DliItem whose UserData is a DliItemInfo, or the member access
            // throws NullReferenceException. Only failed sub-items are classified: no StreamDefs
            // sets bIsPlaylist, a positive ConversionId sets bAudioOnly, and anything else sets
            // bHasOptions. For example, a failed item with two StreamDefs and ConversionId 3 sets
            // only bAudioOnly.
            foreach (DliItem thumbnail in ((e as DliItem).UserData as DliItemInfo).CheckedSubItems)
            {
                DliItemInfo inf = thumbnail.UserData as DliItemInfo;
                if (thumbnail.State == DliItem.ItemState.Failed)
                {
                    if (inf.StreamDefs == null || inf.StreamDefs.Count == 0)
                        bIsPlaylist = true;
                    else if (inf.ConversionId > 0)
                        bAudioOnly = true;
                    else
                        bHasOptions = true;
                }

                // Once all three flags are set, later items cannot change the result, so the loop
                // stops early.
                if (bIsPlaylist && bHasOptions && bAudioOnly)
                    break;
            }

            // When AutoDownload is off, the second and third arguments fall back to fixed strings,
            // so bHasOptions and bAudioOnly have no effect. The third argument also needs the
            // ConversionNeeded preference to be set.
            var sTmp = String.Format(
                StringTable.StringTable.Get(5066),
                bIsPlaylist ? StringTable.StringTable.Get(5106) : StringTable.StringTable.Get(5100),
                CommandLineHelper.AutoDownload ? (bHasOptions ? StringTable.StringTable.Get(5124) : StringTable.StringTable.Get(5118))
                                                : StringTable.StringTable.Get(5112),
                CommandLineHelper.AutoDownload && ((Main)this_).GetProvider().getBool(PreferenceKeys.ConversionNeeded.ToString())
                    ? (bAudioOnly ? StringTable.StringTable.Get(5142) : StringTable.StringTable.Get(5136))
                    : StringTable.StringTable.Get(5130));

            return sTmp;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void WriteTestLog(String str)
        {
            if (((Main)this_).GetProvider().get<int>(PreferenceKeys.EnableTestLogs.ToString(), 0) == 0)
                return;

            try
            {
                Logging.AppendToFile(s_sTestLogFileName, str);
            }
            catch (Exception ex)
            {
                Logging.Debug(ex);
                Log.Debug(ex.ToString());
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void WriteTestLog(DliItem it, TestResult res, bool removeSuccessfull = true)
        {
            if (((Main)this_).GetProvider().get<int>(PreferenceKeys.EnableTestLogs.ToString(), 0) == 0)
                return;

            // A preset index of 0 or below is printed as a fixed string, while a positive one is
            // printed as its number; PresetDIndex 3 gives "3".
            string sData = String.Format(StringTable.StringTable.Get(5148),
                it.Url,
                CommandLineHelper.PresetDIndex <= 0 ? StringTable.StringTable.Get(5182) : CommandLineHelper.PresetDIndex.ToString(),
                CommandLineHelper.PresetCIndex <= 0 ? StringTable.StringTable.Get(5188) : CommandLineHelper.PresetCIndex.ToString());

            // A multi-item with an Unknown result gets the per-sub-item summary. Any other
            // combination goes through the switch, where a single item with Unknown matches no
            // case and adds nothing.
            if (it.IsMultiItem && res == TestResult.Unknown)
            {
                sData += BuildItemSummary(it);
            }
            else
            {
                switch (res)
                {
                    case TestResult.DetectionSuccess: 
                        sData += String.Format(StringTable.StringTable.Get(5194));
                        break;

                    case TestResult.DownloadingSuccess: 
                        sData += String.Format(StringTable.StringTable.Get(5238));
                        break;

                    case TestResult.ConversionSuccess: 
                        sData += String.Format(StringTable.StringTable.Get(5282));
                        break;

                    case TestResult.DetectionFailed: 
                        sData += String.Format(StringTable.StringTable.Get(5216));
                        break;

                    case TestResult.DownloadingFailed: 
                        sData += String.Format(StringTable.StringTable.Get(5260));
                        break;

                    case TestResult.ConversionFailed: 
                        sData += String.Format(StringTable.StringTable.Get(5304));
                        break;
                }
            }

            // The conditional operator binds looser than ||, so the whole test is "removal
            // disabled or item belongs to a playlist". Only when that test is false does
            // removeSuccessfull pick between the other two strings.
            sData += !CommandLineHelper.RemoveUrlAfterProcessing || (it.UserData as DliItemInfo).BelongsToPlaylist ? StringTable.StringTable.Get(5338)
                                                                        : (removeSuccessfull ? StringTable.StringTable.Get(5332)
                                                                            : StringTable.StringTable.Get(5326));
            sData += StringTable.StringTable.Get(5344);

            try
            {
                Logging.AppendToFile(s_sTestLogFileName, sData);
            }
            catch (Exception ex)
            {
                Logging.Debug(ex);
                Log.Debug(ex.ToString());
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void InitCpuCounter()
        {
            // The counter instance is chosen by the current process name, and the result is kept
            // in the static cpuCounter that GetAmountOfCpu reads.
            cpuCounter = new PerformanceCounter();

            cpuCounter.CategoryName = StringTable.StringTable.Get(5350);
            cpuCounter.CounterName = StringTable.StringTable.Get(5368);
            cpuCounter.InstanceName = Process.GetCurrentProcess().ProcessName;

            try
            {
                // The first NextValue call primes the counter, because a rate counter needs an
                // earlier sample before it can return a meaningful value. If this call fails, the
                // error is only logged and cpuCounter stays assigned, so later reads may throw as
                // well.
                cpuCounter.NextValue();
            }
            catch (Exception ex)
            {
                Log.Debug(StringTable.StringTable.Get(5404) + ex.ToString());
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int GetAmountOfCpu()
        {
            // The value is divided by the logical processor count, and the cast truncates toward
            // zero; a reading of 300 on 8 processors gives 37.5, which becomes 37.
            float nAmountOfCpu = cpuCounter.NextValue() / Environment.ProcessorCount;

            return (int)nAmountOfCpu;

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void WriteExtraDebugLog(DliItem it)
        {
            // Unlike the string overload, there is no level argument here, so any positive
            // preference enables the output. Errors from the memory and CPU reads are caught and
            // logged by the handler below.
            if (((Main)this_).GetProvider().get<int>(PreferenceKeys.EnableExtraDebugLogs.ToString(), 0) > 0)
            {
                try
                {
                    // Integer division by 1024 drops the remainder.
                    long availableMemorySize = AvailableMemory.GetAvailableMemory() / 1024;
                    String cpu = GetAmountOfCpu().ToString() + StringTable.StringTable.Get(5472);
                    DliItemInfo info = it.UserData as DliItemInfo;

                    if (info != null)
                    {
                        // When no format is selected, the size is 0. The later size / 1024 is
                        // integer division, so 5000 becomes 4.
                        ulong size = (ulong)(info.GetSelectedFormat() != null ? info.GetSelectedFormat().Size : 0);

                        // The counter is pre-incremented, so each written line takes the next
                        // number. Nothing is written, and the counter is not advanced, when
                        // UserData is not a DliItemInfo.
                        var sData = String.Format(StringTable.StringTable.Get(5478),
                            /*1*/++extraDebugLineCount,             /*2*/info.StartDownloadTime,
                            /*3*/(int)info.DownloadTime.TotalSeconds, /*4*/(int)info.ConversionTime.TotalSeconds,
                            /*5*/it.Duration,                   /*6*/size / 1024,
                            /*7*/availableMemorySize,           /*8*/cpu,
                            /*9*/StringTable.StringTable.Get(5580) + (it.Title ?? StringTable.StringTable.Get(5586)),
                            /*10*/StringTable.StringTable.Get(5592) + it.Url + StringTable.StringTable.Get(5598));

                        Logging.AppendToFile(s_sExtraDebugFileName, sData);
                    }
                }
                catch (Exception ex)
                {
                    Log.Debug(StringTable.StringTable.Get(5604) + ex.ToString());
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void WriteExtraDebugLogDBG(string sFirstLine, DliItem it = null)
        {
            // The do/while(false) lets the break skip both writes. This variant needs a preference
            // of 2 or more, which is stricter than the overloads it calls; those still apply their
            // own checks.
            do
            {
                if (((Main)this_).GetProvider().get<int>(PreferenceKeys.EnableExtraDebugLogs.ToString(), 0) <= 1)
                    break;

                if (!string.IsNullOrEmpty(sFirstLine))
                    WriteExtraDebugLog(sFirstLine);

                if (it != null)
                    WriteExtraDebugLog(it);
            } while (false);
        }

        /// <summary>
        /// The body is empty, so calling this has no effect.
        /// </summary>
        public void OnCategoryChanged()
        {
        } // OnCategoryChanged

    } // public class Main

} // namespace FreeAllDownload
