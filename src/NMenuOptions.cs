/*
 * Lets the player view and change sound volume, touch input sensitivity and the high-quality
 * graphics flag, all held on the NAppProfile singleton. Opening plays the panel's in-animation and
 * copies the profile values into the controls. The slider and checkbox callbacks then write
 * changes back, with the volume going through the audio manager when one exists. Closing saves the
 * whole profile before the base close runs, and both transitions finish only once the panel
 * animation stops.
 */
using UnityEngine;

/// <summary>
/// Options menu.
/// </summary>
public class NMenuOptions : NMenu
{
    public UISlider mSoundSlider;

    public UISlider mInputSensitivitySlider;

    public GameObject mInputSensitivityGO;

    public UICheckbox mHQCheckbox;

    public override void NOpen()
	{
        base.NOpen();

        PlayAnimation("OptionsPanelAnimationIn");

        RefreshFromProfile();
    }

    public override void NClose()
    {
        // Saving before base.NClose means every value the callbacks wrote into the profile is
        // persisted when the menu is closed.
        NAppProfile.GetInstance().SaveAll(false);

        base.NClose();
    }

    protected override bool IsReadyToFinishOpening()
    {
        bool ret = base.IsReadyToFinishOpening();
        // A missing Animation component counts as finished, so a panel without one is not held in
        // the opening state.
        ret &= animation == null || !animation.isPlaying;
        return ret;
    }

    protected override bool IsReadyToFinishClosing()
    {
        bool ret = base.IsReadyToFinishClosing();
        ret &= animation == null || !animation.isPlaying;
        return ret;
    }

    protected override void InternalStartClosing()
    {
        PlayAnimation("OptionsPanelAnimationOut");
        base.InternalStartClosing();
    }

    /// <summary>
    /// Called on open and after a reset, so the widgets show the current profile values.
    /// </summary>
    private void RefreshFromProfile()
    {
        NAppProfile appProfile = NAppProfile.GetInstance();

        mSoundSlider.sliderValue = appProfile.SoundVolume;

        UpdateInputState(appProfile);

        mHQCheckbox.isChecked = appProfile.HQGraphics;
    }

    private void UpdateInputState(NAppProfile appProfile)
    {
        mInputSensitivitySlider.sliderValue = appProfile.InputTouchSensitivity;
    }

    /// <summary>
    /// The reset, slider and checkbox callbacks do nothing unless the menu is opening or fully
    /// opened, so input while closing or closed is ignored.
    /// </summary>
    private bool IsReadyForUser()
    {
        return (IsMenuOpening || IsMenuOpened);
    }

    // callback from UIButton
    public void OnBackButton()
    {
        NMenuManager.GetInstance().PlayMenuButtonConfirm();
        NMenuManager.GetInstance().OpenMenu("NMenuTitle", true);
    }

    // callback from UIButton
    public void OnResetProfileButton()
    {
        if (!IsReadyForUser()) return;

        // The controls are refreshed straight after ResetAll so they show the reset values.
        NAppProfile.GetInstance().ResetAll();

        RefreshFromProfile();
    }

    // callback from UIButton
    public void OnSwitchProfileButton()
    {
        NMenuManager.GetInstance().PlayMenuButtonConfirm();
        NAppProfile.GetInstance().UserSelectsOptionsSwitchProfile();
    }

    // callback from UISlider
    public void OnSoundSliderChange(float stepValue)
    {
        if (!IsReadyForUser()) return;

        AudioManager audioManager = NMenuManager.GetInstance().NAudioManager;

        // Without an audio manager, the new volume is only stored in the profile.
        if (audioManager != null)
        {
            audioManager.UpdateSoundVolume(stepValue);
        }
        else
        {
            NAppProfile appProfile = NAppProfile.GetInstance();
            appProfile.SoundVolume = stepValue;
        }
    }

    // callback from UISlider
    public void OnInputSliderChange(float stepValue)
    {
        if (!IsReadyForUser()) return;
        
        NAppProfile appProfile = NAppProfile.GetInstance();

        appProfile.InputTouchSensitivity = stepValue;
    }

    // callback from UICheckbox
    public void OnHQGraphics(bool bChecked)
    {
        if (!IsReadyForUser()) return;

        NMenuManager.GetInstance().PlayMenuButtonConfirm();

        NAppProfile appProfile = NAppProfile.GetInstance();
        appProfile.HQGraphics = bChecked;
    }
}
