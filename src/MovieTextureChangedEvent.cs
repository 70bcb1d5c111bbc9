using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Raised with the new movie whenever a background plane's movie changes.
/// </summary>
[System.Serializable]
public class MovieTextureChangedEvent : UnityEvent<MovieTexture>
{
}
