/*
 * Builds a fresh scene of stub game objects and wires its buttons and sliders to the controllers,
 * much as the inspector would. It keeps the controls in name-keyed dictionaries so that text
 * commands can reach them. Do turns one command into a control action, a loader coroutine or a
 * setting, then steps the engine at least one frame. It returns anything said, any loader callback
 * text collected meanwhile, and a State line read back from the renderer, transforms and audio.
 * Because the engine, GameController.Instance and CameraController.Instance are static, only the
 * most recently built Scene is consistent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part: builds what the Unity scene holds, set as the inspector sets it, and carries
/// out one command at a time followed by frames of 0.1 s.
/// </summary>
public class Scene
{
    /// <summary>
    /// Seconds per frame; "wait" divides by it, so "wait 1.2" gives 1.2 / 0.1 = 12 frames.
    /// </summary>
    public const float Frame = 0.1f;

    public readonly MovieBackgroundHolder Holder;
    public readonly WizardSwitchController Wizard;
    public readonly CameraController Camera;
    readonly ImagesLoader loader;
    /// <summary>
    /// Keyed by the control's object name, which is the word that "click" and "slide" take; an
    /// unknown name throws KeyNotFoundException.
    /// </summary>
    readonly Dictionary<string, Button> buttons = new Dictionary<string, Button>();
    readonly Dictionary<string, Slider> sliders = new Dictionary<string, Slider>();
    /// <summary>
    /// Collects loader callback text, which can arrive during any frame; Do reports it and then
    /// empties it, so each arrival is printed once.
    /// </summary>
    string arrived = "";

    /// <summary>
    /// Builds the scene and runs its first frame; in alpha mode the plane starts with TransparentVideo.
    /// </summary>
    public Scene(bool alpha)
    {
        // Empties the engine's objects, coroutines, started set and clock; without this
        // FindObjectsOfType would also find holders from an earlier Scene.
        Engine.Clear();
        GameObject game = new GameObject("GameController");
        // AddComponent calls Awake at once, so GameController.Instance is set before the Play
        // button is wired to it below.
        game.AddComponent<GameController>().UiController = game.AddComponent<UiController>();
        Camera = new GameObject("Camera").AddComponent<CameraController>();
        // State looks for the plane's AudioSource on this object.
        Camera.Recorder = new GameObject("Recorder").transform;

        VideoPlaneSettingsController settings = new GameObject("SettingsPanel").AddComponent<VideoPlaneSettingsController>();
        settings.Restore = Add(buttons, "Restore");
        settings.Image = Add(buttons, "Image");
        settings.Video = Add(buttons, "Video");
        settings.OffsetX = Add(sliders, "OffsetX");
        settings.OffsetY = Add(sliders, "OffsetY");
        settings.ScaleX = Add(sliders, "ScaleX");
        settings.ScaleY = Add(sliders, "ScaleY");

        GameObject plane = new GameObject("Background");
        MeshRenderer renderer = plane.AddComponent<MeshRenderer>();
        plane.AddComponent<PlaneScaler>();
        plane.AddComponent<MovieConverter>();
        // Fields set after AddComponent are seen by Start, because Start only runs on the first
        // Engine.Step at the end of the constructor.
        Holder = plane.AddComponent<MovieBackgroundHolder>();
        Holder.HolderPlaneName = plane.name;
        Holder.NonTransparentImageOrVideo = new Material { name = "NonTransparentImageOrVideo" };
        Holder.TransparentImage = new Material { name = "TransparentImage" };
        Holder.TransparentVideo = new Material { name = "TransparentVideo" };
        Holder.UsesAlpha = alpha;
        Holder.settingsController = settings;
        // The starting material depends on the mode; State reads whichever material the renderer
        // holds at the time.
        renderer.material = alpha ? Holder.TransparentVideo : Holder.NonTransparentImageOrVideo;

        // Play goes through UiController, which plays every holder in the scene rather than just
        // this one.
        Add(buttons, "Play").onClick.AddListener(GameController.Instance.UiController.PlayBtnClick);
        Add(buttons, "Pause").onClick.AddListener(Holder.PauseTexture);
        Add(buttons, "Stop").onClick.AddListener(Holder.StopTexture);

        GameObject wizard = new GameObject("Wizard");
        Wizard = wizard.AddComponent<WizardSwitchController>();
        Wizard.Canvases = new List<GameObject>();
        // The canvases become siblings in this order; State treats the last sibling as the front,
        // so the front canvas depends on how the wizard reorders them.
        foreach (string name in new[] { "Welcome", "Filters", "Finish" })
        {
            GameObject canvas = new GameObject(name);
            canvas.transform.SetParent(wizard.transform);
            Wizard.Canvases.Add(canvas);
        }
        Wizard.FilterSettingsRect = new GameObject("FilterSettingsRect");
        Wizard.FinalePreview = new GameObject("FinalePreview");
        Wizard.Next = Add(buttons, "Next");
        Wizard.Next.onClick.AddListener(Wizard.NextEvent);
        Wizard.Previous = Add(buttons, "Previous");
        Wizard.Previous.onClick.AddListener(Wizard.PreviousEvent);

        loader = new GameObject("ImagesLoader").AddComponent<ImagesLoader>();
        // This first frame calls Start on every behaviour added above, then Update once.
        Engine.Step(Frame);
    }

    /// <summary>
    /// Names the new object after the control and stores it under that name; a repeated name
    /// replaces the earlier entry.
    /// </summary>
    static T Add<T>(Dictionary<string, T> controls, string name) where T : Selectable, new()
    {
        return controls[name] = new GameObject(name).AddComponent<T>();
    }

    /// <summary>
    /// Carries out a command, runs its frames and returns what it said, what arrived and the state line.
    /// </summary>
    public string Do(string command)
    {
        // Empty entries are dropped, so repeated spaces are harmless; a missing word throws
        // IndexOutOfRangeException, which Program catches and prints.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string said = "";
        // Every command advances at least one frame, so coroutines and Update move on even after a
        // click.
        int frames = 1;
        switch (words[0])
        {
            case "click":
                Button button = buttons[words[1]];
                // Hidden or non-interactable buttons are not clicked. The command still runs its
                // frame and returns the state, prefixed with the refusal.
                if (button.gameObject.activeSelf && button.interactable)
                {
                    button.onClick.Invoke();
                }
                else
                {
                    said = words[1] + " is not available; ";
                }
                break;
            case "slide":
                // Setting the value raises onValueChanged at once, so listeners run before the
                // frame does.
                sliders[words[1]].value = Number(words[2]);
                break;
            case "loops":
                Holder.LoopCount = Number(words[1]);
                break;
            case "controls":
                // Only the exact word "on" enables; any other word disables.
                Holder.EnableSettingsControls(words[1] == "on");
                break;
            case "wait":
                // Rounding absorbs float error, since 1.2f / 0.1f is not exactly 12. The floor of
                // 1 makes "wait 0" still run one frame.
                frames = Math.Max(1, (int)Math.Round(Number(words[1]) / Frame));
                break;
            case "image":
                // StartCoroutine runs the routine up to its first yield now, and the frames below
                // move it on; the callback appends to arrived.
                loader.StartCoroutine(loader.LoadImage(words[1], texture => arrived += "image " + texture.name + "; "));
                break;
            case "design":
                loader.StartCoroutine(loader.LoadDesignImage(new Design { ImageSrc = words[1] },
                    (texture, design) => arrived += "design " + design.ImageSrc + " image " + texture.name + "; "));
                break;
            default:
                // Program catches this and prints the message.
                throw new ArgumentException("unknown command " + words[0]);
        }

        for (int i = 0; i < frames; i++)
        {
            Engine.Step(Frame);
        }
        // Said text first, then arrivals, then state, so a callback fired during this command's
        // frames shows in this command's result.
        string result = said + arrived + State();
        arrived = "";
        return result;
    }

    static float Number(string text)
    {
        // Invariant culture makes "1.2" parse the same on any locale; text that is not a number
        // throws FormatException.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// One line: the wizard's front canvas and shown controls; the plane's material, texture, mask,
    /// alpha, position and scale; movie and audio; the camera's total play time; the settings controls.
    /// </summary>
    public string State()
    {
        // The front canvas is the one whose sibling index is last among the wizard's children.
        GameObject front = Wizard.Canvases.Find(c => c.transform.GetSiblingIndex() == Wizard.Canvases.Count - 1);
        // Listed in this fixed order, and only those whose activeSelf is true.
        GameObject[] shown = { Wizard.Previous.gameObject, Wizard.Next.gameObject, Wizard.FilterSettingsRect, Wizard.FinalePreview };
        // The material is read from the renderer, so the name shows which of the holder's
        // materials is bound. The mask is "_Mask", and alpha is "_Color".a.
        Material material = Holder.GetComponent<Renderer>().material;
        Transform plane = Holder.transform;
        AudioSource audio = Camera.Recorder.GetComponent<AudioSource>();
        return string.Format(CultureInfo.InvariantCulture,
            "canvas {0} showing {1} | {2} texture {3} mask {4} alpha {5} at {6}/{7} scale {8}/{9} | movie {10} audio {11} | total {12} | controls {13}",
            front.name, string.Join(" ", shown.Where(o => o.activeSelf).Select(o => o.name)),
            material.name, Name(material.mainTexture), Name(material.GetTexture("_Mask")), material.GetColor("_Color").a,
            plane.localPosition.x, plane.localPosition.y, plane.localScale.x, plane.localScale.z,
            Holder.movTexture == null ? "none" : Playing(Holder.movTexture.isPlaying), audio == null ? "none" : Playing(audio.isPlaying),
            Camera.TimeToPlay, buttons["Image"].interactable ? "on" : "off");
    }

    /// <summary>
    /// An unbound texture prints as "-".
    /// </summary>
    static string Name(Texture texture)
    {
        return texture == null ? "-" : texture.name;
    }

    static string Playing(bool playing)
    {
        return playing ? "playing" : "stopped";
    }
}
