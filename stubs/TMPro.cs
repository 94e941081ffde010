// Stand-in for TextMesh Pro's TMPro: not the package, only the text that the scripts set.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
    }
}
