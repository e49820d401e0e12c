/*
 * The base class for parallax layers. It stores the layer's combined scroll ratio and the screen's
 * world-space left and right edges for subclasses to use in UpdateScroll, which does nothing here.
 */
using UnityEngine;

public class NParallaxLayer : NGameObject
{
    public float mLocalScrollRatio;

    protected float mScrollRatio;
    
    protected float mLeftEdge;
    protected float mRightEdge;
    
    public virtual void Spawn(uint inParentNID, float scrollRatio, float leftEdge, float rightEdge)
    {
        base.Spawn(inParentNID);

        // Layer can be assigned fixed scrolling speed
        mScrollRatio = scrollRatio * mLocalScrollRatio;

        mLeftEdge = leftEdge;
        mRightEdge = rightEdge;
    }

    public virtual void UpdateScroll(float scrollX)
    {
    }
}
