/*
 * Parses the process command line into a shared key-to-value dictionary and exposes typed views of
 * selected keys. ReadCmdArgs must run first, because every property only reads the CommandLine
 * dictionary and returns its absent-key default until it is filled. Flags are tested by key
 * presence alone, while string and number options read the value text stored after the key.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace FreeAllDownload
{
public class CommandLineHelper
{
    /// <summary>
    /// Treats each token starting with YouTubeHelper.YoutubePrefix as a key, and the plain tokens
    /// after it as its value, joined by NUL characters. For example, app -dir a b -fast stores -dir
    /// as a and b separated by a NUL, and -fast as an empty string. Returns false only when nothing
    /// follows the program name, and true otherwise, even if no key was stored.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool ReadCmdArgs()
    {
        string[] cmdArgsArray = Environment.GetCommandLineArgs();

        if (cmdArgsArray.Length <= 1)
            return false;

        int i = 1;
        while (i < cmdArgsArray.Length)
        {
            string key = cmdArgsArray[i];

            // Tokens before the first key, and values that follow a repeated key, are skipped
            // here, so a repeated key keeps its first value.
            if (!key.StartsWith(YouTubeHelper.YoutubePrefix) || CommandLine.ContainsKey(key))
            {
                i++;
                continue;
            }

            string arg = "";
            // The pre-increment leaves i on the next key or past the end, so the outer loop
            // resumes there without another step.
            while (++i < cmdArgsArray.Length && !cmdArgsArray[i].StartsWith(YouTubeHelper.YoutubePrefix))
                arg = arg + cmdArgsArray[i] + '\u0000';

            // Trailing spaces and the final NUL are trimmed, so "-dir" gives a usable path.
            arg = arg.TrimEnd(new char[]
            {
                ' ', '\u0000'
            });

            CommandLine.Add(key, arg);
        }

        return true;
    }

    public static bool Exit
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
			return (CommandLine.ContainsKey("-exit"));
        }
    }

	public static bool RemoveUrlAfterProcessing
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return (CommandLine.ContainsKey("-remove_url_after_processing") || CommandLine.ContainsKey("-remove_from_list"));
		}
	}

	/// <summary>
	/// Returns null when -dir is absent, because TryGetValue sets the out value to null on a miss.
	/// </summary>
	public static string OutputDir
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
			string _tmpResult = "";
			CommandLine.TryGetValue("-dir", out _tmpResult);
			if (!string.IsNullOrEmpty(_tmpResult)) {
				_tmpResult = _tmpResult.Replace("\\\"", "\"");
			}

			return _tmpResult;
        }
	}

    /// <summary>
    /// Gives 0 when the key is missing, has no value or is not an integer, since int.TryParse
    /// writes 0 when it fails.
    /// </summary>
    public static int PresetDIndex
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
			string _presetDIndex = "";
			CommandLine.TryGetValue("-presetDIndex", out _presetDIndex);
			int _tmpResult = 0;
			int.TryParse(_presetDIndex, out _tmpResult);
			return _tmpResult;
        }
    }

	public static int PresetCIndex
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
			string _presetCIndex = "";
			if (!CommandLine.TryGetValue("-presetCIndex", out _presetCIndex))
				_presetCIndex = "";
			int _tmpResult = 0;
			int.TryParse(_presetCIndex, out _tmpResult);
			return _tmpResult;
        }
	}

    public static string Urls
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
			string text = "";
            CommandLine.TryGetValue("-urls", out text);
			return text;
        }
    }

    public static string UrlsFilePath
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
	    	string text = "";
            CommandLine.TryGetValue("-urlsf", out text);
			return text;
	    }
    }

    // Returns true if auto downloading enabled.
    public static bool AutoDownload
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
			return (!CommandLine.ContainsKey("-no_auto_download"));
        }
    }

    public static bool Fast
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
			return (CommandLine.ContainsKey("-fast"));
        }
    }

	/// <summary>
	/// Uses the default ordinal, case-sensitive string comparer, so -Fast does not match -fast.
	/// </summary>
	private static IDictionary<string, string> CommandLine = new Dictionary<string, string>();
}
}
