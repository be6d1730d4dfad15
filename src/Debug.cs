/*
 * Provides static logging for the game: each call can echo a message to the Unity console and
 * queue a timestamped line in memory. SaveLog appends the queue to Log.txt under LocalPath.LogPath
 * and then clears it. Console output needs s_enabled and a matching bit in s_logLevel. The static
 * constructor leaves logging disabled and the level at Exception only, so nothing reaches the
 * console unless those fields change. Queued lines reach disk only when SaveLog runs.
 * LogPurchaseInfo writes straight to Purchase.txt without queuing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

/// <summary>
/// Each level is a single bit, so a level is tested with a mask; Everything sets all low 16 bits.
/// </summary>
public enum LogLevel
{
    Info = 0x0001,
    Warning = 0x0002,
    Error = 0x0004,
    Exception = 0x0008,
    Everything = 0xFFFF,
}

public static class D
{
    private const int MAX_LOG_SIZE = 10 * 1024 * 1024; // 10MB

    private static bool s_enabled;
    private static LogLevel s_logLevel;
    private static List<string> m_logsToFile;

    static D()
    {
        s_logLevel = LogLevel.Exception;
        m_logsToFile = new List<string>();

        s_enabled = false;
    }

    public static void SaveLog()
    {
        Directory.CreateDirectory(LocalPath.LogPath);

        string filePath = LocalPath.LogPath + "Log.txt";

        FileInfo fileInfo = new FileInfo(filePath);
        // A file over 10 MB is emptied before appending, so the log starts over instead of growing
        // on.
        if (fileInfo.Exists && fileInfo.Length > MAX_LOG_SIZE)
        {
            File.Delete(filePath);
            FileStream fileStream = File.Create(filePath);
            fileStream.Close();
        }

        using (StreamWriter writer = File.AppendText(filePath))
        {
            for (int i = 0; i < m_logsToFile.Count; ++i)
            {
                writer.WriteLine(m_logsToFile[i]);                
            }
        }

        // Clearing after the write stops a later SaveLog from writing the same lines again.
        m_logsToFile.Clear();
    }

    public static void Log(object message, bool saveToFile = false)
    {
        // Both checks must pass: with s_logLevel at Exception (0x8), Info (0x1) & 0x8 is 0, so
        // nothing is shown even when enabled.
        if (s_enabled && (s_logLevel & LogLevel.Info) == LogLevel.Info)
            UnityEngine.Debug.Log(message);

        if (saveToFile)
            m_logsToFile.Add(string.Format("[{0:yyyy-MM-dd HH:mm:ss}][Debug]{1}", DateTime.UtcNow, message));
    }

    public static void Warn(object message, bool saveToFile = false)
    {
        if (s_enabled && (s_logLevel & LogLevel.Warning) == LogLevel.Warning)
            UnityEngine.Debug.LogWarning(message);

        if (saveToFile)
            m_logsToFile.Add(string.Format("[{0:yyyy-MM-dd HH:mm:ss}][Warn]{1}", DateTime.UtcNow, message));
    }

    /// <summary>
    /// Errors and exceptions are queued for the file by default, unlike Log and Warn.
    /// </summary>
    public static void Error(object message, bool saveToFile = true)
    {
        if (s_enabled && (s_logLevel & LogLevel.Error) == LogLevel.Error)
        {
            UnityEngine.Debug.LogError(message);
        }

        if (saveToFile)
            m_logsToFile.Add(string.Format("[{0:yyyy-MM-dd HH:mm:ss}][Error]{1}", DateTime.UtcNow, message));
    }

    public static void Exception(Exception exception, bool saveToFile = true)
    {
        if (s_enabled && (s_logLevel & LogLevel.Exception) == LogLevel.Exception)
        {
            UnityEngine.Debug.LogException(exception);
        }

        if (saveToFile)
        {
            // Exceptions queue two lines without a timestamp: the message, then the stack trace.
            m_logsToFile.Add(exception.Message);
            m_logsToFile.Add(exception.StackTrace);
        }
    }

    public static void LogPurchaseInfo(string message)
    {
        Directory.CreateDirectory(LocalPath.LogPath);
        
        string filePath = LocalPath.LogPath + "Purchase.txt";

        if (!File.Exists(filePath))
        {
            FileStream fileStream = File.Create(filePath);
            fileStream.Close();
        }

        using (StreamWriter writer = File.AppendText(filePath))
        {
            writer.WriteLine(message);

            writer.Flush();
            writer.Close();
        }
    }

    /// <summary>
    /// Conditional drops calls to these overloads, and the evaluation of their arguments, from
    /// builds without UNITY_EDITOR.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public static void Assert(bool condition) 
    {
        // do nothing
    }

    [Conditional("UNITY_EDITOR")]
    public static void Assert(bool condition, string assertString)
    {
        // do nothing
    }

    [Conditional("UNITY_EDITOR")]
    public static void Assert(bool condition, string assertString, bool pauseOnFail)
    {
        // Only this overload tests the condition; on failure it logs an error and, with
        // pauseOnFail, pauses the editor.
        if (!s_enabled)
            return;

        if (!condition)
        {
            UnityEngine.Debug.LogError("Assert Failed! " + assertString);
            if (pauseOnFail)
                UnityEngine.Debug.Break();
        }
    }
}
