/*
 * Wraps System.IO file and folder calls. DeleteDirectory removes a tree outright, while the Safe
 * variants first check that the path exists or catch IOException and report it through Unity's
 * Debug.LogError.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// File helpers. The Safe ones never throw: a missing file reads as null, and failures are logged.
/// </summary>
public static class GameUtility
{
    public static void DeleteDirectory(string dir)
    {
        // The recursive flag removes all files and subfolders. Unlike SafeDeleteDir, this throws
        // when the folder is missing.
        Directory.Delete(dir, true);
    }

    public static void SafeDeleteDir(string dir)
    {
        try
        {
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }
        catch (IOException ex)
        {
            Debug.LogError("SafeDeleteDir failed: " + dir + "\n" + ex.Message);
        }
    }

    public static string SafeReadAllText(string path)
    {
        return File.Exists(path) ? File.ReadAllText(path) : null;
    }

    public static byte[] SafeReadAllBytes(string path)
    {
        return File.Exists(path) ? File.ReadAllBytes(path) : null;
    }

    public static bool SafeWriteAllText(string path, string text)
    {
        try
        {
            // Creates any missing parent folders first, so writing to a new path works; it does
            // nothing when they already exist.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return true;
        }
        catch (IOException ex)
        {
            Debug.LogError("SafeWriteAllText failed: " + path + "\n" + ex.Message);
            // Callers learn of the failure only through this false and the log line.
            return false;
        }
    }
}
