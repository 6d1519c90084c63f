using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Common.Helpers;

/// <summary>
/// A parsed command line: each argument is a flag ("--name") or an option ("--name=value").
/// Names compare without their leading dashes or slash and ignoring case.
/// </summary>
public class CmdArgs
{
    private readonly Dictionary<string, string> _values = new(StringComparer.OrdinalIgnoreCase);

    public IReadOnlyList<string> Args { get; }

    private CmdArgs(IReadOnlyList<string> args)
    {
        Args = args;
        foreach (var arg in args)
        {
            if (string.IsNullOrWhiteSpace(arg))
            {
                continue;
            }
            var index = arg.IndexOf('=');
            var name = Normalize(index < 0 ? arg : arg.Substring(0, index));
            var value = index < 0 ? string.Empty : arg.Substring(index + 1).Trim().Trim('"');
            _values[name] = value;
        }
    }

    public static CmdArgs Parse(string[] args)
    {
        return new CmdArgs(args ?? []);
    }

    /// <summary>
    /// Splits one command-line string into arguments: spaces separate them, double quotes group.
    /// </summary>
    public static string[] SplitArgs(string commandLine)
    {
        var result = new List<string>();
        if (string.IsNullOrEmpty(commandLine))
        {
            return result.ToArray();
        }
        var current = new StringBuilder();
        var inQuotes = false;
        var hasToken = false;
        foreach (var c in commandLine)
        {
            if (c == '"')
            {
                inQuotes = !inQuotes;
                hasToken = true;
            }
            else if (char.IsWhiteSpace(c) && !inQuotes)
            {
                if (hasToken)
                {
                    result.Add(current.ToString());
                    current.Clear();
                    hasToken = false;
                }
            }
            else
            {
                current.Append(c);
                hasToken = true;
            }
        }
        if (hasToken)
        {
            result.Add(current.ToString());
        }
        return result.ToArray();
    }

    /// <summary>
    /// True when the name is given, as a flag or with a value.
    /// </summary>
    public bool HasFlag(string name)
    {
        return _values.ContainsKey(Normalize(name));
    }

    /// <summary>
    /// The option's value; null when the name is not given.
    /// </summary>
    public string GetValue(string name)
    {
        return _values.TryGetValue(Normalize(name), out var value) ? value : null;
    }

    /// <summary>
    /// True when the UI is started hidden to preload (AppArgs.Preload).
    /// </summary>
    public bool IsProload()
    {
        return Common.Models.AppArgs.FromCmgArgs(this).Preload;
    }

    /// <summary>
    /// True for the hidden preload that autostart runs at boot (preload and start-from "AutoBoot").
    /// </summary>
    public bool IsPreloadFromBoot()
    {
        var args = Common.Models.AppArgs.FromCmgArgs(this);
        return args.Preload && args.StartFrom == "AutoBoot";
    }

    private static string Normalize(string name)
    {
        var trimmed = (name ?? string.Empty).Trim();
        var index = trimmed.IndexOf('=');
        if (index >= 0)
        {
            trimmed = trimmed.Substring(0, index);
        }
        return trimmed.TrimStart('-', '/');
    }
}
