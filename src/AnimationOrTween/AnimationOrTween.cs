using UnityEngine;

namespace AnimationOrTween
{
	public enum Trigger
	{
		OnClick,
		OnHover,
		OnPress,
		
		/// <summary>
		/// The True and False variants fire only on that state, while OnHover, OnPress and
		/// OnActivate fire on either.
		/// </summary>
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	}

    public enum Direction
    {
        /// <summary>
        /// The values are signed, so multiplying a direction by -1 flips Forward and Reverse while
        /// Toggle stays 0.
        /// </summary>
        Reverse		= -1,
        Toggle		= 0,
        Forward		= 1,
    }

    // What to do if the tween has disable checked
    public enum DisableCondition
    {
        // Do not disable when finished
        DoNotDisable	= 0,

        // Disable the object if the tween ended playing in reverse (Default)
        DisableAfterReverse = -1,

        // Disable the object if the tween ended playing in the forward direction
        DisableAfterForward	= 1,
    }

    // What happens when an object is enabled
    public enum EnableCondition
    {
        // Do nothing (default)
        DoNothing	= 0,

        // The object will start playing the animation
        EnableThenPlay = 1,
    }
}
