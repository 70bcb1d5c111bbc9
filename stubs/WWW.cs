// Stand-in for the Unity engine's WWW, not the engine: it fetches the bytes of a file:// or http(s)
// URL at once and names the texture, movie and clip after the URL; nothing is decoded.
using System;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();

        /// <summary>Null on success, else the failure's message.</summary>
        public string error;
        public Texture2D texture;
        public MovieTexture movie;
        public AudioClip audioClip;

        public WWW(string url)
        {
            try
            {
                if (url.StartsWith("file://"))
                {
                    File.ReadAllBytes(url.Substring("file://".Length));
                }
                else
                {
                    client.GetByteArrayAsync(url).GetAwaiter().GetResult();
                }
                string name = url.Substring(url.LastIndexOf('/') + 1);
                texture = new Texture2D { name = name };
                movie = new MovieTexture { name = name, isReadyToPlay = true };
                audioClip = new AudioClip { name = name };
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public static string UnEscapeURL(string s)
        {
            return Uri.UnescapeDataString(s);
        }
    }
}
