using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The gameplay log: once GameManager activates it, each entry is written as a line of game time,
/// category and message, separated by tabs, to a file in the Logs folder under
/// Application.persistentDataPath. Callers check LoggingActive before building an entry.
/// </summary>
public static class FileLogger
{
    private static readonly object logLock = new object();

    private static StreamWriter writer;

    public static bool LoggingActive
    {
        get { return writer != null; }
    }

    /// <summary>
    /// Opens a new log file named after the current date and time. Does nothing while a log is
    /// already open.
    /// </summary>
    public static void ActivateLogging()
    {
        lock (logLock)
        {
            if (writer != null)
            {
                return;
            }
            string folder = Path.Combine(Application.persistentDataPath, "Logs");
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "gameplay " + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss", CultureInfo.InvariantCulture) + ".log");
            writer = new StreamWriter(path, true);
            writer.AutoFlush = true;
        }
    }

    /// <summary>
    /// Writes an entry. Entries made while logging is not active are dropped.
    /// </summary>
    public static void Log(string category, string message)
    {
        lock (logLock)
        {
            if (writer == null)
            {
                return;
            }
            writer.WriteLine(Time.time.ToString("F3", CultureInfo.InvariantCulture) + "\t" + category + "\t" + message);
        }
    }

    /// <summary>
    /// Closes the log file; LoggingActive is false afterwards.
    /// </summary>
    public static void CloseLogging()
    {
        lock (logLock)
        {
            if (writer != null)
            {
                writer.Dispose();
                writer = null;
            }
        }
    }
}
