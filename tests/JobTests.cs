/*
 * Drives the example Scene through its text commands and checks the returned state lines. Clicks
 * that open a file dialog have their answer fed in as console input. Video tests make small clips
 * with ffmpeg, so ffmpeg and ffprobe must be on the path. Parallel runs are off because the
 * engine, the console input, GameController.LastMediaPath and the data folder are static.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each job run through the example's scene and commands, as a user runs it.
/// </summary>
public class JobTests
{
    /// <summary>
    /// One temporary folder for the whole run; Clip reuses the files it makes there.
    /// </summary>
    static readonly string Dir = Directory.CreateTempSubdirectory("jobs").FullName;
    /// <summary>
    /// Text content is enough because the image is never decoded; the texture is named after the
    /// URL's last segment, "pic.png".
    /// </summary>
    static readonly string Picture = Write("pic.png", "not decoded");

    public JobTests()
    {
        // Every test writes its converted media into the same folder under Dir.
        Application.persistentDataPath = Path.Combine(Dir, "data");
    }

    static string Write(string name, string text)
    {
        string path = Path.Combine(Dir, name);
        File.WriteAllText(path, text);
        return path;
    }

    /// <summary>
    /// Makes a one-second test clip with ffmpeg, once.
    /// </summary>
    static string Clip(string name, params string[] options)
    {
        string path = Path.Combine(Dir, name);
        if (!File.Exists(path))
        {
            // A one-second 64x48 test pattern at 10 fps; the caller's options follow, then the
            // output path.
            ProcessStartInfo info = new ProcessStartInfo("ffmpeg", ["-nostdin", "-v", "error", "-f", "lavfi", "-i", "testsrc=d=1:s=64x48:r=10", .. options, path]);
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
            }
        }
        return path;
    }

    static string ToneClip()
    {
        // Adds a sine tone as a second input; -shortest ends the clip with the shorter stream, so
        // it lasts one second and has audio.
        return Clip("tone.mp4", "-f", "lavfi", "-i", "sine=d=1", "-shortest");
    }

    /// <summary>
    /// Clicks a button whose file dialog is answered with the given line.
    /// </summary>
    static string Click(Scene scene, string button, string answer)
    {
        // The dialog reads one line, so each click gets one answer; an empty answer is a cancel.
        Console.SetIn(new StringReader(answer + "\n"));
        return scene.Do("click " + button);
    }

    [Fact]
    public void WizardStepsThroughCanvases()
    {
        Scene scene = new Scene(false);
        Assert.StartsWith("canvas Welcome showing Next |", scene.State());
        // Each click runs one frame, and the state shows the wizard after it.
        Assert.StartsWith("canvas Filters showing Previous Next FilterSettingsRect |", scene.Do("click Next"));
        Assert.StartsWith("canvas Finish showing Previous FinalePreview |", scene.Do("click Next"));
        // On the Finish canvas Next is hidden, so Do reports it unavailable.
        Assert.StartsWith("Next is not available;", scene.Do("click Next"));
        Assert.StartsWith("canvas Filters showing Previous Next FilterSettingsRect |", scene.Do("click Previous"));
    }

    [Fact]
    public void ImagesLoadByUrlAndMissingOnesCallNothing()
    {
        Scene scene = new Scene(false);
        string url = "file://" + Picture;
        // The callback fires within the command's frame, so its text comes before the state in the
        // same result.
        Assert.StartsWith("image pic.png; canvas", scene.Do("image " + url));
        Assert.StartsWith("design " + url + " image pic.png; canvas", scene.Do("design " + url));
        // A missing file gives the fetch an error, so no callback text arrives.
        Assert.StartsWith("canvas", scene.Do("image file:///missing.png"));
        Assert.StartsWith("canvas", scene.Do("design file:///missing.png"));
    }

    [Fact]
    public void BackgroundImageShowsAndMissingFileKeepsThePrevious()
    {
        Scene scene = new Scene(false);
        Assert.Contains("| NonTransparentImageOrVideo texture pic.png mask - alpha 1 ", Click(scene, "Image", Picture));
        // The failed load leaves the earlier texture and material in place.
        Assert.Contains("| NonTransparentImageOrVideo texture pic.png mask - alpha 1 ", Click(scene, "Image", Path.Combine(Dir, "missing.png")));
    }

    [Fact]
    public void BackgroundImageInAlphaMode()
    {
        Scene scene = new Scene(true);
        // A cancel leaves the starting TransparentVideo material, whose colour was never set and
        // so reads as alpha 1.
        Assert.Contains("| TransparentVideo texture - mask - alpha 1 ", Click(scene, "Image", ""));
        // A missing file in alpha mode switches to TransparentImage with no texture and alpha 0.
        Assert.Contains("| TransparentImage texture - mask - alpha 0 ", Click(scene, "Image", Path.Combine(Dir, "missing.png")));
        Assert.Contains("| TransparentImage texture pic.png mask - alpha 1 ", Click(scene, "Image", Picture));
    }

    [Fact]
    public void BackgroundVideoIsConvertedBoundAndPlayed()
    {
        Scene scene = new Scene(false);
        string state = Click(scene, "Video", ToneClip());
        // The movie texture takes the converted file's name; the plane keeps its default position
        // and scale.
        Assert.Contains("| NonTransparentImageOrVideo texture Background.ogv mask - alpha 1 at 0/0 scale 1/1 | movie playing audio stopped | total 999 |", state);
        // Conversion of a non-video fails, so the holder is untouched and the whole state line is
        // unchanged.
        Assert.Equal(state, Click(scene, "Video", Write("notes.txt", "not a video")));
    }

    [Fact]
    public void AlphaVideoBindsTheMaskAndRestoreHidesIt()
    {
        Scene scene = new Scene(true);
        // An ARGB QuickTime clip has an alpha channel and no audio track, hence "audio none"
        // below.
        string alpha = Clip("alpha.mov", "-vf", "format=argb", "-c:v", "qtrle");
        Click(scene, "Image", Picture);
        Assert.Contains("| TransparentVideo texture Background.ogv mask Background_alpha.ogv alpha 1 at 0/0 scale 1/1 | movie playing audio none | total 999 |", Click(scene, "Video", alpha));
        // The tone clip has no alpha channel, so its alphaextract run fails, the output is
        // deleted, and the mask is unbound.
        Assert.Contains("| TransparentVideo texture Background.ogv mask - alpha 1 ", Click(scene, "Video", ToneClip()));
        Assert.Contains("| TransparentVideo texture - mask - alpha 0 ", scene.Do("click Restore"));
    }

    [Fact]
    public void PlaybackPausesStopsAndLoops()
    {
        Scene scene = new Scene(false);
        Click(scene, "Image", Picture);
        Click(scene, "Video", ToneClip());
        scene.Do("loops 2");
        // With two loops of the one-second clip the total is 2; 1.2 s in it still plays, and at
        // 2.2 s it has stopped.
        Assert.Contains("| movie playing audio playing | total 2 |", scene.Do("wait 1.2"));
        Assert.Contains("| movie stopped audio stopped |", scene.Do("wait 1"));
        Assert.Contains("| movie playing audio playing |", scene.Do("click Play"));
        Assert.Contains("| movie stopped audio stopped |", scene.Do("click Pause"));
        scene.Do("click Play");
        Assert.Contains("| movie stopped audio stopped |", scene.Do("click Stop"));
        scene.Do("loops 0");
        scene.Do("click Play");
        // Zero loops gives the total of 999 and keeps playing past 3 s.
        Assert.Contains("| movie playing audio playing | total 999 |", scene.Do("wait 3"));
        scene.Do("click Pause");
        scene.Do("click Play");
        scene.Do("click Pause");
        // The expectation is that Play, Pause, Play, Pause in quick succession still leaves movie
        // and audio playing a second later.
        Assert.Contains("| movie playing audio playing |", scene.Do("wait 1"));
    }

    [Fact]
    public void SlidersMoveAndScaleThePlane()
    {
        Scene scene = new Scene(false);
        scene.Do("slide OffsetX 50");
        scene.Do("slide ScaleY 20");
        scene.Do("slide ScaleX 5");
        // Worked values: OffsetX 50 gives x 0.5, OffsetY -25 gives y -0.25, ScaleX 5 gives width
        // 0.5, ScaleY 20 gives height 2.
        Assert.Contains(" at 0.5/-0.25 scale 0.5/2 |", scene.Do("slide OffsetY -25"));
    }

    [Fact]
    public void RestoreClearsMediaHidesThePlaneAndDropsTheAudio()
    {
        Scene scene = new Scene(false);
        Click(scene, "Video", ToneClip());
        // Restore unbinds the texture, drops the movie and audio, brings alpha to 0 and the total
        // to 0.
        Assert.Contains("| NonTransparentImageOrVideo texture - mask - alpha 0 at 0/0 scale 1/1 | movie none audio none | total 0 |", scene.Do("click Restore"));
    }

    [Fact]
    public void SettingsControlsTurnOffAndOn()
    {
        Scene scene = new Scene(false);
        // The "controls" word reflects the Image button, which EnableControls switches with the
        // rest.
        Assert.EndsWith("| controls off", scene.Do("controls off"));
        Assert.StartsWith("Restore is not available;", scene.Do("click Restore"));
        Assert.EndsWith("| controls on", scene.Do("controls on"));
    }

    [Fact]
    public void DialogsStartInTheFolderOfTheLastChosenFile()
    {
        // Reset because the field is static, so an earlier test's choice would otherwise decide
        // the folder.
        GameController.LastMediaPath = null;
        Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), GameController.GetLastMediaFolderPath(KnownFolder.Videos));
        GameController.LastMediaPath = Picture;
        // Picture lies directly in Dir, so its folder is Dir.
        Assert.Equal(Dir, GameController.GetLastMediaFolderPath(KnownFolder.Videos));
    }
}
