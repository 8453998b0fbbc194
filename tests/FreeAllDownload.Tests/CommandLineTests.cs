/*
 * Checks the command-line parsing by running this test assembly as a program under mono. Its Main
 * prints what CommandLineHelper read, one value per line, and the test compares those lines with
 * the expected values.
 */
using System;
using System.Diagnostics;
using System.IO;
using FreeAllDownload;
using Xunit;

public class CommandLineTests
{
    /// <summary>
    /// Run as a program by the test below: reads its own command line through CommandLineHelper
    /// and prints what the program would take from it.
    /// </summary>
    public static int Main()
    {
        Console.WriteLine(CommandLineHelper.ReadCmdArgs());
        // OutputDir and Urls keep their values apart with NUL characters, so each NUL is printed
        // as '|' to keep each value on one line.
        Console.WriteLine(CommandLineHelper.OutputDir.Replace("\0", "|"));
        Console.WriteLine(CommandLineHelper.Urls.Replace("\0", "|"));
        Console.WriteLine(CommandLineHelper.PresetDIndex);
        Console.WriteLine(CommandLineHelper.AutoDownload);
        Console.WriteLine(CommandLineHelper.Fast);
        Console.WriteLine(CommandLineHelper.RemoveUrlAfterProcessing);
        return 0;
    }

    [Fact]
    public void SwitchesAndTheirValuesAreRead()
    {
        string exe = new Uri(typeof(CommandLineTests).Assembly.CodeBase).LocalPath;
        var start = new ProcessStartInfo("mono", "\"" + exe + "\" -dir /tmp/out -urls http://a http://b -presetDIndex 3 -dir /other -no_auto_download -remove_from_list")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            WorkingDirectory = Path.GetDirectoryName(exe),
        };
        using (var p = Process.Start(start))
        {
            string[] lines = p.StandardOutput.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            p.WaitForExit();
            // Only the first -dir is taken, so /other never shows up. Fast stays False because no
            // switch asked for it.
            Assert.Equal(new[] { "True", "/tmp/out", "http://a|http://b", "3", "False", "False", "True" }, lines);
        }
    }
}
