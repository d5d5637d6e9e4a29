/*
 * Extends XBaseButton around a required UIButton, adding a text label, a set of switchable icons
 * and a color flash. Awake records the first child PackedSprite as the default icon and
 * instantiates every m_butIcons prefab as a child, showing only the first. It then hooks the
 * UIButton's input into the base delegate chain. Icons are addressed by list index: SwitchIcon
 * shows one, and GoDefalt rebuilds the list from the prefabs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(UIButton))]
[AddComponentMenu("ProjectX/UI/XButton")]
public class XButton : XBaseButton
{
    public PackedSprite[] m_butIcons;
    public bool m_hideText = false;
    public Color m_flashingColor = Color.white;

    private List<PackedSprite> _m_butIcons = new List<PackedSprite>();
    private PackedSprite _m_defaultIcons;

    private UIButton _m_button;
    private SpriteText _m_text;

    private bool _m_isFlashing = false;
    private Color _m_original = Color.white;

    public string text
    {
        get
        {
            if (_m_text != null)
            {
                return _m_text.Text;
            }
            // Without a SpriteText child the getter returns the literal string "null", not a null
            // reference.
            return "null";
        }
        set
        {
            if (_m_text != null)
            {
                _m_text.Text = value;
            }
        }
    }

    public bool turnOn
    {
        get
        {
            if (_m_button != null)
            {
                return _m_button.controlIsEnabled;
            }
            return false;
        }
        set
        {
            if (_m_button != null)
            {
                _m_button.controlIsEnabled = value;
            }
        }
    }

    public bool flashing
    {
        get
        {
            return _m_isFlashing;
        }
        set
        {
            if (value)
            {
                // Only a change from off to on saves the current color and starts the coroutine,
                // so setting true twice does not start a second flash.
                if (value != _m_isFlashing)
                {
                    _m_original = _m_button.Color;
                    StartCoroutine("FlashingBut");
                }
            }
            else
            {
                if (value != _m_isFlashing)
                {
                    _m_button.Color = _m_original;
                    // The coroutine is stopped by its string name, which works because it was also
                    // started by name.
                    StopCoroutine("FlashingBut");
                }
            }
            _m_isFlashing = value;
        }
    }

    public void SetSize(int width, int height)
    {
        _m_button.SetSize(width, height);
    }

    public int AddIcon(ref PackedSprite icon)
    {
        icon.transform.parent = this.transform;
        if (_m_defaultIcons != null)
        {
            icon.transform.localPosition = _m_defaultIcons.transform.localPosition;
        }
        else
        {
            icon.transform.localPosition = new Vector3(0,0,1);
        }

        _m_butIcons.Add(icon);
        return _m_butIcons.Count - 1;
    }

    public bool ReomveIcon(int index)
    {
        if (index >= 0 && index < _m_butIcons.Count)
        {
            // Only the list entry is removed; the sprite object stays in the scene, and later
            // indexes shift down by one.
            _m_butIcons.RemoveAt(index);
            return true;
        }
        return false;
    }

    public bool SwitchIcon(int index)
    {
        foreach (PackedSprite s in _m_butIcons)
        {
            s.Hide(true);
        }
        if (index >= 0 && index < _m_butIcons.Count)
        {
            _m_butIcons[index].Hide(false);
            if (_m_defaultIcons != null)
            {
                _m_defaultIcons.Hide(true);
            }
            return true;
        }
        // An invalid index, such as -1, leaves every listed icon hidden and falls back to the
        // default icon.
        if (_m_defaultIcons != null)
        {
            _m_defaultIcons.Hide(false);
        }
        return false;
    }

    public void GoDefalt()
    {
        foreach (PackedSprite s in _m_butIcons)
        {
            // Also destroys icons added later through AddIcon before the prefab set is rebuilt.
            Destroy(s.gameObject);
        }
        _m_butIcons.Clear();

        for (int i = 0; i < m_butIcons.Length; i++)
        {
            PackedSprite icon = Instantiate(m_butIcons[i]) as PackedSprite;
            AddIcon(ref icon);
            _m_butIcons[i].Hide(true);
        }
        if (m_butIcons.Length > 0)
        {
            _m_butIcons[0].Hide(false);
        }
        else if (_m_defaultIcons != null)
        {
            _m_defaultIcons.Hide(false);
        }

        text = string.Empty;
    }

    protected void Awake()
    {
        // Runs before the prefab copies are added, so it finds a sprite already on or under the
        // button, not one of the copies.
        _m_defaultIcons = GetComponentInChildren<PackedSprite>();

        for (int i = 0; i < m_butIcons.Length; i++)
        {
            PackedSprite icon = Instantiate(m_butIcons[i]) as PackedSprite;
            AddIcon(ref icon);
            _m_butIcons[i].Hide(true);
        }
        if (m_butIcons.Length > 0)
        {
            _m_butIcons[0].Hide(false);
        }
        else if (_m_defaultIcons != null)
        {
            _m_defaultIcons.Hide(false);
        }


        _m_button = GetComponent<UIButton>();
        _m_text = GetComponentInChildren<SpriteText>();

        _m_button.AddInputDelegate(InputUIButtonDelegate);
    }

    protected void Update()
    {
        if (_m_text != null)
        {
            // Applied every frame, so a change to m_hideText at runtime takes effect on the next
            // Update.
            _m_text.Hide(m_hideText);
        }
    }

    private IEnumerator FlashingBut()
    {
        // Starting from white, the first step picks the flash color when the original is white and
        // the original color otherwise. After that the color alternates every 0.05 s, giving one
        // full on-off cycle every 0.1 s.
        Color c = Color.white;
        while (true)
        {
            if (c == _m_original)
            {
                c = m_flashingColor;
            }
            else
            {
                c = _m_original;
            }
            _m_button.SetColor(c);
            yield return new WaitForSeconds(0.05f);
        }
    }
}
