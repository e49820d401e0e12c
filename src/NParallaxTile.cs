/*
 * A single parallax tile whose x position is its scroll position and whose width comes from its
 * sprite. It also carries an optional effect chosen by mFXType: a delayed alpha fade on a child
 * sprite tagged FXFire, pooled flak explosions on a timer while on screen, or child FXGeneral
 * effects ticked while on screen. Spawn finds the effect objects and resets them. Layers call Tick
 * each frame with the screen edges, and call ResetFX when they recycle the tile. Tick and ResetFX
 * act only for the alpha-fade, flak and general types.
 */
using UnityEngine;
using System;

public class NParallaxTile : NGameObject
{
    private float mWidth;
    private float mSpriteExtent;
    
    public NParallaxTile mNextTile;
    
    public enum FX_TYPE
    {
        FX_NONE = 0,
        FX_ALPHAFADE = 1,
        FX_FLAKEXPLOSION = 2,
        FX_GENERAL = 3, // Pull some pre-instantiated FX from the children and activate them are the set timers
        FX_FADEINOUT = 4,
    }
    
    public FX_TYPE mFXType;
    
    private tk2dBaseSprite mFXSprite;
    private bool mFXStarted;
    
    /// <summary>
    /// Drives the alpha of the fade effect. mFXStarted ensures it is started at most once per
    /// reset.
    /// </summary>
    private NEaser mFXEaser = new NEaser(NEaser.NEASE_TYPE.NEASE_OUT);
    
    private float mFXTimer;

    private FXGeneral[] mFXList;
    private int mFXCount;
    
    public float ScrollPosition
    {
        get { return gameObject.transform.position.x; }
        set 
        { 
            Vector3 pos = gameObject.transform.position;
            pos.x = value; 
            gameObject.transform.position = pos; 
        }
    }
    
    public float TileWidth
    {
        get { return mWidth; }
        // The sprite width is added on store, so setting 30 with an 8-unit sprite stores 38. The
        // getter returns the stored sum, not the value that was set.
        set { mWidth = value + mSpriteExtent; } 
    }
    
    public float LeftEdgeAbs
    {
        get { return gameObject.transform.position.x; }
    }

    public float RightEdgeAbs
    {
        get { return (gameObject.transform.position.x + mWidth); }
    }

    /// <summary>
    /// Sets the width to the sprite's full width. If no sprite is found, the extent keeps its
    /// earlier value.
    /// </summary>
    public void EditorSetTileWidth()
    {
        tk2dSprite sprite = gameObject.GetComponent<tk2dSprite>();

        if (sprite != null)
        {
            mSpriteExtent = sprite.ExtentsX() * 2;
        }

        mWidth = mSpriteExtent;
    }
    
    public override void Spawn(uint inParentNID)
    {
        base.Spawn(inParentNID);

        tk2dSprite sprite = gameObject.GetComponent<tk2dSprite>();
        
        if(sprite != null)
        {
            mSpriteExtent = sprite.ExtentsX() * 2;
            // Without a sprite, the extent and width keep their previous values.
            mWidth = mSpriteExtent;
        }
        
        if(mFXType == FX_TYPE.FX_ALPHAFADE)
        {
            tk2dSprite[] fxObjs = gameObject.GetComponentsInChildren<tk2dSprite>();
            int fxObjCount = fxObjs.Length;
            
            for(int i = 0; i < fxObjCount; ++i)
            {
                // Takes the first tk2dSprite tagged FXFire among this object and its active
                // children.
                if(fxObjs[i].CompareTag("FXFire"))
                {
                    mFXSprite = fxObjs[i];
                    break;
                }
            }
            
            if(mFXSprite == null)
            {
                Debug.LogWarning("No FX sprite found");
            }
            else
            {
                ResetFX();
            }
        }
        else if(mFXType == FX_TYPE.FX_FLAKEXPLOSION)
        {
            ResetFX();
        }
        else if(mFXType == FX_TYPE.FX_FADEINOUT)
        {
            mFXSprite = gameObject.GetComponent<tk2dSprite>();
            ResetFX();
        }
        else if(mFXType == FX_TYPE.FX_GENERAL)
        {
            mFXList = gameObject.GetComponentsInChildren<FXGeneral>();
            mFXCount = mFXList.Length;
            
            for(int i = 0; i < mFXCount; ++i)
            {
                // Each child effect is spawned with parent id 0 and reset so it starts from its
                // initial timers.
                mFXList[i].Spawn(0);
                mFXList[i].ResetFX();
            }
        }
    }

