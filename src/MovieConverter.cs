/*
 * Converts a video picked in a file dialog into up to three files in the persistent data folder,
 * each named after the holder's plane. It makes a silent movie, an alpha-mask movie only when the
 * holder uses alpha, and an audio-only file. If no movie file results, it stops without touching
 * the holder. Otherwise it reads the source's duration with ffprobe and hands the paths to the
 * holder.
 */
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Converts a chosen video with ffmpeg into the Theora movie, alpha mask and Vorbis audio that the
/// plane's MovieBackgroundHolder loads from the persistent data folder.
/// </summary>
public class MovieConverter : MonoBehaviour
{
    public void OpenBackgroundVideo()
    {
        string source = FileOperations.Open("Select Background Video", GameController.GetLastMediaFolderPath(KnownFolder.Videos), FileType.Videos);
        // An empty answer is a cancel: the last media path and the existing outputs are left as
        // they are.
        if (string.IsNullOrEmpty(source))
        {
            return;
        }

        GameController.LastMediaPath = source;
        MovieBackgroundHolder holder = GetComponent<MovieBackgroundHolder>();
        string movie = "/" + holder.HolderPlaneName + ".ogv";
        string alpha = "/" + holder.HolderPlaneName + "_alpha.ogv";
        string audio = "/" + holder.HolderPlaneName + ".ogg";

        Convert(source, movie, "-an", "-c:v", "libtheora", "-q:v", "7");
        if (holder.UsesAlpha)
        {
            Convert(source, alpha, "-an", "-vf", "alphaextract", "-c:v", "libtheora", "-q:v", "7");
        }
        Convert(source, audio, "-vn", "-c:a", "libvorbis");

        string moviePath = Application.persistentDataPath + movie;
        // Convert deletes a failed output, so a missing file here means the conversion failed, for
        // example on a file that is not a video.
        if (!File.Exists(moviePath))
        {
            return;
        }

        string probe;
        Run(out probe, "ffprobe", "-v", "error", "-print_format", "json", "-show_format", source);
        holder.videoInfo = JsonConvert.DeserializeObject<ProbeInfo>(probe);
        holder.OpenVideoFile(moviePath, alpha, audio);
    }

    /// <summary>
    /// Deletes the old output, then converts into it; the output of a failed run is deleted.
    /// </summary>
    static void Convert(string source, string output, params string[] options)
    {
        string path = Application.persistentDataPath + output;
        // Deleting first means no stale output from an earlier choice survives a failed run;
        // File.Delete does not throw when the file is absent.
        File.Delete(path);
        string printed;
        // -nostdin keeps ffmpeg off the console input and -y overwrites without asking. The extra
        // options go between the input and the output path.
        if (Run(out printed, "ffmpeg", ["-nostdin", "-v", "error", "-y", "-i", source, .. options, path]) != 0)
        {
            File.Delete(path);
        }
    }

    static int Run(out string printed, string program, params string[] arguments)
    {
        // Only standard output is redirected, and it is read to the end before waiting, so a full
        // pipe cannot stall the child.
        ProcessStartInfo info = new ProcessStartInfo(program, arguments) { RedirectStandardOutput = true };
        using (Process process = Process.Start(info))
        {
            printed = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return process.ExitCode;
        }
    }
}
