/*
 * Opens the folder that holds the player log in Windows Explorer, highlighting the log file when
 * it exists. It falls back to a guessed path when Unity reports none, and to a file URL if
 * Explorer fails to start.
 */
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class OpenLogLocation
{
    public static void OpenPlayerLogLocation()
    {
        string playerLogPath = Application.consoleLogPath;

        if (string.IsNullOrEmpty(playerLogPath))
        {
            playerLogPath = GuessLogPath();
        }

        string explorerTarget = null;
        // Distinguishes an existing log file, for which Explorer highlights the file, from a
        // folder or missing file, for which only a folder can be opened.
        bool isFile = !string.IsNullOrEmpty(playerLogPath) && File.Exists(playerLogPath);

        if (isFile)
        {
            explorerTarget = Path.GetDirectoryName(playerLogPath);
        }
        else if (!string.IsNullOrEmpty(playerLogPath))
        {
            // A path that is neither an existing file nor a folder is reduced to its parent, which
            // the check below must then find on disk.
            explorerTarget = Directory.Exists(playerLogPath) ? playerLogPath : Path.GetDirectoryName(playerLogPath);
        }

        if (string.IsNullOrEmpty(explorerTarget) || !Directory.Exists(explorerTarget))
        {
            Debug.LogWarning("Couldn't resolve a valid log directory. Path tried: " + playerLogPath);
            return;
        }

        try
        {
            if (isFile)
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = "explorer.exe",
                    Arguments = "/select,\"" + playerLogPath.Replace('/', '\\') + "\"",
                    UseShellExecute = true
                });
            }
            else
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = "explorer.exe",
                    Arguments = "\"" + explorerTarget.Replace('/', '\\') + "\"",
                    UseShellExecute = true
                });
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Failed to open log location: " + ex.Message);
            // Tries again through the OS handler for a file URL to the same folder.
            Application.OpenURL("file://" + explorerTarget);
        }
    }

    private static string GuessLogPath()
    {
        // Builds the path from the local app data folder by swapping AppData\Local for
        // AppData\LocalLow, then adds the company name, product name and Player.log.
        return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData).Replace(@"\AppData\Local", @"\AppData\LocalLow"), Application.companyName, Application.productName, "Player.log");
    }
}
