// Stand-in for the Unity engine, not the engine: renderers, materials, textures and sound keep
// their state only; nothing is decoded, drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        /// <summary>
        /// A plain field: reading it returns the assigned material itself, whereas Unity's
        /// Renderer.material returns a per-renderer copy.
        /// </summary>
        public Material material;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        /// <summary>The "_MainTex" texture.</summary>
        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void SetTexture(string property, Texture texture)
        {
            properties[property] = texture;
        }

        public Texture GetTexture(string property)
        {
            object value;
            return properties.TryGetValue(property, out value) ? value as Texture : null;
        }

        public void SetColor(string property, Color color)
        {
            properties[property] = color;
        }

        /// <summary>White when the colour was never set.</summary>
        public Color GetColor(string property)
        {
            object value;
            return properties.TryGetValue(property, out value) ? (Color)value : new Color(1, 1, 1, 1);
        }

        public void SetFloat(string property, float value)
        {
            properties[property] = value;
        }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class MovieTexture : Texture
    {
        public bool isReadyToPlay;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Play only sets the flag, which stays true until Pause or Stop. Unity's MovieTexture and
        /// AudioSource stop on their own when a non-looping clip ends.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
