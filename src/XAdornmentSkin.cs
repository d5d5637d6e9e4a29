using UnityEngine;

// The look of an adornment, attached at a reference point of the unit's skin.
[AddComponentMenu("ProjectX/Unit/XAdornmentSkin")]
public class XAdornmentSkin : XAttachedItem
{
}
