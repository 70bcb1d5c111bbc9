using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Coroutines that fetch images from URLs and pass the textures to callbacks.
/// </summary>
public class ImagesLoader : MonoBehaviour {

	/// <summary>
	/// loads image of design. used for displaying purposes
	/// </summary>
	/// <param name="design"> design whose image url is loaded</param>
	/// <param name="okAction">action should be implemented as stated</param>
	public IEnumerator LoadDesignImage(Design design, UnityAction<Texture2D, Design> okAction)
	{
		WWW www = new WWW(design.ImageSrc);
		yield return (www);
		// On error the callback never runs; only a log line is written.
		if (www.error == null)
		{
			okAction(www.texture, design);
		}
		else
		{
			Debug.Log("Design Image Loading Error!");
		}
	}


    /// <summary>
    /// Same as LoadDesignImage but with a plain URL and no design passed back.
    /// </summary>
    public IEnumerator LoadImage(string url, UnityAction<Texture2D> okAction)
    {
        WWW www = new WWW(url);
        yield return (www);
        if (www.error == null)
        {
            okAction(www.texture);
        }
        else
        {
            Debug.Log("Image Loading Error!");
        }
    }
}
