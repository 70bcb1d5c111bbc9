using UnityEngine;

/// <summary>
/// Handles the main UI buttons.
/// </summary>
public class UiController : MonoBehaviour
{
    /// <summary>
    /// Plays every background plane of the scene.
    /// </summary>
    public void PlayBtnClick()
    {
        foreach (MovieBackgroundHolder holder in FindObjectsOfType<MovieBackgroundHolder>())
        {
            holder.PlayTexture();
        }
    }
}
