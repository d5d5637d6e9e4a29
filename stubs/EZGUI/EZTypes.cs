// Stand-in for the EZ GUI library's shared small types: pointer info, transitions, the delegates, IUIObject, EZScreenPlacement.
using UnityEngine;

public struct POINTER_INFO
{
    public enum INPUT_EVENT { NO_CHANGE, PRESS, DRAG, RELEASE, RELEASE_OFF, TAP }

    public INPUT_EVENT evt;
    public Vector3 devicePos;
    public Vector3 inputDelta;
}

public interface IUIObject
{
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);
public delegate void EZValueChangedDelegate(IUIObject obj);
public delegate void EZTransitionCompleteDelegate(UIPanelBase panel, EZTransition transition);

public class EZTransition
{
    public string name;

    public EZTransition(string name)
    {
        this.name = name;
    }
}

public class EZScreenPlacement : MonoBehaviour
{
}
