/*
 * Scrolls a row of sprites placed end to end, cycling the leftmost sprite to the back once it
 * would lie fully past the left screen edge. Only the head sprite is moved by the scroll delta.
 * Every other sprite is re-placed each frame at its predecessor's x plus that sprite's full width
 * (twice ExtentsX).
 */
using UnityEngine;
using System.Collections.Generic;

public class NParallaxLayerEdge : NParallaxLayer
{
    public List<tk2dSprite> mPublicSprites;

    private int mSpriteCount;
    /// <summary>
    /// A separate array holds the current left-to-right order, so rotating it leaves the inspector
    /// list untouched.
    /// </summary>
    private tk2dSprite[] mOrderedSprites;
    
    public override void Spawn(uint inParentNID, float scrollRatio, float leftEdge, float rightEdge)
    {
        base.Spawn(inParentNID, scrollRatio, leftEdge, rightEdge);

        mSpriteCount = mPublicSprites.Count;

        if(mSpriteCount > 0)
        {
            mOrderedSprites = new tk2dSprite[mSpriteCount];
            
            for(int i = 0; i < mSpriteCount; ++i)
            {
                mOrderedSprites[i] = mPublicSprites[i];
            }
        }
     }

    public override void UpdateScroll(float scrollX)
    {
        if(mSpriteCount > 0 && mOrderedSprites != null)
        {
            Vector3 pos = mOrderedSprites[0].transform.position;
            pos.x += scrollX * mScrollRatio;
            
            // The threshold is the left edge minus the head sprite's width, so the head is
            // recycled only once it would be a whole sprite width left of the edge.
            float spritePosX = mLeftEdge - mOrderedSprites[0].ExtentsX() * 2;

            if(pos.x <= spritePosX)   // If going to be "invisible" immediately
            {
                // The head moves to the end of the order, and the new head is moved by the scroll
                // delta from its own position. The old head is placed after the last sprite by the
                // loop below.
                tk2dSprite headSprite = mOrderedSprites[0];

                for(int i = 0; i < mSpriteCount - 1; ++i)
                {
                    mOrderedSprites[i] = mOrderedSprites[i + 1];
                }

                mOrderedSprites[mSpriteCount - 1] = headSprite;

                pos = mOrderedSprites[0].transform.position;
                pos.x += scrollX * mScrollRatio;
            }

            mOrderedSprites[0].transform.position = pos;
            
            // With sprites 10 units wide and the head at x = 0, the others land at 10, 20 and so
            // on, using each predecessor's position from this same pass.
            for(int i = 1; i < mSpriteCount; ++i)
            {
                pos = mOrderedSprites[i - 1].transform.position;
                pos.x += mOrderedSprites[i - 1].ExtentsX() * 2;
                mOrderedSprites[i].transform.position = pos;
            }
        }
    }
}
