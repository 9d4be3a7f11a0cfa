/*
 * Stand-in for TextMeshPro: a text component with the fields the plug-in sets. Nothing renders it;
 * the host prints the enabled texts of active objects as the screen.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TMPro;

public enum TextAlignmentOptions { TopLeft, Center }

public class TMP_FontAsset : Object { }

public struct VertexGradient
{
    public Color topLeft, topRight, bottomLeft, bottomRight;

    public VertexGradient(Color topLeft, Color topRight, Color bottomLeft, Color bottomRight) =>
        (this.topLeft, this.topRight, this.bottomLeft, this.bottomRight) = (topLeft, topRight, bottomLeft, bottomRight);
}

public class TextMeshProUGUI : Graphic
{
    public string text { get; set; } = "";
    public TMP_FontAsset font { get; set; }
    public float fontSize { get; set; }
    public TextAlignmentOptions alignment { get; set; }
    public bool enableVertexGradient { get; set; }
    public VertexGradient colorGradient { get; set; }
}
