/*
 * Binds the options screen to the shared settings on XMain.instance.m_setting. Start copies the
 * stored volumes into the two sliders and hooks the vibration toggle, and the slider and toggle
 * callbacks write each change straight back.
 */
using UnityEngine;

public class OptionControl : MonoBehaviour 
{
    public UISlider MusicSlider;
    public UISlider VolumeSlider;
    public UIStateToggleBtn VibToggle;

    // Use this for initialization
    protected void Start()
    {
        MusicSlider.Value = XMain.instance.m_setting.m_backgroundSourceVolume;
        VolumeSlider.Value = XMain.instance.m_setting.m_sfxSourceVolume;
        VibToggle.SetValueChangedDelegate(ValueChanged);
    }

    public void OnMusicSliderMove()
    {
        XMain.instance.m_setting.m_backgroundSourceVolume = MusicSlider.Value;
    }

    /// <summary>
    /// One slider drives both the effect volume and the ambient volume, so the two are equal after
    /// it moves.
    /// </summary>
    public void OnVolumeSliderMove()
    {
        XMain.instance.m_setting.m_sfxSourceVolume = VolumeSlider.Value;
        XMain.instance.m_setting.m_ambientSourceVolume = VolumeSlider.Value;
    }

    void ValueChanged(IUIObject obj)
    {
        UIStateToggleBtn tog = (UIStateToggleBtn)obj;
        if (tog.StateNum == 0)
        {
            XMain.instance.m_setting.m_vibrate = true;
        }
        else
        {
            XMain.instance.m_setting.m_vibrate = false;
        }
    }
}
