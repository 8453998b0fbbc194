/*
 * Starts the desktop application as a single instance. The first process to create the named mutex
 * shows a splash screen, runs the main form and turns any startup failure into an error dialog. A
 * later process instead finds the earlier process's main window, sends it its own arguments
 * through WM_COPYDATA, brings that window to the front and exits. Every framework call goes
 * through a small non-inlined static forwarder, so the startup path reads as a chain of these
 * helpers.
 */
namespace Launcher {
  using static Launcher.Bootstrapper;
using System.Runtime.CompilerServices;
using global::System;
using global::System.IO;
using global::System.Diagnostics;
using global::System.Reflection;
using global::System.Text;
using global::System.Linq;
using global::System.Windows.Forms;
using global::System.Drawing;
using global::System.Collections;
using global::System.Globalization;

using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.Utils;

using System.Threading;

internal static class Bootstrapper
{
/// <summary>
/// Held in a static field so the mutex stays reachable, and so owned, while the first instance
/// runs. A later launch then sees createdNew as false.
/// </summary>
static object singleInstanceMutex;
/// <summary>
/// The crash handler is installed before anything else, so faults during the rest of startup are
/// covered.
/// </summary>
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static void RunApplication()
{
    System.IntPtr crashHandler = default(System.IntPtr);
    SystemHelper.createCrashHandler(ref crashHandler);
    // Both WinForms settings must come before any window is created.
    // SetCompatibleTextRenderingDefault throws once a window exists, so these calls stay ahead of
    // the splash.
    ApplyVisualStyles();
    SetCompatibleTextRendering(false);
    InitializeSharedState();
    // Element 0 of GetCommandLineArgs is the program path, so user arguments begin at index 1.
    System.String[] args = ((System.String[])GetCommandLine());
    System.String programName = ((string)GetAssemblyNameText((GetAssemblyName((GetCurrentAssembly())))));
    FreeAllDownload.Main mainForm = null;
    Splash splash = null;
    // The mutex name comes from the assembly name plus a fixed suffix, so any copy with the same
    // assembly name shares one mutex.
    System.String mutexName = ((string)ConcatTwoStrings((programName), (StringTable.StringTable.Get(47880))));
    System.Boolean createdNew;
    singleInstanceMutex = new System.Threading.Mutex(true, mutexName, out createdNew);
    if (createdNew)
    {
        try
        {
            // A failure to load the bitmap or show the splash is swallowed. Splash then stays
            // null, and the main form receives null through SetSplash.
            splash = ((Splash.ShowSplash(
                programName,
                new System.Drawing.Bitmap((System.IO.Stream)OpenManifestResource(ToSystemType((typeof(AlnoZa.Resources.CommonData).TypeHandle)).@Assembly,
                    StringTable.StringTable.Get(47894))))));
        }
        catch { }
        try
        {
            mainForm = ((FreeAllDownload.Main)(new FreeAllDownload.Main()));
            mainForm.SetSplash(splash);
            // Only the first user argument is checked. It is stored for the main form only when it
            // starts with one of two prefixes (IndexOf returns 0); any other argument is ignored.
            if (args.Length > 1)
            {
                string urlArgument = args[1];
                if (IndexOfText(urlArgument, StringTable.StringTable.Get(47984)) == 0
                    || IndexOfText(urlArgument, StringTable.StringTable.Get(48010)) == 0)
                {
                    mainForm.m_sUrlFromTheCommandLine = urlArgument;
                }
            }
            // Blocks in the message loop until the main form closes. Any exception that escapes it
            // reaches the handlers below.
            RunMainForm(mainForm);
        }
        catch (AlnoZa.AppFxApi.CaughtAndHandledException)
        {
            if (splash != null) { CloseForm(splash); }
            mainForm = null;
        }
        catch (System.TypeLoadException typeLoadException)
        {
            if (splash != null) { CloseForm(splash); }
            // The message is the system-error title, a separator and the exception's own message.
            string errorText =
                ((string)ConcatThreeStrings(GetSystemErrorTitle(), StringTable.StringTable.Get(48030), GetExceptionMessage(typeLoadException)));
            ShowRetCodeForm systemErrorForm = new ShowRetCodeForm(AlnoZa.Utils.Programs.GetHumanName(
                programName),
                errorText,
                ShowRetCodeForm.Mode.SystemError);
            SetFormIcon(systemErrorForm, FreeAllDownload.Properties.Resources.main_icon);
            systemErrorForm.ShowModal((System.Windows.Forms.IWin32Window)null);
        }
        catch (System.Exception exception)
        {
            if (splash != null) { CloseForm(splash); }
            ShowRetCodeForm internalErrorForm = new ShowRetCodeForm(AlnoZa.Utils.Programs.GetHumanName(
                programName),
                ((string)GetExceptionMessage(exception)), ShowRetCodeForm.Mode.InternalError);
            internalErrorForm.ProgramPageUrlSubstring = AlnoZa.Utils.Programs.GetProgramPageUrlSubstring(
                programName);
            SetFormIcon(internalErrorForm, FreeAllDownload.Properties.Resources.main_icon);
            internalErrorForm.ShowModal((System.Windows.Forms.IWin32Window)null);
        }
        // The first instance leaves here, so the forwarding code below runs only when the mutex
        // already existed.
        return;
    }

    System.IntPtr existingWindow = (System.IntPtr.Zero);
    Process[] processes = ((Process[])GetRunningProcesses());
    // The process names are compared in lower case, so case is ignored. The current process is
    // skipped by id. The first other match's main window wins, and that handle may still be zero
    // if the process has no main window yet.
    for (System.Int32 processIndex = 0; processIndex < processes.Length; processIndex++)
    {
        Process process = processes[processIndex];
        if (!TextEquals((ToLowerText((GetProcessName((process))))), (ToLowerText((programName)))))
        {
            continue;
        }
        if (GetProcessId(process) == GetProcessId(GetThisProcess()))
        {
            continue;
        }
        existingWindow = GetMainWindowHandle(process);
        break;
    }

    // If no window was found, nothing is sent and this instance simply exits.
    if (HandlesDiffer(existingWindow, (System.IntPtr.Zero)))
    {
        string commandLineText = "";
        // Each argument, including the program path, is followed by the separator. For arguments
        // "app.exe" and "x" the text is "app.exe" + separator + "x" + separator.
        for (System.Int32 argIndex = 0; argIndex < args.Length; argIndex++)
        {
            commandLineText = ((string)ConcatThreeStrings(commandLineText,
                args[argIndex], StringTable.StringTable.Get(48036)));
        }
        System.Byte[] commandLineBytes = ((byte[])EncodeToBytes((GetDefaultEncoding()), commandLineText));
        // The length is measured in bytes of the default encoding, not in characters, and one
        // extra is counted in cbData.
        System.Int32 byteCount = ((commandLineBytes.Length));
        AlnoZa.Utils.WinApi.COPYDATASTRUCT copyData = default(AlnoZa.Utils.WinApi.COPYDATASTRUCT);
        // 100 tags the message's dwData, which lets the receiving window tell it apart from other
        // WM_COPYDATA messages.
        copyData.dwData = ToIntPtr(100);
        copyData.lpData = (commandLineText);
        copyData.cbData = (byteCount + 1);
        // SendMessage is synchronous, so this waits until the other window has handled the data
        // before it is raised to the foreground.
        AlnoZa.Utils.WinApi.SendMessage(existingWindow, 0x4a/*WM_COPYDATA*/, 0, ref copyData);
        WinApi.SetForegroundWindow(existingWindow);
    }
    ExitApplication();
}
/// <summary>
/// Each forwarder below wraps a single framework call, with object parameters cast back to their
/// real types. The NoInlining attribute keeps each one a separate call.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)] internal static void ApplyVisualStyles(){System.Windows.Forms.Application.EnableVisualStyles();}
[MethodImpl(MethodImplOptions.NoInlining)] internal static void SetCompatibleTextRendering(bool e){System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(e);}
[MethodImpl(MethodImplOptions.NoInlining)] internal static void InitializeSharedState(){AppStartup.StartupInitializer.Initialize();}
[MethodImpl(MethodImplOptions.NoInlining)] internal static  System.Object GetCommandLine(){return (System.Environment.GetCommandLineArgs());}
[MethodImpl(MethodImplOptions.NoInlining)] internal static  System.Object GetCurrentAssembly(){return (System.Reflection.Assembly.GetExecutingAssembly());}
[MethodImpl(MethodImplOptions.NoInlining)] internal static  System.Object GetAssemblyName(System.Object e){return (((System.Reflection.Assembly)e).GetName());}
[MethodImpl(MethodImplOptions.NoInlining)] internal static  System.Object GetAssemblyNameText(System.Object e){return (((System.Reflection.AssemblyName)e).Name);}
[MethodImpl(MethodImplOptions.NoInlining)] internal static  System.Object ConcatTwoStrings(System.Object e,System.Object m){return (((System.String)e)+((System.String)m));}
[MethodImpl(MethodImplOptions.NoInlining)] internal static  System.Type ToSystemType(System.RuntimeTypeHandle e){return (System.Type.GetTypeFromHandle(e));}
[MethodImpl(MethodImplOptions.NoInlining)] internal static  System.Object OpenManifestResource(System.Object e,System.Object m){return (((System.Reflection.Assembly)e).GetManifestResourceStream((System.String)m));}
[MethodImpl(MethodImplOptions.NoInlining)] internal static  System.Int32 IndexOfText(System.Object e,System.Object m){return (((System.String)e).IndexOf((System.String)m));}
/// <summary>
/// Returns only after the passed form is closed.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)] internal static  void RunMainForm(System.Object e){System.Windows.Forms.Application.Run(((System.Windows.Forms.Form)e));}
[MethodImpl(MethodImplOptions.NoInlining)] internal static  void CloseForm(System.Object e){((System.Windows.Forms.Form)e).Close();}
[MethodImpl(MethodImplOptions.NoInlining)] internal static  System.Object GetSystemErrorTitle(){return (AlnoZa.Resources.CommonData.SystemError);}
[MethodImpl(MethodImplOptions.NoInlining)] internal static  System.Object GetExceptionMessage(System.Object e){return (((System.Exception)e).Message);}
[MethodImpl(MethodImplOptions.NoInlining)] internal static  System.Object ConcatThreeStrings(System.Object e,System.Object m,System.Object o){return (((System.String)e)+((System.String)m)+((System.String)o));}
[MethodImpl(MethodImplOptions.NoInlining)] internal static  void SetFormIcon(System.Object e,System.Object m){((System.Windows.Forms.Form)e).Icon = ((System.Drawing.Icon)m);}
[MethodImpl(MethodImplOptions.NoInlining)] internal static  System.Object GetRunningProcesses(){return ((System.Diagnostics.Process.GetProcesses()));}
[MethodImpl(MethodImplOptions.NoInlining)] internal static  System.Object GetProcessName(System.Object e){return (((System.Diagnostics.Process)e).ProcessName);}
/// <summary>
/// ToLower uses the current culture, and both names go through it so they fold the same way.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)] internal static  System.Object ToLowerText(System.Object e){return (((System.String)e).ToLower());}
[MethodImpl(MethodImplOptions.NoInlining)] internal static  System.Boolean TextEquals(System.Object e,System.Object m){return (((System.String)e).Equals((System.String)m));}
[MethodImpl(MethodImplOptions.NoInlining)] internal static  System.Int32 GetProcessId(System.Object e){return (((System.Diagnostics.Process)e).Id);}
[MethodImpl(MethodImplOptions.NoInlining)] internal static  System.Object GetThisProcess(){return (System.Diagnostics.Process.GetCurrentProcess());}
[MethodImpl(MethodImplOptions.NoInlining)] internal static  System.IntPtr GetMainWindowHandle(System.Object e){return (((System.Diagnostics.Process)e).MainWindowHandle);}
[MethodImpl(MethodImplOptions.NoInlining)] internal static  System.Boolean HandlesDiffer(System.IntPtr e,System.IntPtr m){return (e != m);}
/// <summary>
/// The bytes here only size cbData, so this encoding must match whatever the receiver expects.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)] internal static  System.Object GetDefaultEncoding(){return (System.Text.Encoding.Default);}
[MethodImpl(MethodImplOptions.NoInlining)] internal static  System.Object EncodeToBytes(System.Object e,System.Object m){return (((System.Text.Encoding)e).GetBytes((System.String)m));}
[MethodImpl(MethodImplOptions.NoInlining)] internal static  System.IntPtr ToIntPtr(System.Int32 e){return ((System.IntPtr)e);}
/// <summary>
/// Reached only on the second-instance path, where no message loop of this process was ever
/// started.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)] internal static  void ExitApplication(){System.Windows.Forms.Application.Exit();}
}}
