// Stand-in for the engine's two UI add-ons, the NGUI widgets and TextMesh Pro: only the members that
// the game's scripts call. Nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public float alpha { get; set; } = 1.0f;
}

public class UISprite : UIWidget
{
    public UIAtlas atlas { get; set; }
    public string spriteName { get; set; }
}

public class UILabel : UIWidget
{
    public string text { get; set; }
}

public class UIAtlas : MonoBehaviour
{
}

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public Color color { get; set; }
        public string text { get; set; }
    }
}

// The engine's own UI library: only imported by the scripts, nothing of it is used.
namespace UnityEngine.UI
{
    internal static class Namespace
    {
    }
}
