// Stand-in for Unity's UnityEngine.UI: not Unity, only the members that the scripts and the
// console player call. Nothing is drawn.
using System;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    // A blank placeholder image: no sprite, only its fill and whether it shows.
    public class Image : Behaviour
    {
        private float fill = 1;

        public float fillAmount
        {
            get => fill;
            set => fill = Math.Clamp(value, 0, 1);
        }
    }

    public class Button : Behaviour
    {
        // The handlers joined to the button, as Unity's inspector joins them.
        public event Action onClick;

        public void Click()
        {
            onClick?.Invoke();
        }
    }
}
