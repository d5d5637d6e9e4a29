/*
 * Keeps a set of attachment points on a character and moves items onto and off them. Each
 * XAttachedPointData ties a XAttachedRefPoint key to a Transform. GetAttachedPoint finds the entry
 * by key, and the attach, detach and position methods all go through it. Attaching parents the
 * item under the point at zero local offset and keeps its own scale. Every detach path calls the
 * item's Detach hook first, then unparents it and zeroes its local position and rotation, which
 * after unparenting is the world origin. OnDestroy releases all children of every point, and
 * OnDrawGizmos marks each point in the editor.
 */
using UnityEngine;

using System;

[System.Serializable]
public class XAttachedPointData {
    //-------------------------------------------------------------------------
    public Transform m_transform;
    public string m_tag = string.Empty;
    public XAttachedRefPoint m_refPoint = XAttachedRefPoint.Body;
}


/// <summary>
/// Base for anything that can hang on an attachment point. The detach methods call Detach before
/// unparenting, so overrides run while the item is still under the point. The default does nothing.
/// </summary>
public abstract class XAttachedItem : MonoBehaviour {
    public virtual void Detach() {
        
    }
}

[AddComponentMenu( "ProjectX/SystemModule/XAttachedPoint" )]
public class XAttachedPoint : MonoBehaviour {
    //-------------------------------------------------------------------------
    public void DetachAllObject() {

        foreach ( XAttachedPointData refPointData in m_refPointList ) {
            if ( refPointData.m_transform != null ) {
                // Walks the children backwards because setting a child's parent to null removes it
                // from this transform's child list. Counting up would skip the child that moves
                // into the freed index.
                for ( int i = refPointData.m_transform.childCount - 1; i >= 0; --i ) {
                    Transform child = refPointData.m_transform.GetChild( i );
                    XAttachedItem item = child.GetComponent<XAttachedItem>();

                    if ( item != null ) {
                        item.Detach();
                    }

                    // The child is unparented here, so the zeroed local values put it at the world
                    // origin with no rotation.
                    child.parent = null;
                    child.localPosition = Vector3.zero;
                    child.localRotation = Quaternion.identity;
                }
            }
        }
    }

    public void DetachWeapon( XAttachedRefPoint refPoint, XAttachedItem obj ) {
        XAttachedPointData pointData = GetAttachedPoint( refPoint );
        if ( pointData != null ) {
            // GetComponentsInChildren returns an array, so unparenting inside the loop does not
            // disturb the iteration. It also checks the point transform itself and skips inactive
            // objects.
            foreach ( XWeaponSkin weapon in pointData.m_transform.GetComponentsInChildren<XWeaponSkin>() ) {
                // Compares component references, so only the given instance is released. If obj is
                // not a XWeaponSkin under this point, nothing happens.
                if ( weapon == obj ) {
                    weapon.Detach();
                    weapon.transform.parent = null;
                    weapon.transform.localPosition = Vector3.zero;
                    weapon.transform.localRotation = Quaternion.identity;

                }
                

            }
        }
    }

    public void DetachAllWeapon( XAttachedRefPoint refPoint ) {
        XAttachedPointData pointData = GetAttachedPoint( refPoint );
        if ( pointData != null ) {
            // Releases every XWeaponSkin under the point, including ones nested inside other
            // items, not only direct children.
            foreach ( XWeaponSkin weapon in pointData.m_transform.GetComponentsInChildren<XWeaponSkin>() ) {
               
                     weapon.Detach();
                    weapon.transform.parent = null;
                    weapon.transform.localPosition = Vector3.zero;
                    weapon.transform.localRotation = Quaternion.identity;

                


            }
        }
    }

    public void DetachSFX( XAttachedRefPoint refPoint, XAttachedItem obj ) {
        XAttachedPointData pointData = GetAttachedPoint( refPoint );
        if ( pointData != null ) {
            // Same search and release as DetachWeapon, matched against XSFX components instead.
            foreach ( XSFX sfx in pointData.m_transform.GetComponentsInChildren<XSFX>() ) {
                if ( sfx == obj ) {
                    sfx.Detach();
                    sfx.transform.parent = null;
                    sfx.transform.localPosition = Vector3.zero;
                    sfx.transform.localRotation = Quaternion.identity;

                }


            }
        }
    }


