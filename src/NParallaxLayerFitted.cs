/*
 * Uses the same rotating-queue scrolling as the edge layer, but over NParallaxTile objects. It
 * works through ScrollPosition and TileWidth, and each tile is spawned under this layer. Each
 * frame the head tile moves by the scroll delta, the others chain after it by width, and every
 * tile is ticked with the screen edges so its effects run.
 */
using UnityEngine;
using System.Collections.Generic;

public class NParallaxLayerFitted : NParallaxLayer
{
    public List<NParallaxTile> mPublicTiles;
    
    private int mTileCount;
    private NParallaxTile[] mOrderedTiles;

    public override void Spawn(uint inParentNID, float scrollRatio, float leftEdge, float rightEdge)
    {
        base.Spawn(inParentNID, scrollRatio, leftEdge, rightEdge);

        mTileCount = mPublicTiles.Count;
        
        if(mTileCount > 0)
        {
            mOrderedTiles = new NParallaxTile[mTileCount];

            for(int i = 0; i < mTileCount; ++i)
            {
                mOrderedTiles[i] = mPublicTiles[i];
                // Spawning here lets each tile read its sprite width before UpdateScroll first
                // uses TileWidth.
                mOrderedTiles[i].Spawn(NID);
            }
        }
    }
    
    public override void UpdateScroll(float scrollX)
    {
        if(mTileCount > 0 && mOrderedTiles != null)
        {
            float pos = mOrderedTiles[0].ScrollPosition;
            pos += scrollX * mScrollRatio;
            
            // A tile counts as gone once its position is a full tile width left of the screen's
            // left edge.
            float REGroundPos = mLeftEdge - mOrderedTiles[0].TileWidth;

            if(pos <= REGroundPos)   // If going to be "invisible" immediately
            {
                NParallaxTile headTile = mOrderedTiles[0];
                
                for(int i = 0; i < mTileCount - 1; ++i)
                {
                    mOrderedTiles[i] = mOrderedTiles[i + 1];
                }

                // Resetting the recycled tile's effect lets it replay when the tile comes back
                // around on the right.
                headTile.ResetFX();
                mOrderedTiles[mTileCount - 1] = headTile;

                pos = mOrderedTiles[0].ScrollPosition;
                pos += scrollX * mScrollRatio;
            }
            
            mOrderedTiles[0].ScrollPosition = pos;
            mOrderedTiles[0].Tick(mLeftEdge, mRightEdge);
            
            for(int i = 1; i < mTileCount; ++i)
            {
                pos = mOrderedTiles[i - 1].ScrollPosition;
                // With the previous tile at -5 and 12 wide, this tile is placed at 7.
                mOrderedTiles[i].ScrollPosition = pos + mOrderedTiles[i - 1].TileWidth;
                mOrderedTiles[i].Tick(mLeftEdge, mRightEdge);
            }
        }
    }
}
