// Stands in for TextMesh Pro's UGUI text as a holder of its text. Fonts, layout and rendering are
// left out.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text { get; set; }
    }
}