    public void DetachAllSFX( XAttachedRefPoint refPoint ) {
        XAttachedPointData pointData = GetAttachedPoint( refPoint );
        if ( pointData != null ) {
            foreach ( XSFX sfx in pointData.m_transform.GetComponentsInChildren<XSFX>() ) {

                sfx.Detach();
                sfx.transform.parent = null;
                sfx.transform.localPosition = Vector3.zero;
                sfx.transform.localRotation = Quaternion.identity;




            }
        }
    }

    public void DetachAdornment( XAttachedRefPoint refPoint ) {
        XAttachedPointData attachedData = GetAttachedPoint( refPoint );

        if ( attachedData != null && attachedData.m_transform != null ) {
            // Only the first XAdornmentSkin found is released; any further ones stay attached.
            XAdornmentSkin adornment = attachedData.m_transform.GetComponentInChildren<XAdornmentSkin>();

            if ( adornment != null ) {
                adornment.Detach();
                adornment.transform.parent = null;
                adornment.transform.localPosition = Vector3.zero;
                adornment.transform.localRotation = Quaternion.identity;

            }
        }

    }

    public bool AttachObject( XAttachedRefPoint refPoint, XAttachedItem obj ) {
        XAttachedPointData attachedData = GetAttachedPoint( refPoint );
        if ( attachedData!= null ) {
            if ( obj != null ) {
                Transform t = obj.transform;
                // Reparenting keeps the world transform, so localScale would be recomputed against
                // the new parent. Saving it and writing it back keeps the item's own scale.
                // Example: an item of scale 1 under a point with world scale 2 would otherwise
                // become 0.5.
                Vector3 size = t.localScale;

                t.parent = attachedData.m_transform;
                t.localPosition = Vector3.zero;
                t.localRotation = Quaternion.identity;
                t.localScale = size;
                
            }
         
            // Returns true whenever the key exists, even when obj is null and nothing was
            // attached. False means no point has that key.
            return true;
        }
        return false;
    }

    public bool TryGetAttachedPointPos( XAttachedRefPoint refPoint, out Vector3 pos ) {
        XAttachedPointData attachedData = GetAttachedPoint( refPoint );
        if ( attachedData != null ) {
            // This is the world-space position; TryGetAttachedPointLocalPos gives it relative to
            // the point's parent instead.
            pos = attachedData.m_transform.position;
            return true;
        }
        // The out value must be set on every path. Zero here carries no meaning, so callers check
        // the return value.
        pos = Vector3.zero;
        return false;
    }

    public bool TryGetAttachedPointLocalPos( XAttachedRefPoint refPoint, out Vector3 pos ) {
        XAttachedPointData attachedData = GetAttachedPoint( refPoint );
        if ( attachedData != null ) {
            pos = attachedData.m_transform.localPosition ;
            return true;
        }
        pos = Vector3.zero;
        return false;
    }

    protected void OnDestroy() {
        // Items are unparented before this component goes, so anything still on a point is left in
        // the scene as a root object instead of staying under the point transforms.
        DetachAllObject();
    }

   
    protected void OnDrawGizmos() {
        if ( m_refPointList != null ) {
            Gizmos.color = m_refPointColor;
            foreach ( XAttachedPointData attachedData in m_refPointList ) {
                if ( attachedData != null && attachedData.m_transform != null ) {
                    // Drawn in the editor only; entries without a transform are skipped.
                    Gizmos.DrawWireSphere( attachedData.m_transform.position, m_refPointRadius );
                }
            }

        }


    }


    /// <summary>
    /// Linear search where the first entry with a matching key wins. A duplicate key later in the
    /// list is never returned here, though DetachAllObject and the gizmos still visit it.
    /// </summary>
    private XAttachedPointData GetAttachedPoint( XAttachedRefPoint refPoint ) {
        foreach ( XAttachedPointData attachedData in m_refPointList ) {
            if ( attachedData.m_refPoint == refPoint ) {
                return attachedData;
            }
        }
        return null;
    }

    //-------------------------------------------------------------------------
    // public data members:
    //-------------------------------------------------------------------------
    public XAttachedPointData[] m_refPointList;
    /// <summary>
    /// Radius, in world units, of the gizmo sphere drawn at each point.
    /// </summary>
    public float m_refPointRadius = 0.1f;
    public Color m_refPointColor = Color.red;
}
