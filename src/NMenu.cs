/*
 * Runs a tree of menus through a five-state lifecycle (None, Opening, Opened, Closing, Closed),
 * where each menu owns a list of child menus that it ticks, opens and closes. A parent calls Tick
 * every frame on each child that is not closed, and children are ticked before their parent acts.
 * Closing has two phases: RequestToClose asks the children to close and enters Closing, and NClose
 * then closes the children, sets Closed and deactivates the GameObject. Subclasses override the
 * readiness hooks so that a transition waits, for example until an animation ends. A queued child
 * open runs in Tick and can first close the other children.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NMenu : MonoBehaviour
{
    public string MenuName { get { return mMenuName; } }

    public bool IsMenuNone { get { return mMenuState == MenuState.MenuState_None;  } }
    public bool IsMenuOpening { get { return mMenuState == MenuState.MenuState_Opening; } }
    public bool IsMenuOpened { get { return mMenuState == MenuState.MenuState_Opened; } }
    public bool IsMenuClosing { get { return mMenuState == MenuState.MenuState_Closing; } }

    /// <summary>
    /// Checks recursively, so a menu whose own state is Closed still reports not closed while any
    /// child is not closed; with no children only its own state counts.
    /// </summary>
    public bool IsMenuClosed
    {
        get
        {
            for (int i = 0, count = mChildMenus.Count; i < count; i++)
            {
                if (!mChildMenus[i].IsMenuClosed)
                {
                    return false;
                }
            }

            return (mMenuState == MenuState.MenuState_Closed);
        }
    }

    private enum MenuState
    {
        MenuState_None,
        MenuState_Opening,
        MenuState_Opened,
        MenuState_Closing,
        MenuState_Closed
    }
	
	public string mMenuName;
	
	public List<NMenu> mChildMenus = new List<NMenu>();

    private NMenu mPendingOpenChildMenu = null;
    private bool mOpenChildMenuCloseOthers = false;

    private MenuState mMenuState = MenuState.MenuState_None;
	
	/// <summary>
	/// Children tick first so that changes to their state in this frame are already visible to the
	/// readiness checks below.
	/// </summary>
	public virtual void Tick()
    {
        if (IsMenuClosed)
        {
            Debug.Log("Menu '" + mMenuName + "' should not be ticked while closed.");
            return;
        }

        for (int i = 0, count = mChildMenus.Count; i < count; i++)
        {
            if (!mChildMenus[i].IsMenuClosed)
            {
                mChildMenus[i].Tick();
            }
        }

        // Each tick does only one of these: finish closing, finish opening, or run the queued
        // child open; a queued open therefore waits until this menu has finished opening.
        if (IsMenuClosing)
        {
            if (IsReadyToFinishClosing())
            {
                NClose();
            }
        }
        else if (IsMenuOpening)
        {
            if (IsReadyToFinishOpening())
            {
                InternalFinishOpening();             
            }
        }
        else if (null != mPendingOpenChildMenu)
        {
            // RequestCloseAllChildMenus returns true only when every child reports closed, so the
            // queued open is retried each tick until then; for example, if child A is animating
            // out, child B opens on the first tick after A reaches Closed.
            if (!mOpenChildMenuCloseOthers || RequestCloseAllChildMenus())
            {
                if (mPendingOpenChildMenu.IsMenuClosed || mPendingOpenChildMenu.IsMenuClosing)
                {
                    mPendingOpenChildMenu.NOpen();
                }

                mPendingOpenChildMenu = null;
            }
        }
    }

    public virtual void NOpen()
    {
        // A Closing menu is not skipped here, so reopening it goes straight back to Opening.
        if (IsMenuOpened || IsMenuOpening)
        {
            return;
        }

        mMenuState = MenuState.MenuState_Opening;

        // Children are force-closed only when an inactive object is activated, so a menu reopened
        // while still active keeps its children as they are.
        if (!gameObject.activeSelf)
        {
            NGUITools.SetActive(gameObject, true);            
            ForceCloseAllChildMenus();
        }
    }

    /// <summary>
    /// Finishes the close at once and ignores readiness; it clears any queued child open and closes
    /// children depth-first before deactivating.
    /// </summary>
    public virtual void NClose()
    {
        mPendingOpenChildMenu = null;

        for (int i = 0, count = mChildMenus.Count; i < count; i++)
        {
            if (!mChildMenus[i].IsMenuClosed)
            {
                mChildMenus[i].NClose();
            }
        }

        mMenuState = MenuState.MenuState_Closed;

        NGUITools.SetActive(gameObject, false);
    }

    protected virtual void InternalFinishOpening()
    {
        // Keeps a late finish from overwriting Closing or Closed.
        if (!IsMenuOpening)
        {
            return;
        }

        mMenuState = MenuState.MenuState_Opened;
    }

    public virtual void RequestToClose()
    {
        if (IsMenuOpened || IsMenuOpening)
        {
            // Children are asked first so that the readiness check in InternalStartClosing can see
            // whether they have already closed.
            RequestCloseAllChildMenus();
            mMenuState = MenuState.MenuState_Closing;
            InternalStartClosing();
        }
    }

    /// <summary>
    /// Subclasses start their out-animation here and then call base; if the menu is not ready, Tick
    /// finishes the close later.
    /// </summary>
    protected virtual void InternalStartClosing()
    {
        if (IsReadyToFinishClosing())
        {
            NClose();
        }
    }

    protected virtual bool IsReadyToFinishOpening()
    {
        return true;
    }

    protected virtual bool IsReadyToFinishClosing()
    {
        bool ready = true;

        for (int i = 0, count = mChildMenus.Count; i < count; i++)
        {
            if (!mChildMenus[i].IsMenuClosed)
            {
                ready = false;
            }
        }

        return ready;
    }

    /// <summary>
    /// Sends a close request to each opening or opened child and reports whether all children are
    /// closed after this pass; a child that closes at once counts as closed in the same call.
    /// </summary>
    protected bool RequestCloseAllChildMenus()
    {
        bool allClosed = true;

        for (int i = 0, count = mChildMenus.Count; i < count; i++)
        {
            if (mChildMenus[i].IsMenuOpened || mChildMenus[i].IsMenuOpening)
            {
                mChildMenus[i].RequestToClose();
            }

            if (!mChildMenus[i].IsMenuClosed)
            {
                allClosed = false;
            }
        }

        return allClosed;
    }

    /// <summary>
    /// Skips readiness checks and animations.
    /// </summary>
    public void ForceCloseAllChildMenus()
    {
        for (int i = 0, count = mChildMenus.Count; i < count; i++)
        {
            if (!mChildMenus[i].IsMenuClosed)
            {
                mChildMenus[i].NClose();
            }
        }
    }   	

    /// <summary>
    /// Linear search in which the first match wins; returns null when no child has that name.
    /// </summary>
    public NMenu GetChildMenu(string name)
    {
        for (int i = 0, count = mChildMenus.Count; i < count; i++)
        {
            if (mChildMenus[i].MenuName == name)
            {
                return mChildMenus[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Without bCloseActive, a closed child opens at once next to any others; with it, the open is
    /// queued for Tick and replaces an earlier queued child, and an unknown name clears the queue.
    /// </summary>
    public void OpenChildMenu(string name, bool bCloseActive)
    {
        if (IsMenuClosed || IsMenuClosing)
        {
            Debug.LogWarning("Ignoring open child menu since menu is closing");
            return;
        }

        if(!bCloseActive)
        {
            NMenu menu = GetChildMenu(name);
            if(null != menu && menu.IsMenuClosed)
            {
                menu.NOpen();
            }
        }
        else
        {
            if (mPendingOpenChildMenu != null)
            {
                Debug.LogWarning("There is already another child menu that is waiting to be opened: " + mPendingOpenChildMenu.MenuName);
            }

            mPendingOpenChildMenu = GetChildMenu(name);

            if (mPendingOpenChildMenu != null)
            {
                mOpenChildMenuCloseOthers = bCloseActive;
            }
        }
    }

    public void CloseChildMenu(string name)
    {
        NMenu menu = GetChildMenu(name);

        if (null != menu)
        {
            if (menu.IsMenuOpened || menu.IsMenuOpening)
            {
                menu.RequestToClose();
            }
        }
    }

    public virtual void OnPopupCallbackConfirm(string msg)
    {

    }

    public virtual void OnPopupCallbackCancel(string msg)
    {

    }

    public virtual void OnPopupCallbackOK(string msg)
    {

    }

    protected void PlayAnimation(string anim)
    {       
        // Cross-fades if an animation is already playing so the switch is blended, otherwise plays
        // directly.
        if (animation.isPlaying)
        {
            animation.CrossFade(anim);
        }
        else
        {
            animation.Play(anim);
        }
    }

    /// <summary>
    /// Always yields at least one frame, then one more each frame while the animation plays.
    /// </summary>
    IEnumerator WaitForAnimation(Animation anim)
    {
        do
        {
            yield return null;
        } while (anim.isPlaying);       
    }
    
    public void PlayAndWaitForAnimation(Animation anim, string animName)
    {
        // The coroutine starts only when Play succeeds.
        if (null != anim && anim.Play(animName))
        {
            StartCoroutine(WaitForAnimation(anim));
        }
    }
}
