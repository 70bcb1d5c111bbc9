using UnityEngine;

/// <summary>
/// The recording camera: holds the recorder object and how long a recording plays.
/// </summary>
public class CameraController : MonoBehaviour
{
    public static CameraController Instance;

    /// <summary>
    /// The recorder object, on which the planes' audio sources are added.
    /// </summary>
    public Transform Recorder;

    /// <summary>
    /// Total play time: the longest PlayWithLoop of the scene's background planes.
    /// </summary>
    public float TimeToPlay;

    void Awake()
    {
        Instance = this;
    }

    public void UpdateTimeToPlay()
    {
        TimeToPlay = 0;
        foreach (MovieBackgroundHolder holder in FindObjectsOfType<MovieBackgroundHolder>())
        {
            if (holder.PlayWithLoop > TimeToPlay)
            {
                TimeToPlay = holder.PlayWithLoop;
            }
        }
    }
}
