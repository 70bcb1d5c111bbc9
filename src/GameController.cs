using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Entry point to the scene's controllers; remembers where the last media file was chosen.
/// </summary>
public class GameController : MonoBehaviour
{
    public static GameController Instance;
    public static string LastMediaPath;

    public UiController UiController;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// The folder of the last chosen media file, else the user's Pictures or Videos folder.
    /// </summary>
    public static string GetLastMediaFolderPath(KnownFolder folder)
    {
        if (!string.IsNullOrEmpty(LastMediaPath))
        {
            return Path.GetDirectoryName(LastMediaPath);
        }

        return Environment.GetFolderPath(folder == KnownFolder.Pictures ? Environment.SpecialFolder.MyPictures : Environment.SpecialFolder.MyVideos);
    }
}
