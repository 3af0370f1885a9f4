/*
 * Looks up values and flags among the process's command line arguments.
 */
using System;

using UnityEngine;
using System.Linq;

namespace DaltaFen.Automation
{
    /// <summary>
    /// Utility class to convert command line arguments
    /// </summary>
    public class CommandLineArgs
    {
        public static string GetCustomArgument(string argumetName)
        {
            // Names are matched case-insensitively, with a "--" prefix added if missing, and the
            // token after the match is returned. A name that is absent or is the last argument
            // gives null.
            if (!argumetName.StartsWith("--")) argumetName = "--" + argumetName;

            string[] args = Environment.GetCommandLineArgs();
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i].ToLower() == argumetName.ToLower())
                {
                    return args[i + 1];
                }
            }

            return null;
        }

        public static bool ArgumentPresent(string argumentName)
        {
            // Splits the raw command line on spaces and matches the name as given,
            // case-insensitively, without adding a prefix.
            return Environment.CommandLine.Split(' ').Any(x => x.ToLower() == argumentName.ToLower());
        }
    }
}
