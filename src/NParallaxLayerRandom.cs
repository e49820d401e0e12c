/*
 * Keeps all child tiles in a linked list sorted by x, with each tile's width set to the gap to its
 * successor; the last tile gets a random width. Each frame every tile moves independently. A tile
 * whose right edge has passed the screen's left edge gets a new random width and jumps to the
 * furthest right edge recorded on the previous update. mLastTileRightEdge carries that furthest
 * edge between frames and is never below the screen's right edge.
 */
using UnityEngine;
using System;

public class NParallaxLayerRandom : NParallaxLayer
{    
    private NParallaxTile[] mTiles;
    private int mTileCount;

    public float mMinTileWidth;
    public float mMaxTileWidth;
    
    private float mLastTileRightEdge;
    
    private NParallaxTile mHeadTile;
    
    public override void Spawn(uint inParentNID, float scrollRatio, float leftEdge, float rightEdge)
    {
        base.Spawn(inParentNID, scrollRatio, leftEdge, rightEdge);
        
        // Passing true includes inactive child tiles.
        NParallaxTile[] tiles = GetComponentsInChildren<NParallaxTile>(true);

        mTileCount = tiles.Length;

        mHeadTile = null;
        
        NParallaxTile newTile = null;
        NParallaxTile curTile = null;
        NParallaxTile prevTile = null;
        
        float scrollPos = 0.0f;
        
        // Linked list insert head
        for (int i = 0; i < mTileCount; ++i)
        {
            newTile = tiles[i];
            newTile.Spawn(NID);
            
            if (mHeadTile == null)
            {
                mHeadTile = newTile;
                mHeadTile.mNextTile = null;
            }
            else
            {
                curTile = mHeadTile;
                prevTile = null;

                scrollPos = (newTile.transform.position.x);
                
                while(curTile != null)
                {
                    // The comparison is strict, so a tile with the same x as an existing one goes
                    // after it.
                    if(scrollPos < curTile.transform.position.x)
                    {
                        if (prevTile == null)
                        {
                            newTile.mNextTile = mHeadTile;
                            mHeadTile = newTile;
                        }
                        else
                        {
                            prevTile.mNextTile = newTile;
                            newTile.mNextTile = curTile;
                        }
                        
                        break;
                    }
                    else if(curTile.mNextTile == null)
                    {
                        curTile.mNextTile = newTile;
                        newTile.mNextTile = null;
                        break;
                    }
                    
                    prevTile = curTile;
                    curTile = curTile.mNextTile;
                }
            }
        }
        
        // Get tile widths
        float maxRightEdge = mRightEdge;
        newTile = mHeadTile;

        while (newTile != null)
        {
            if(newTile.mNextTile == null)
            {
                // The TileWidth setter adds the sprite's own width, so the stored width is a
                // random value between the min and max plus the sprite width.
                newTile.TileWidth = UnityEngine.Random.Range(mMinTileWidth, mMaxTileWidth);
            }
            else
            {
                // A tile at 0 with its successor at 30 and an 8-unit sprite stores a width of 38.
                newTile.TileWidth = newTile.mNextTile.ScrollPosition - newTile.ScrollPosition;
            }
            
            if(newTile.RightEdgeAbs > maxRightEdge)
            {
                maxRightEdge = newTile.RightEdgeAbs;
            }
            
            newTile = newTile.mNextTile;
        }

        // With the screen's right edge at 20 and the furthest tile edge at 45, recycled tiles
        // start at 45.
        mLastTileRightEdge = maxRightEdge;
    }

    public override void UpdateScroll(float scrollX)
    {
        float maxRightEdge = mRightEdge;
        
        NParallaxTile tile = mHeadTile;
        while(tile != null)
        {
            tile.ScrollPosition += scrollX * mScrollRatio;
                
            if(tile.RightEdgeAbs < mLeftEdge)
            {
                tile.TileWidth = UnityEngine.Random.Range(mMinTileWidth, mMaxTileWidth);
                // The value used here is the one recorded at the end of the previous update,
                // because it is only refreshed after this loop. The list order is not changed when
                // a tile moves.
                tile.ScrollPosition = mLastTileRightEdge;
                tile.ResetFX();
            }
            
            if(tile.RightEdgeAbs > maxRightEdge)
            {
                maxRightEdge = tile.RightEdgeAbs;
            }

            tile.Tick(mLeftEdge, mRightEdge);
                
            tile = tile.mNextTile;
        }

        mLastTileRightEdge = maxRightEdge;
    }
}
