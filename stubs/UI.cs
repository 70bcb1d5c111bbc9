// Stand-in for the Unity engine's UI controls, not the engine: they keep state and raise events.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public readonly UnityEvent onClick = new UnityEvent();
    }

    public class Slider : Selectable
    {
        float current;
        public readonly UnityEvent<float> onValueChanged = new UnityEvent<float>();

        /// <summary>Setting it raises onValueChanged.</summary>
        public float value
        {
            get { return current; }
            set
            {
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
