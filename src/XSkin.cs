/*
 * Dresses a unit in this character skin. PlugUnit parents the skin to the unit at its origin, adds
 * its equipment attributes and audio clips to the unit, and starts a coroutine that flashes the
 * skin. UnplugUnit reverses each of those steps. Setting flashSkin triggers one short grey flash
 * followed by black. In the editor, Reset rebuilds the named reference points under the skeleton's
 * bones and under the skin root.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(XDrawSkeleton))]
public class XSkin : XAttachedPoint
{
    private XUnit _m_unit;
    
    private XFacialAnimation _m_facial;
    
    private XEquipmentAttribute _m_equipmentAttribute;
    
    public AudioClip [] m_audioClips;

    private bool _m_isFlashSkin = false;

    private SkinnedMeshRenderer[] _m_skinMesh;
    public bool flashSkin
    {
        set
        {
            _m_isFlashSkin = value;
        }
        get
        {
            return _m_isFlashSkin;
        }
    }

    public void SwitchFacial(XFacialAnimation.Facial facial)
    {
        if (_m_facial != null)
        {
            _m_facial.m_facial = facial;
        }
    }

    /// <summary>
    /// Unplugs any previous unit first, so attributes and clips are never added twice.
    /// </summary>
    public void PlugUnit(XUnit unit)
    {
        if (_m_unit != null)
        {
            UnplugUnit();
        }

        _m_unit = unit;

        if (_m_unit != null)
        {
            // The local scale is saved and put back after reparenting, because reparenting keeps
            // the world transform and would otherwise change it.
            Vector3 scale = transform.localScale;
            transform.parent = _m_unit.thisTransform;

            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = scale;

            if (_m_equipmentAttribute != null)
            {
                _m_unit.unitAttributeOp.AddAttribute(_m_equipmentAttribute);
            }

            if (_m_unit.animaitonController != null)
            {
                foreach (AudioClip clip in m_audioClips)
                {
                    _m_unit.animaitonController.AddAudioClip(clip);
                }
            }

            StartCoroutine(FlashingSkin());
        }
    }

    public void UnplugUnit()
    {
        // Stops the flash coroutine even when no unit is attached, since PlugUnit starts a new one
        // each time.
        StopAllCoroutines();

        if (_m_unit != null)
        {
            if (_m_equipmentAttribute != null)
            {
                _m_unit.unitAttributeOp.RemoveAttribute(_m_equipmentAttribute);
            }

            if (_m_unit.animaitonController != null)
            {
                foreach (AudioClip clip in m_audioClips)
                {
                    _m_unit.animaitonController.RemoveAudioClip(clip.name);
                }
            }
        }

        transform.parent = null;
        
        _m_unit = null;
    }

    protected void Awake()
    {
        _m_facial = GetComponentInChildren<XFacialAnimation>();
        
        _m_equipmentAttribute = GetComponent<XEquipmentAttribute>();

        // The renderers are cached once here, so the flash only covers meshes present at Awake.
        _m_skinMesh = GetComponentsInChildren<SkinnedMeshRenderer>();


    }

    /// <summary>
    /// GameObject.Find searches the whole scene and returns one active object, so this removes the
    /// first match for each reference-point name before making new ones. DestroyImmediate is used
    /// so those names are already gone when the new points are added.
    /// </summary>
    protected void Reset()
    {
        string[] path = 
        {
            "RefPointLH", 
            "RefPointRH", 
            "RefPointBK", 
            "RefPointT", 
            "RefPointEye", 
            "RefPointH",
            "RefPointBD"
        };

        // clean the old refs
        foreach (string name in path)
        {
            GameObject go = GameObject.Find(name);
            if (go != null)
            {
                DestroyImmediate(go);
            }
        }

        // attach new refs
        string[] refPath = 
        {
            "Bip01 L Hand", 
            "Bip01 R Hand", 
            "Bip01 Spine", 
            "Bip01 Pelvis", 
            "Bip01 Head"
        };
        foreach (string name in refPath)
        {
            GameObject go = GameObject.Find(name);

            if (go != null)
            {
                string refName = string.Empty;
                switch (name)
                {
                    case "Bip01 L Hand":
                        refName = "RefPointLH";
                        break;
                    case "Bip01 R Hand":
                        refName = "RefPointRH";
                        break;
                    case "Bip01 Spine":
                        refName = "RefPointBK";
                        break;
                    case "Bip01 Pelvis":
                        refName = "RefPointT";
                        break;
                    case "Bip01 Head":
                        refName = "RefPointEye";
                        break;
                }
                // A fresh reference point sits exactly on its bone, with no local offset or
                // rotation, and follows that bone.
                GameObject refGo = new GameObject();
                refGo.name = refName;
                refGo.transform.parent = go.transform;

                refGo.transform.localPosition = Vector3.zero;
                refGo.transform.localRotation = Quaternion.identity;
            }
        }

        {
            // The remaining two reference points have no bone source and are placed at the skin
            // root instead.
            GameObject refGo = new GameObject();
            refGo.name = "RefPointH";
            refGo.transform.parent = transform;

            refGo.transform.localPosition = Vector3.zero;
            refGo.transform.localRotation = Quaternion.identity;

            refGo = new GameObject();
            refGo.name = "RefPointBD";
            refGo.transform.parent = transform;
            
            refGo.transform.localPosition = Vector3.zero;
            refGo.transform.localRotation = Quaternion.identity;
        }

    }

    /// <summary>
    /// Polls once per frame. When the flag is set, it tints every cached mesh grey (100 of 255) for
    /// 0.05 scaled seconds, then black, and then clears the flag. A set made during those 0.05
    /// seconds is therefore absorbed into the same flash.
    /// </summary>
    IEnumerator FlashingSkin()
    {
        for (;;)
        {
            if (flashSkin)
            {
                Color c = new Color32(100, 100, 100, 255);

                foreach (SkinnedMeshRenderer smr in _m_skinMesh)
                {
                    smr.renderer.material.SetColor("_Color", c);
                }

                yield return new WaitForSeconds(0.05f);
                c = Color.black;

                foreach (SkinnedMeshRenderer smr in _m_skinMesh)
                {
                    smr.renderer.material.SetColor("_Color", c);
                }

                flashSkin = false;
            }
            else
            {
                yield return null;
            }
        }
    }
}
