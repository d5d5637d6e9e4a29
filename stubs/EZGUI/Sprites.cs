// Stand-in for the EZ GUI library's sprites and texts (SpriteText, PackedSprite, UIProgressBar): nothing is drawn; colour, hiding, size, text and value are kept.
using UnityEngine;

public class SpriteBase : MonoBehaviour
{
    public Color Color = Color.white;
    public bool hidden;
    public float width;
    public float height;
    private Camera _renderCamera;

    // The camera that draws the control: the one set, else the first camera under the UIManager.
    public Camera renderCamera
    {
        get
        {
            if (_renderCamera == null && UIManager.instance != null)
            {
                _renderCamera = UIManager.instance.GetComponentInChildren<Camera>();
            }
            return _renderCamera;
        }
        set { _renderCamera = value; }
    }

    public void SetColor(Color c)
    {
        Color = c;
    }

    public void Hide(bool hide)
    {
        hidden = hide;
    }

    public bool IsHidden()
    {
        return hidden;
    }

    public void SetSize(float w, float h)
    {
        width = w;
        height = h;
    }
}

public class PackedSprite : SpriteBase
{
}

public class SpriteText : SpriteBase
{
    public string Text = "";
}

public class UIProgressBar : SpriteBase
{
    public float Value;
}
