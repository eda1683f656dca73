/*
 * Stand-in for the engine's UI Graphic and TextMesh Pro's TextMeshProUGUI: a coloured text.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text { get; set; }
        public float fontSize { get; set; } = 36f;
    }
}
