/*
 * Holds the settings panel's seven controls and lets a plane's code attach handlers to them.
 * Button and slider handlers are added through separate setters, and EnableControls switches all
 * seven together.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The settings panel of a background plane: restore, image and video buttons and the offset and
/// scale sliders.
/// </summary>
public class VideoPlaneSettingsController : MonoBehaviour
{
    public Button Restore;
    public Button Image;
    public Button Video;
    public Slider OffsetX;
    public Slider OffsetY;
    public Slider ScaleX;
    public Slider ScaleY;

    /// <summary>
    /// Each call adds one more listener, so calling a setter twice makes the handler run twice.
    /// </summary>
    public void SetRestoreButtonAction(UnityAction action)
    {
        Restore.onClick.AddListener(action);
    }

    public void SetImageButtonAction(UnityAction action)
    {
        Image.onClick.AddListener(action);
    }

    public void SetVideoButtonAction(UnityAction action)
    {
        Video.onClick.AddListener(action);
    }

    public void SetOffsetXChangingAction(UnityAction<float> action)
    {
        OffsetX.onValueChanged.AddListener(action);
    }

    public void SetOffsetYChangingAction(UnityAction<float> action)
    {
        OffsetY.onValueChanged.AddListener(action);
    }

    public void SetScaleXChangingAction(UnityAction<float> action)
    {
        ScaleX.onValueChanged.AddListener(action);
    }

    public void SetScaleYChangingAction(UnityAction<float> action)
    {
        ScaleY.onValueChanged.AddListener(action);
    }

    /// <summary>
    /// Scene's State reports only Image's interactable, which stands for all seven because this
    /// sets them together.
    /// </summary>
    public void EnableControls(bool enabled)
    {
        foreach (Selectable control in new Selectable[] { Restore, Image, Video, OffsetX, OffsetY, ScaleX, ScaleY })
        {
            control.interactable = enabled;
        }
    }
}