    public override void Destroy()
    {
        if (mFXType == FX_TYPE.FX_GENERAL)
        {
            for (int i = 0; i < mFXCount; ++i)
            {
                mFXList[i].Destroy();
            }
        }

        // Cleared for every effect type, so ResetFX and Tick on the general type see a count of
        // zero after Destroy.
        mFXList = null;
        mFXCount = 0;

        base.Destroy();
    }

    public void Tick(float inLeftEdge, float inRightEdge)
    {
        if(mFXType == FX_TYPE.FX_ALPHAFADE)
        {
            if(mFXSprite != null)
            {
                // The fade starts once the tile's left edge reaches the screen's right edge. There
                // is no left-edge check, so it keeps updating after scrolling off the left.
                if(ScrollPosition <= inRightEdge)
                {
                    // Started only when the reset left mFXStarted false. Afterwards the flag stays
                    // true, so a finished fade is not restarted.
                    if(mFXEaser.IsActive() == false && mFXStarted == false)
                    {
                        mFXEaser.Activate(UnityEngine.Random.Range(1.0f, 5.0f), 0.0f, 1.0f);
                        mFXStarted = true;
                    }
                    
                    if(mFXEaser.IsActive() == true)
                    {
                        Color col = mFXSprite.color;
                        col.a = mFXEaser.CalculateValue();
                        mFXSprite.color = col;
                    }
                }
            }
        }
        else if(mFXType == FX_TYPE.FX_FLAKEXPLOSION)
        {
            if(ScrollPosition <= inRightEdge && ScrollPosition >= inLeftEdge)
            {
                // This countdown uses Time.deltaTime, not the game delta used elsewhere.
                mFXTimer -= Time.deltaTime;
                
                if(mFXTimer <= 0.0f)
                {
                    NPool npool = NPool.GetInstance();
                    NPoolGameObj npoolGO = npool.GetFreeObject("Prefab/FX/PFFlakExplosion", true);
                    if(npoolGO != null)
                    {
                        FXLaserFlak newFlak = npoolGO.CachedGameObject.GetComponent<FXLaserFlak>();
                        Vector3 pos = gameObject.transform.position;
                        // The explosion appears between 15 below and 20 above the tile's height,
                        // with a random 0.5 to 1.5 value as the third argument.
                        pos.y = UnityEngine.Random.Range(pos.y - 15f, pos.y + 20f);
                        newFlak.Spawn(0, pos, UnityEngine.Random.Range(0.5f, 1.5f));

                        GameDirector.GetInstance().NAudioManager.PlayDistantExplosion();
                        // The timer is reset only when the pool supplied an explosion. Otherwise
                        // it stays at or below zero and retries next frame.
                        ResetFX();
                    }
                }
            }
        }
        else if(mFXType == FX_TYPE.FX_GENERAL)
        {
            if(ScrollPosition >= inLeftEdge && ScrollPosition <= inRightEdge)
            {
                for(int i = 0; i < mFXCount; ++i)
                {
                    mFXList[i].Tick();
                }
            }
        }
    }
    
    public void ResetFX()
    {
        if(mFXType == FX_TYPE.FX_ALPHAFADE)
        {
            if(mFXSprite != null)
            {
                // Range(0, 10) yields 0 to 9, so 6 in 10 resets mark the fade as already done and
                // hide the sprite. The other 4 in 10 show it and let Tick fade it in.
                mFXStarted = (UnityEngine.Random.Range(0, 10) >= 4);
                
                mFXSprite.renderer.enabled = !mFXStarted;
                mFXEaser.Deactivate();
            }
        }
        else if(mFXType == FX_TYPE.FX_FLAKEXPLOSION)
        {
            // The next flak explosion comes after 0.5 to 3 seconds of on-screen time.
            mFXTimer = UnityEngine.Random.Range(0.5f, 3.0f);
            mFXStarted = false;
        }
        else if(mFXType == FX_TYPE.FX_GENERAL)
        {
            for(int i = 0; i < mFXCount; ++i)
            {
                mFXList[i].ResetFX();
            }
        }
    }
}
