using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.Controls;
using AlnoZa.Utils;
using LocalSite;
using Xunit;

// The tests share one program data folder, registry and clipboard: they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The local site on a free loopback port and the main window as the launcher creates it, with a
/// way to let the window work until a condition holds.
/// </summary>
public static class AppFixture
{
    static readonly object siteLock = new object();

    /// <summary>
    /// The run gets a home of its own, so the program's settings and data start empty.
    /// </summary>
    static AppFixture()
    {
        Environment.SetEnvironmentVariable("HOME", NewFolder());
    }

    public static string SiteUrl(string path)
    {
        lock (siteLock)
        {
            if (Site.Port == 0)
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                Site.Start(port);
            }
        }
        return Site.BaseUrl + path;
    }

    public static string NewFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "fad-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>
    /// Creates and shows the main window as Launcher.AppLauncher does, with its output folder set.
    /// </summary>
    public static FreeAllDownload.Main StartMain(string outputFolder, bool keepData = false)
    {
        string data = AlnoZa.Utils.FileUtils.GetDvsPath(AlnoZa.Utils.FileUtils.DvsFolderType.AppData, "FreeAllDownload");
        if (!keepData && Directory.Exists(data))
            Directory.Delete(data, true);
        var main = new FreeAllDownload.Main();
        main.SetSplash(null);
        main.GetProvider().set(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString(), outputFolder);
        main.Show();
        Pump(() => main.Visible, 10);
        return main;
    }

    /// <summary>Pastes url into the window as the Paste button does; returns the list's first item once it is there.</summary>
    public static DliItem Paste(FreeAllDownload.Main main, string url)
    {
        Clipboard.SetText(url);
        Get<Button>(main, "addButton").PerformClick();
        Dl2View view = Get<Dl2View>(main, "downloadView");
        DliItem item = null;
        Assert.True(Pump(() => (item = view.Items.Cast<DliItem>().FirstOrDefault()) != null, 10));
        return item;
    }

    /// <summary>
    /// Runs the window's message loop until the condition holds; false after the time-out.
    /// </summary>
    public static bool Pump(Func<bool> done, int seconds)
    {
        var watch = Stopwatch.StartNew();
        while (watch.Elapsed.TotalSeconds < seconds)
        {
            Application.DoEvents();
            if (done())
                return true;
            Thread.Sleep(20);
        }
        return false;
    }

    public static T Get<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    public static object Call(object target, string name, params object[] args)
    {
        foreach (MethodInfo method in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
        {
            if (method.Name == name && method.GetParameters().Length == args.Length)
                return method.Invoke(target, args);
        }
        throw new MissingMethodException(target.GetType().Name, name);
    }

    /// <summary>
    /// Runs the program itself with a command line, under this run's display, with its own home
    /// (and so its own settings); returns its exit code, or -1 when it didn't end in time.
    /// </summary>
    public static int RunProgram(string arguments, string home, int seconds)
    {
        string exe = new Uri(typeof(FreeAllDownload.Main).Assembly.CodeBase).LocalPath;
        var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments)
        {
            UseShellExecute = false,
            WorkingDirectory = Path.GetDirectoryName(exe),
        };
        start.EnvironmentVariables["HOME"] = home;
        start.EnvironmentVariables["MONO_IOMAP"] = "all";
        using (var process = Process.Start(start))
        {
            if (process.WaitForExit(seconds * 1000))
                return process.ExitCode;
            process.Kill();
            return -1;
        }
    }
}
