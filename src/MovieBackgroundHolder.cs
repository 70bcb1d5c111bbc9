/*
 * Shows an image, an opaque video, or a video paired with a separate alpha-mask video on this
 * object's mesh, and times how often playback loops. OpenVideoFile starts coroutines that load the
 * movie, mask and audio with WWW, and each arrival reaches SetUseVideo, which swaps materials and
 * triggers the UI play handler. In alpha mode SetUseVideo acts only on every second call, so the
 * movie and the mask must both arrive before the video shows. Play, pause and stop do nothing
 * until _videoLoaded is set. Update then replays or stops the media by comparing elapsed time with
 * TimeToPlay and LoopCount. Start wires the settings panel to the restore, image, video, move and
 * scale methods.
 */
using System.IO;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MovieBackgroundHolder : MonoBehaviour
{
    public string HolderPlaneName;
    
    [Header("Resource path")]
    public string MoviePath;
    public string MovieAlphaPath;
    public string MovieAudioPath;
    public string TexturePath;
    public ProbeInfo videoInfo;
    public VideoPlaneSettingsController settingsController;
    public MovieTexture movTexture;
    public MovieTexture movAlphaTexture;
    Texture2D defTexture;

    [Header("Available materials")]
    public Material NonTransparentImageOrVideo;
    public Material TransparentImage;
    public Material TransparentVideo;
    /// <summary>
    /// Set once a video texture has been put on the material; play, pause and stop do nothing while
    /// it is false.
    /// </summary>
    public bool _videoLoaded = false;

    [Header("Alpha option")]
    public bool UsesAlpha;

    [Header("Panel objects")]
    public float MoveRatio = 1f;
    public float ScaleRatio = 1f;

    /// <summary>
    /// Counts SetUseVideo calls in alpha mode: the first call raises it to 1, and the second
    /// applies the video material and sets it back to 0.
    /// </summary>
    public int _videosLoaded = 0;
    /// <summary>
    /// Scale and position captured in Start, with the Y scale read from localScale.z; slider values
    /// are applied relative to these.
    /// </summary>
    public float _initialScaleX;
    public float _initialScaleY;
    public float _initialLocationX;
    public float _initialLocationY;
    private float timeToPlay;
    /// <summary>
    /// timeOfStartPlay holds the Time.time at which play began and is 0 when stopped; lastLoop
    /// holds the last loop index at which Update restarted the media.
    /// </summary>
    private float timeOfStartPlay;
    private float loopCount;
    private float lastLoop;
    private float playedTime;

    public float MovieDuration
    {
        get
        {
            // Zero when no probe info is held.
            return videoInfo == null ? 0f : videoInfo.format.Duration;
        }
    }

    AudioSource audioSource;
    public MovieTextureChangedEvent OnVideoChanged;
    MeshRenderer renderer;

    public MovieTexture MovTexture
    {
        get
        {
            return movTexture;
        }
        set
        {
            // Setting null also drops videoInfo, so TimeToPlay becomes 0, while a non-null movie
            // keeps whatever videoInfo is assigned; the assignment then fires OnVideoChanged and
            // counts as one video arrival in SetUseVideo.
            movTexture = value;
            if(movTexture == null)
            {
                videoInfo = null;
            }
            TimeToPlay = videoInfo == null ? 0f : videoInfo.format.Duration;

            if(OnVideoChanged != null)
            {
                OnVideoChanged.Invoke(value);
            }

            SetUseVideo();
        }
    }

    public MovieTexture MovAlphaTexture
    {
        get
        {
            return movAlphaTexture;
        }
        set
        {
            movAlphaTexture = value;
            SetUseVideo();
        }
    }

    public Texture2D DefTexture
    {
        get
        {
            return defTexture;
        }
        set
        {
            defTexture = value;
        }
    }

    /// <summary>
    /// Length of one loop in seconds; every change makes CameraController refresh its play time.
    /// </summary>
    public float TimeToPlay
    {
        get
        {
            return timeToPlay;
        }
        set
        {
            timeToPlay = value;
            CameraController.Instance.UpdateTimeToPlay();
        }
    }
    public float LoopCount
    {
        get
        {
            return loopCount;
        }
        set
        {
            loopCount = value;
            CameraController.Instance.UpdateTimeToPlay();
        }
    }
    /// <summary>
    /// Total play time across all loops, using a count of 999 when no loop count is set: TimeToPlay
    /// 12 with LoopCount 3 gives 36, and with LoopCount 0 it gives 11988.
    /// </summary>
    public float PlayWithLoop
    {
        get
        {
            return TimeToPlay * (LoopCount > 0 ? LoopCount : 999);
        }
    }

    public MeshRenderer Renderer
    {
        get
        {
            if(renderer == null)
            {
                renderer = GetComponent<MeshRenderer>();
            }

            return renderer;
        }
    }

    void Start()
    {
        // Both setters read the same main texture, so in alpha mode these two calls form the pair
        // that SetUseVideo waits for.
        MovTexture = GetComponent<Renderer>().material.mainTexture as MovieTexture;
        MovAlphaTexture = GetComponent<Renderer>().material.mainTexture as MovieTexture;
        InitSettingsController();

        _initialScaleX = this.gameObject.transform.localScale.x;
        _initialScaleY = this.gameObject.transform.localScale.z;
        _initialLocationX = this.gameObject.transform.localPosition.x;
        _initialLocationY = this.gameObject.transform.localPosition.y;
    }

    /// <summary>
    /// The setters below run SetUseVideo first; the material edits that follow then clear the
    /// textures, set the color alpha to 0 so the plane is hidden, and reset _videoLoaded. The audio
    /// component lives on the recorder object and is destroyed here.
    /// </summary>
    public void RestoreDefault()
    {
        MoviePath = string.Empty;
        MovieAlphaPath = string.Empty;
        MovieAudioPath = string.Empty;
        TexturePath = string.Empty;

        MovTexture = null;
        MovAlphaTexture = null;
        DefTexture = null;

        Destroy(audioSource);
        audioSource = null;

        Renderer r = GetComponent<Renderer>();
        if (UsesAlpha)
        {
            Color c = r.material.GetColor("_Color");
            c.a = 0;

            r.material.SetTexture("_MainTex", null);
            r.material.SetTexture("_Mask", null);
            r.material.SetFloat("_Transparency", 1);

            r.material.mainTexture = null;
            r.material.SetColor("_Color", c);
            _videoLoaded = false;
        }
        else
        {
            Color c = r.material.GetColor("_Color");
            c.a = 0;

            r.material.SetTexture("_MainTex", null);
            r.material.SetTexture("_Albedo", null);
            r.material.SetColor("_Color", c);

            r.material.mainTexture = null;
            _videoLoaded = false;
        }

    }

    /// <summary>
    /// In alpha mode one call only increments the counter, and the next call swaps in
    /// TransparentVideo with the movie and the mask. Without alpha, each call shows MovTexture at
    /// full opacity. Once the video is applied, the UI play button handler runs.
    /// </summary>
    public void SetUseVideo(bool forced = false)
    {
        Renderer r = GetComponent<Renderer>();
        if (UsesAlpha)
        {
            if (_videosLoaded == 1)
            {
                _videosLoaded = 0;
                r.material = TransparentVideo;
                r.material.SetTexture("_MainTex", MovTexture);
                r.material.SetTexture("_Mask", MovAlphaTexture);
                r.material.SetFloat("_Transparency", 1f);
                _videoLoaded = true;

                GameController.Instance.UiController.PlayBtnClick();
            }
            else
            {
                _videosLoaded++;
            }
        }
        else
        {
            Color c = r.material.GetColor("_Color");
            c.a = 1;
            _videosLoaded = 0;
            r.material.mainTexture = MovTexture;
            _videoLoaded = true;
            r.material.SetColor("_Color", c);

            GameController.Instance.UiController.PlayBtnClick();
        }
    }

    /// <summary>
    /// Shows DefTexture. In alpha mode a missing texture leaves the color alpha at 0, so nothing
    /// shows; without alpha the color is fully opaque even when DefTexture is null.
    /// </summary>
    public void SetUseTexture()
    {
        Renderer r = GetComponent<Renderer>();

        Color c = r.material.GetColor("_Color");
        c.a = 1;

        if (UsesAlpha)
        {
            r.material = TransparentImage;
            r.material.mainTexture = DefTexture;

            if (DefTexture == null)
            {
                c.a = 0;
            }
            r.material.SetColor("_Color", c);
        }
        else
        {

            r.material = NonTransparentImageOrVideo;
            r.material.mainTexture = DefTexture;
            r.material.SetColor("_Color", c);
        }

    }

    internal void OpenTextureFile()
    {
        TexturePath = FileOperations.Open("Select Background Texture", GameController.GetLastMediaFolderPath(KnownFolder.Pictures), FileType.Images);

        if (!string.IsNullOrEmpty(TexturePath))
        {
            GameController.LastMediaPath = TexturePath;
            TexturePath = FormatPath(TexturePath);
            StartCoroutine(LoadTexture(() =>
            {
                SetUseTexture();
            }));
        }
    }

    internal void ScaleThisPlaneX(float amount)
    {
        PlaneScaler p = this.gameObject.GetComponent<PlaneScaler>();
        // A slider value of 10 restores the initial scale: an initial scale of 2, amount 10 and
        // ScaleRatio 1 give a rate of 2, and amount 5 gives 1.
        p.WidthRate = (_initialScaleX * amount / 10) * ScaleRatio;
        p.Scale();
    }

    internal void ScaleThisPlaneY(float amount)
    {
        PlaneScaler p = this.gameObject.GetComponent<PlaneScaler>();
        p.HeightRate = (_initialScaleY * amount / 10) * ScaleRatio;
        p.Scale();
    }

    internal void MoveThisPlaneX(float amount)
    {
        PlaneScaler p = this.gameObject.GetComponent<PlaneScaler>();
        // Offsets from the initial position by a hundredth of the slider value: amount 50 with
        // MoveRatio 1 adds 0.5 to _initialLocationX.
        p.WidthMoveRate = _initialLocationX + (amount / 100) * MoveRatio;
        p.Move();
    }

    internal void MoveThisPlaneY(float amount)
    {
        PlaneScaler p = this.gameObject.GetComponent<PlaneScaler>();
        p.HeightMoveRate = _initialLocationY + (amount / 100) * MoveRatio;
        p.Move();
    }

    private string FormatPath(string path)
    {
        return WWW.UnEscapeURL("file:///" + path);
    }

    public void OpenVideoFile(string path, string alpha_path, string audio_path)
    {
        // The movie path is used as given, while the alpha and audio paths are appended directly
        // to persistentDataPath, so they must carry their own leading separator. Nothing happens
        // when the movie file is missing.
        MoviePath = path;
        MovieAlphaPath = Application.persistentDataPath + alpha_path;
        MovieAudioPath = Application.persistentDataPath + audio_path;

        if (File.Exists(MoviePath))
        {
            // Clearing the old texture, flag, still image and audio keeps play, pause, stop and loop
            // timing from acting on the previous media while the new movie loads.
            GetComponent<Renderer>().material.mainTexture = null;
            _videoLoaded = false;
            DefTexture = null;
            Destroy(audioSource);
            audioSource = null;
            StartCoroutine(loadMovie());
            // The alpha mask is only loaded in alpha mode and only when its file exists; else an
            // empty mask counts as its arrival.
            if (UsesAlpha && File.Exists(MovieAlphaPath))
            {
                StartCoroutine(loadAlpha());
            }
            else if (UsesAlpha)
            {
                MovAlphaTexture = null;
            }

            // Audio is optional and loads independently of the video streams.
            if(File.Exists(MovieAudioPath))
            {
                StartCoroutine(loadAudio());
            }

        }
    }

    IEnumerator loadMovie()
    {
        WWW www = new WWW(FormatPath(MoviePath));
        yield return www;
        if (www.error != null)
        {
            Debug.LogError(www.error);
            yield break; // stop the coroutine here
        }
        MovTexture = www.movie;
        // Waits until the movie can play before showing it again; a movie that never becomes ready
        // keeps this loop running. In alpha mode the assignment above is the movie's one arrival.
        while (!MovTexture.isReadyToPlay)
        {
            yield return new WaitForEndOfFrame();
        }

        // In alpha mode the setter call above has already counted as the movie's arrival, so a
        // second SetUseVideo call here would be taken as the mask's.
        if (!UsesAlpha)
        {
            SetUseVideo();
        }
    }

    IEnumerator loadAlpha()
    {
        WWW www = new WWW(FormatPath(MovieAlphaPath));
        yield return www;
        if (www.error != null)
        {
            Debug.LogError(www.error);
            yield break; // stop the coroutine here
        }

        // Writes the field rather than the property, so the single SetUseVideo call below is the
        // mask's one arrival.
        movAlphaTexture = www.movie;
        
        SetUseVideo();
    }

    IEnumerator loadAudio()
    {
        WWW www = new WWW(FormatPath(MovieAudioPath));
        yield return www;
        if (www.error != null)
        {
            Debug.LogError(www.error);
            yield break; // stop the coroutine here
        }

        // The AudioSource is added to the camera recorder's object rather than to this one;
        // RestoreDefault and OpenVideoFile remove it by destroying this reference.
        audioSource = CameraController.Instance.Recorder.gameObject.AddComponent<AudioSource>();
        audioSource.loop = false;
        audioSource.clip = www.audioClip;
        audioSource.playOnAwake = true;
    }

    /// <summary>
    /// The callback runs even when the download fails, and DefTexture then keeps its earlier value.
    /// </summary>
    public IEnumerator LoadTexture(UnityAction action)
    {
        WWW www = new WWW(TexturePath);
        yield return (www);
        if (string.IsNullOrEmpty(www.error) == true)
        {
            DefTexture = www.texture;
        }

        action();
    }

    IEnumerator PlayTextureInNextFrame(bool recording = false)
    {
        // Delays play until the end of the current frame.
        yield return new WaitForEndOfFrame();

        PlayTextureNow(recording);
    }

    /// <summary>
    /// Passing recording as true keeps the audio silent while the movie plays.
    /// </summary>
    private void PlayTextureNow(bool recording = false)
    {
        if (_videoLoaded)
        {
            if (MovTexture != null)
            {
                MovTexture.Play();
            }
            if (UsesAlpha && MovAlphaTexture != null)
            {
                MovAlphaTexture.Play();
            }

            if (audioSource != null && audioSource.clip != null && !recording)
            {
                audioSource.Play();
            }
        }

        // The start time and last loop are reset even when nothing plays; Update uses them to time
        // loops.
        lastLoop = 0;
        timeOfStartPlay = Time.time;
    }

    public void PlayTexture(bool recording = false)
    {
        // Nothing starts, and loop timing is not reset, until a video is loaded.
        if (_videoLoaded)
        {
            PlayTextureNow(recording);
        }
    }

    /// <summary>
    /// Zeroing timeOfStartPlay ends the loop checks in Update. The movie is stopped only once it is
    /// ready to play.
    /// </summary>
    public void StopTexture()
    {
        if (_videoLoaded)
        {
            if (MovTexture != null && MovTexture.isReadyToPlay)
            {
                MovTexture.Stop();
            }
            if (UsesAlpha && MovAlphaTexture != null)
            {
                MovAlphaTexture.Stop();
            }

            if (audioSource != null)
            {
                audioSource.Stop();
            }
            lastLoop = 0;
            timeOfStartPlay = 0;
        }
    }

    /// <summary>
    /// The loop timers are left untouched, so Update keeps measuring from the original start time
    /// while playback is paused.
    /// </summary>
    public void PauseTexture()
    {
        if (_videoLoaded)
        {
            if (MovTexture != null && MovTexture.isReadyToPlay)
            {
                MovTexture.Pause();
            }
            if (UsesAlpha && MovAlphaTexture != null)
            {
                MovAlphaTexture.Pause();
            }

            if (audioSource != null)
            {
                audioSource.Pause();
            }
        }
    }
    /// <summary>
    /// Hands this object's handlers to the settings panel; the video button is wired only when a
    /// MovieConverter sits on the same object.
    /// </summary>
    private void InitSettingsController()
    {
        if (settingsController != null)
        {
            settingsController.SetRestoreButtonAction(RestoreDefault);
            settingsController.SetImageButtonAction(OpenTextureFile);
            MovieConverter mc = GetComponent<MovieConverter>();
            if (mc != null)
            {
                settingsController.SetVideoButtonAction(mc.OpenBackgroundVideo);
            }
            settingsController.SetOffsetXChangingAction(MoveThisPlaneX);
            settingsController.SetOffsetYChangingAction(MoveThisPlaneY);
            settingsController.SetScaleXChangingAction(ScaleThisPlaneX);
            settingsController.SetScaleYChangingAction(ScaleThisPlaneY);
        }
        else
        {
            Debug.LogError("SettingsController not ussigned for " + this.gameObject.name);
        }
    }

    internal void EnableSettingsControls(bool enable)
    {
        // Expects settingsController to be assigned.
        settingsController.EnableControls(enable);
    }

    /// <summary>
    /// Loop timing runs only while play has started and no still image is set. With TimeToPlay 10
    /// and LoopCount 3: at 20 s the index becomes 2, above lastLoop 1, so the media restarts and
    /// lastLoop becomes 2; at 30 s the index is 3, which reaches LoopCount, so playback stops. With
    /// LoopCount 0 the media restarts at each new index.
    /// </summary>
    void Update()
    {
        playedTime = 0;
        if (timeOfStartPlay > 0 && defTexture == null)
        {
            bool rePlay = false;
            bool stop = false;
            float playingTime = Time.time - timeOfStartPlay;
            int loopMultiplier = Mathf.FloorToInt(playingTime / TimeToPlay);
            if (LoopCount > 0)
            {
                if (loopMultiplier < LoopCount && loopMultiplier > lastLoop)
                {
                    rePlay = true;
                }
                else if (loopMultiplier >= LoopCount)
                {
                    stop = true;
                }
            }
            else
            {
                if (loopMultiplier > lastLoop)
                {
                    rePlay = true;
                }
            }

            if (stop)
            {
                StopTexture();
            }
            else if (rePlay)
            {
                lastLoop = loopMultiplier;
                RePlay();
            }
            playedTime = playingTime;

        }
    }

    /// <summary>
    /// Stops and then starts every stream so that all of them restart together. Unlike
    /// PlayTextureNow, it also plays the audio while recording, and it touches the movie only once
    /// the movie is ready to play.
    /// </summary>
    private void RePlay()
    {
        if (MovTexture != null && MovTexture.isReadyToPlay)
        {
            MovTexture.Stop();
        }
        if (UsesAlpha && MovAlphaTexture != null)
        {
            MovAlphaTexture.Stop();
        }
        if (audioSource != null)
        {
            audioSource.Stop();
        }


        if (MovTexture != null && MovTexture.isReadyToPlay)
        {
            MovTexture.Play();
        }
        if (UsesAlpha && MovAlphaTexture != null)
        {
            MovAlphaTexture.Play();
        }

        if (audioSource != null)
        {
            audioSource.Play();
        }
    }
}
