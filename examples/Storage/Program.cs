/*
 * Drives AndroidSecondaryStorage from command arguments and writes results to a given writer,
 * returning 0 on success, 1 when a storage call throws a FormatException, and 2 for an unknown
 * command or a wrong argument count.
 */
using System;
using System.IO;
using System.Linq;

/// <summary>
/// AndroidSecondaryStorage from the command line:
/// [--data DIR] set NAME VALUE | get NAME [DEFAULT] | exists NAME.
/// DIR is the folder used as Application.persistentDataPath (the current folder by default).
/// </summary>
public static class StorageExample
{
    public static int Main(string[] args) => Run(args, Console.Out);

    public static int Run(string[] args, TextWriter output)
    {
        // Set on every run before the option is read, so a folder from an earlier Run call never
        // carries over.
        UnityEngine.Application.persistentDataPath = Directory.GetCurrentDirectory();
        // The option counts only as the first argument; a lone --data with no folder falls through
        // to the usage message.
        if (args.Length >= 2 && args[0] == "--data")
        {
            UnityEngine.Application.persistentDataPath = args[1];
            args = args.Skip(2).ToArray();
        }
        try
        {
            switch (args.Length > 0 ? args[0] : "")
            {
                case "set" when args.Length == 3:
                    AndroidSecondaryStorage.SetKey(args[1], args[2]);
                    return 0;
                // Without a default, an empty string is passed.
                case "get" when args.Length == 2 || args.Length == 3:
                    output.WriteLine(AndroidSecondaryStorage.GetKey(args[1], args.Length == 3 ? args[2] : ""));
                    return 0;
                case "exists" when args.Length == 2:
                    output.WriteLine(AndroidSecondaryStorage.Exists(args[1]) ? "yes" : "no");
                    return 0;
            }
        }
        catch (FormatException e)
        {
            output.WriteLine(e.Message);
            return 1;
        }
        output.WriteLine("usage: [--data DIR] set NAME VALUE | get NAME [DEFAULT] | exists NAME");
        return 2;
    }
}
