/*
 * Starts the application as a single instance per assembly name. Run first installs a crash
 * handler and the Windows Forms defaults, then tries to create a named mutex. The instance that
 * creates the mutex shows an optional splash, runs the main form and turns any exception that
 * escapes it into an error dialog. A later instance instead finds a running process with the same
 * name, forwards its own command line to that process's main window through WM_COPYDATA, brings
 * that window to the front and exits. Each small helper below makes one framework call, taking and
 * returning object so that Run casts at the call site.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.Utils;

namespace Launcher
{
    static class AppLauncher
    {
        /// <summary>
        /// Keeps the mutex created in Run reachable from a static property for the life of the
        /// process, so it cannot be collected and its name freed while the first instance is still
        /// running.
        /// </summary>
        static private Object AppMutex { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Run()
        {
            // Window message number for WM_COPYDATA, which carries a block of data to a window
            // owned by another process.
            const int WM_COPYDATA = 0x004A;

            IntPtr stackOverflowContext = IntPtr.Zero;
            SystemHelper.createCrashHandler(ref stackOverflowContext);

            // Both Windows Forms defaults must be set before the first window exists, because
            // SetCompatibleTextRenderingDefault throws once any window has been created; these
            // calls must stay ahead of the splash and the main form.
            EnableVisualStyles();
            SetCompatibleTextRendering(false);
            InitializeStartup();

            // Environment.GetCommandLineArgs puts the program path at index 0, so user arguments
            // start at index 1.
            string[] args = (string[])GetCommandLineArgs();
            string sAssemblyName = (string)GetAssemblyShortName(GetAssemblyName(GetExecutingAssembly()));
            FreeAllDownload.Main main = null;
            Splash splash = null;
            // The mutex name is the assembly's short name plus a suffix, so every copy of the same
            // executable checks against the same name.
            string sAppMutexName = (string)ConcatStrings(sAssemblyName, Programs.GetMutexSuffix());

            bool result;
            // Requests initial ownership; result is true only when this call created the mutex,
            // which means no other instance with this name is running.
            AppMutex = new Mutex(true, sAppMutexName, out result);

            if (result)
            {
                try
                {
                    // The splash image comes from a manifest resource in the assembly that defines
                    // CommonData. Any failure while loading it or showing the splash is swallowed,
                    // which leaves splash null, so the main form is then given no splash.
                    splash = Splash.ShowSplash(sAssemblyName, new Bitmap((Stream)GetManifestResourceStream2(GetTypeFromHandle(typeof(AlnoZa.Resources.CommonData).TypeHandle).Assembly, "AlnoZa.Resources.Images.logo_offer.png")));
                }
                catch
                {
                }

                try
                {
                    main = new FreeAllDownload.Main();
                    main.SetSplash(splash);
                    // Only the first user argument is examined; any later arguments are ignored
                    // here.
                    if (args.Length > 1)
                    {
                        string param = args[1];
                        // Only an argument that begins with one of the two texts is taken as a URL.
                        if (IndexOfText(param, "apalin") == 0 || IndexOfText(param, "spigotIM") == 0)
                        {
                            main.m_sUrlFromTheCommandLine = param;
                        }
                    }
                    // Blocks in the message loop until the main form closes; exceptions that
                    // escape the loop reach the handlers below.
                    RunMainForm(main);
                }
                catch (CaughtAndHandledException)
                {
                    // This exception type gets no dialog: the splash is closed and the main form
                    // reference is dropped.
                    if (splash != null)
                        CloseForm(splash);
                    main = null;
                }
                catch (TypeLoadException ex)
                {
                    if (splash != null)
                        CloseForm(splash);
                    // A TypeLoadException is reported as a system error whose text is the
                    // system-error title, a space, then the exception message.
                    string message = (string)ConcatThreeStrings(GetSystemErrorTitle(), " ", GetExceptionMessage(ex));
                    ShowRetCodeForm frmRet = new ShowRetCodeForm(Programs.GetHumanName(sAssemblyName), message, ShowRetCodeForm.Mode.SystemError);
                    SetFormIcon(frmRet, global::FreeAllDownload.Properties.Resources.main_icon);
                    frmRet.ShowModal(null);
                }
                catch (Exception ex)
                {
                    if (splash != null)
                        CloseForm(splash);
                    // Every other exception is reported as an internal error with the bare
                    // message, and the dialog also gets the program page URL substring for this
                    // assembly name. This handler must stay after the more specific catches above,
                    // or it would take their exceptions.
                    ShowRetCodeForm frmRet = new ShowRetCodeForm(Programs.GetHumanName(sAssemblyName), (string)GetExceptionMessage(ex), ShowRetCodeForm.Mode.InternalError);
                    frmRet.ProgramPageUrlSubstring = Programs.GetProgramPageUrlSubstring(sAssemblyName);
                    SetFormIcon(frmRet, global::FreeAllDownload.Properties.Resources.main_icon);
                    frmRet.ShowModal(null);
                }
                // Returning here skips the second-instance path; the mutex is not released
                // anywhere in this method.
                return;
            }

            // Second-instance path: the mutex already existed, so another copy is running.
            IntPtr wnd = IntPtr.Zero;
            Process[] processes = (Process[])GetProcesses();
            for (int i = 0; i < processes.Length; i++)
            {
                Process p = processes[i];
                // Both names are lowercased before the comparison, so matching ignores case. The
                // current process is skipped because it carries the same name.
                if (!TextEquals(ToLowerText(GetProcessName(p)), ToLowerText(sAssemblyName)))
                    continue;
                if (GetProcessId(p) == GetProcessId(GetCurrentProcess()))
                    continue;

                // The first other matching process wins even if its main window handle is zero,
                // for example when it has no main window yet; in that case nothing is sent.
                wnd = GetMainWindowHandle(p);
                break;
            }

            if (HandlesDiffer(wnd, IntPtr.Zero))
            {
                string commandLine = "";
                // Each argument, including the program path at index 0, is followed by a space, so
                // {"app.exe", "x"} becomes "app.exe x " with a trailing space.
                foreach (string arg in args)
                    commandLine = (string)ConcatThreeStrings(commandLine, arg, " ");

                // The byte count under Encoding.Default sizes the data, while the string itself
                // goes into lpData.
                byte[] sarr = (byte[])GetEncodedBytes(GetDefaultEncoding(), commandLine);
                int len = sarr.Length;

                WinApi.COPYDATASTRUCT cds = new WinApi.COPYDATASTRUCT();
                // dwData is set to 100 as a tag that the receiving window can check to recognise
                // this message.
                cds.dwData = ToIntPtr(100);
                cds.lpData = commandLine;
                // One extra byte covers the terminating null character. For example, "app.exe x "
                // is 10 bytes in a single-byte code page, so cbData becomes 11.
                cds.cbData = len + 1;

                // SendMessage waits until the target window has handled the message, so the data
                // is delivered before that window is brought forward.
                WinApi.SendMessage(wnd, WM_COPYDATA, 0, ref cds);
                WinApi.SetForegroundWindow(wnd);
            }

            // Reached whether or not a window was found; this instance never shows a form of its
            // own.
            ExitApplication();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static void EnableVisualStyles()
        {
            Application.EnableVisualStyles();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static void SetCompatibleTextRendering(bool e)
        {
            Application.SetCompatibleTextRenderingDefault(e);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static void InitializeStartup()
        {
            AppStartup.StartupInitializer.Initialize();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static object GetCommandLineArgs()
        {
            return Environment.GetCommandLineArgs();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static object GetExecutingAssembly()
        {
            return System.Reflection.Assembly.GetExecutingAssembly();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static object GetAssemblyName(object e)
        {
            return ((System.Reflection.Assembly)e).GetName();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static object GetAssemblyShortName(object e)
        {
            return ((System.Reflection.AssemblyName)e).Name;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object e, object m)
        {
            return (string)e + (string)m;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static System.Type GetTypeFromHandle(System.RuntimeTypeHandle e)
        {
            return System.Type.GetTypeFromHandle(e);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static object GetManifestResourceStream2(object e, object m)
        {
            return ((System.Reflection.Assembly)e).GetManifestResourceStream((string)m);
        }

        /// <summary>
        /// Uses culture-sensitive String.IndexOf. The caller treats 0 as "starts with", and -1
        /// means the text is absent.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static int IndexOfText(object e, object m)
        {
            return ((string)e).IndexOf((string)m);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static void RunMainForm(object e)
        {
            Application.Run((System.Windows.Forms.Form)e);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static void CloseForm(object e)
        {
            ((System.Windows.Forms.Form)e).Close();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static object GetSystemErrorTitle()
        {
            return AlnoZa.Resources.CommonData.SystemError;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static object GetExceptionMessage(object e)
        {
            return ((System.Exception)e).Message;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static object ConcatThreeStrings(object e, object m, object o)
        {
            return (string)e + (string)m + (string)o;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static void SetFormIcon(object e, object m)
        {
            ((System.Windows.Forms.Form)e).Icon = (System.Drawing.Icon)m;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static object GetProcesses()
        {
            return System.Diagnostics.Process.GetProcesses();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static object GetProcessName(object e)
        {
            return ((System.Diagnostics.Process)e).ProcessName;
        }

        /// <summary>
        /// Lowercases with the current culture's rules; TextEquals then compares the two results
        /// ordinally.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static object ToLowerText(object e)
        {
            return ((string)e).ToLower();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static bool TextEquals(object e, object m)
        {
            return ((string)e).Equals((string)m);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static int GetProcessId(object e)
        {
            return ((System.Diagnostics.Process)e).Id;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static object GetCurrentProcess()
        {
            return System.Diagnostics.Process.GetCurrentProcess();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static IntPtr GetMainWindowHandle(object e)
        {
            return ((System.Diagnostics.Process)e).MainWindowHandle;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static bool HandlesDiffer(IntPtr e, IntPtr m)
        {
            return e != m;
        }

        /// <summary>
        /// Encoding.Default depends on the runtime and system settings, so the byte count computed
        /// with it can vary between machines.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static object GetDefaultEncoding()
        {
            return System.Text.Encoding.Default;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static object GetEncodedBytes(object e, object m)
        {
            return ((System.Text.Encoding)e).GetBytes((string)m);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static IntPtr ToIntPtr(int e)
        {
            return (IntPtr)e;
        }

        /// <summary>
        /// Application.Exit asks every running message loop to stop and closes its windows.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static void ExitApplication()
        {
            Application.Exit();
        }
    }
}
