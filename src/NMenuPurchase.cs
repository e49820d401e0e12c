/*
 * Shows a popup while a store purchase or restore is pending. Opening hides the close button and
 * shows a spinner sprite. StartPurchase or StartRestorePurchase sets the message and makes Tick
 * turn the spinner, and FinishPurchase stops it and swaps the spinner for the close button.
 */
using UnityEngine;

public class NMenuPurchase : NMenu
{
    public UILabel mDescription;

    public UISprite mAnimatedSprite;

    public UIButton mCloseButton;

    private bool mWaiting = false;

    public override void NOpen()
    {
        base.NOpen();

        NGUITools.SetActive(mCloseButton.gameObject, false);
        NGUITools.SetActive(mAnimatedSprite.gameObject, true);

        PlayAnimation ("NMenuPopupIn");
    }

    protected override bool IsReadyToFinishOpening()
    {
        bool ret = base.IsReadyToFinishOpening();
        ret &= !animation.isPlaying;
        return ret;
    }

    protected override bool IsReadyToFinishClosing()
    {
        bool ret = base.IsReadyToFinishOpening();
        ret &= !animation.isPlaying;
        return ret;
    }

    protected override void InternalStartClosing()
    {
        PlayAnimation ("NMenuPopupOut");
        base.InternalStartClosing();
    }

    public override void Tick()
    {
        base.Tick();

        // While waiting, the sprite turns 180 degrees per second about z, scaled by frame time, so
        // its speed does not depend on frame rate.
        if (mWaiting)
            mAnimatedSprite.transform.Rotate(0,0,Time.deltaTime*-180);
    }

    public void StartPurchase(string productName)
    {
        mWaiting = true;
        // The localized prefix is followed directly by the product name and a period, with no
        // separator inserted between them.
        mDescription.text = NAppProfile.GetInstance().Localize.GetText("contactingStore") + productName + ".";
    }

    public void FinishPurchase()
    {
        //Hide Animated Sprite and show close button
        NGUITools.SetActive(mCloseButton.gameObject, true);
        NGUITools.SetActive(mAnimatedSprite.gameObject, false);
        mWaiting = false;
    }

    public void StartRestorePurchase()
    {
        mWaiting = true;
        mDescription.text = NAppProfile.GetInstance().Localize.GetText("restoringPurchases");
    }
}
