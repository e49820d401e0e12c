/*
 * Curve helpers for paths: quadratic and cubic Bezier segments, a Catmull-Rom spline evaluated
 * through one global parameter, and a resampler that turns a Catmull-Rom spline into points
 * roughly a fixed distance apart. Each curve type gives a position and a derivative at a
 * parameter, plus an editor gizmo drawer. CRSplineConstantDistance builds a CRSpline from its
 * input, samples it, and keeps only the resulting point array and length.
 */
using UnityEngine;

using System.Collections.Generic;
using System;

[System.Serializable]
public class QuadBez
{
    /// <summary>
    /// The curve passes through st and en; ctrl shapes the curve but doesn't lie on it.
    /// </summary>
    public Vector3 st, en, ctrl;

    public QuadBez( Vector3 st, Vector3 en, Vector3 ctrl )
    {
        this.st       = st;
        this.en       = en;
        this.ctrl     = ctrl;
    }
    public Vector3 Interp( float t ) 
    {
        float u = 1- t;
        // Quadratic Bernstein form: at t 0.5 the weights on st, ctrl and en are 0.25, 0.5 and
        // 0.25.
        return u * u * st + 2 * u * t * ctrl + t * t * en;
    }
    public Vector3 Velocity( float t ) 
    {
        // Derivative of Interp in t, expanded from 2u(ctrl - st) + 2t(en - ctrl). It equals 2(ctrl
        // - st) at t 0 and 2(en - ctrl) at t 1.
        return ( 2 * st - 4 * ctrl + 2 * en ) * t + 2 * ctrl - 2 * st;    
    }
    public void GizmoDraw( float t ) 
    {
        // Draws the control polygon in red, a 20-segment approximation of the curve in white, and
        // a blue line from the point at t along its velocity.
        Gizmos.color = Color.red;
        Gizmos.DrawLine( st, ctrl );
        Gizmos.DrawLine( ctrl, en );
        Gizmos.color = Color.white;
        
        const int ndivs = 20;
        Vector3 prev = st;
        for( int i = 1; i <= ndivs; ++i )
        {
            float t2 = (float)i / ndivs;
            Vector3 pt = Interp( t2 );
            Gizmos.DrawLine( pt, prev );
            prev =  pt;
        }

        Gizmos.color = Color.blue;
        Vector3 pp = Interp( t );
        Gizmos.DrawLine( pp, pp + Velocity(t) );
    }
}

[System.Serializable]
public class CubicBez
{
    public Vector3 st, en;
    public Vector3 ctrl1, ctrl2;
    
    public CubicBez( Vector3 st, Vector3 en, Vector3 ctrl1, Vector3 ctrl2 )
    {
        this.st       = st;
        this.en       = en;
        this.ctrl1     = ctrl1;
        this.ctrl2     = ctrl2;
    }
    
    public Vector3 Interp( float t ) 
    {
        float u = 1- t;
        // Cubic Bernstein weights: at t 0.5 they are 1/8, 3/8, 3/8 and 1/8.
        return     u * u * u * st + 
               3 * u * u * t * ctrl1 + 
               3 * u * t * t * ctrl2 +
                   t * t * t * en ;
    }
    
    public Vector3 Velocity( float t ) 
    {
        // Expanded form of 3u²(ctrl1 - st) + 6ut(ctrl2 - ctrl1) + 3t²(en - ctrl2).
        return ( -3 * st + 9 * ctrl1 - 9 * ctrl2 + 3 * en ) * t * t + 
               (  6 * st - 12 * ctrl1 + 6 * ctrl2 ) * t - 
               3 * st + 3 * ctrl1;    
    }   
    
    public void GizmoDraw( float t ) 
    {
        Gizmos.color = Color.red;
        // The red lines are each endpoint's tangent handle.
        Gizmos.DrawLine( st, ctrl1 );
        Gizmos.DrawLine( ctrl2, en );
        Gizmos.color = Color.white;
        
        const int ndivs = 20;
        Vector3 prev = st;
        for( int i = 1; i <= ndivs; ++i )
        {
            float t2 = (float)i / ndivs;
            Vector3 pt = Interp( t2 );
            Gizmos.DrawLine( pt, prev );
            prev =  pt;
        }

        Gizmos.color = Color.blue;
        Vector3 pp = Interp( t );
        Gizmos.DrawLine( pp, pp + Velocity(t) );
    }
}

//! interpolate with constant distance between points
[System.Serializable]
public class CRSplineConstantDistance
{
	/// <summary>
	/// Resampled points, each at least POINT_DISTANCE in a straight line from the previous one.
	/// </summary>
	public Vector3[]	mPts;
    /// <summary>
    /// Sum of the straight gaps between kept points, so it comes out shorter than the curve's arc
    /// length.
    /// </summary>
    public float mSplineTotalLength;
	/// <summary>
	/// Number of uniform parameter steps used for sampling: the path length truncated to an int.
	/// </summary>
	public int mNumSegments;
	
	/// <summary>
	/// Static, so changing it affects every later SetPoints call on any instance.
	/// </summary>
	public static float POINT_DISTANCE = 2.0f;

    public CRSplineConstantDistance( params Vector3[] pts )
    {
        SetPoints( pts );
    }

    public void SetPoints( params Vector3 [] pts )
    {
        mSplineTotalLength = 0.0f;
		
		// One sample per whole unit of path length. A path 10.7 long gives 10 steps at t 0.1, 0.2,
		// ... 1.0; a path under 1 unit gives no steps and a single point.
		float pathLength = iTween.PathLength( pts );
		
		mNumSegments = (int)pathLength;
		
		CRSpline spline = new CRSpline(pts);
		
		List<Vector3> list = new List<Vector3>();
		
		int i = 0;
		float distance = 0;
		
		// Sampling starts at Interp(0), which is the second input point, because the Catmull-Rom
		// curve only runs between the inner points.
		list.Add(spline.Interp(0));
		
		for(int j = 1; j <= mNumSegments; j++)
		{
			float t = ((float)j)/((float)mNumSegments);
			Vector3 newPt = spline.Interp(t);
			// Distance is measured from the last kept point, not the last sample, so short steps
			// add up until they reach POINT_DISTANCE. The final sample is dropped if it lands
			// closer than that.
			distance = (newPt - list[i]).magnitude;
			
			if(distance >= POINT_DISTANCE)
			{
				list.Add(newPt);
				i++;
				mSplineTotalLength += distance;
			}
		}
		
		int numPoints = list.Count;
		
		mPts = new Vector3[numPoints];
		Array.Copy(list.ToArray(), mPts, numPoints);
    }
	
    public void GizmoDraw() 
    {
		Gizmos.color = Color.green;
		
		int numPts = mPts.Length;
		
		for(int i = 0; i < (numPts-1); i++)
		{
			Gizmos.DrawLine( mPts[i], mPts[i+1] );
			
			Gizmos.color = Color.red;
			// Red vertical ticks sized to each gap make uneven spacing visible.
			Gizmos.DrawLine( mPts[i], mPts[i] + (Vector3.up * Vector3.Distance(mPts[i], mPts[i+1])));
			
			Gizmos.color = Color.green;
		}
	}
}

//! interpolate using constant time
[System.Serializable]
public class CRSpline
{
    public Vector3[] pts;

    public CRSpline( params Vector3 [] pts )
    {
        this.pts = new Vector3[pts.Length];
        Array.Copy( pts, this.pts, pts.Length );
    }

    //! t = 0-1, 
    //! segment-relative control point indices to interpolate
    public Vector3 Interp( float t ) 
    {
        // Needs at least four points: n points give n - 3 sections, and t picks one of them. With
        // 6 points, t 0.5 gives section 1 with u 0.5, using pts[1]..pts[4]; t 1 is clamped to the
        // last section with u 1.
        int numSections = pts.Length - 3;
        int currPt      = Mathf.Min( Mathf.FloorToInt( t * numSections ), numSections - 1 );
        float u         = t * numSections - currPt;

        Vector3 a = pts[currPt];
        Vector3 b = pts[currPt + 1];
        Vector3 c = pts[currPt + 2];
        Vector3 d = pts[currPt + 3];
    
        
        // Catmull-Rom polynomial: it gives b at u 0 and c at u 1, so the curve passes through
        // every point except the first and last.
        return .5f * (
            (-a + 3f * b - 3f * c + d) * (u * u * u) 
            + (2f * a - 5f * b + 4f * c - d) * (u * u) 
            + (-a + c) * u 
            + 2f * b
        );
    }

    //! t = 0-1
    //! segment-relative control point indices to interpolate
    public Vector3 Velocity( float t ) 
    {
        int numSections = pts.Length - 3;
        int currPt      = Mathf.Min( Mathf.FloorToInt( t * numSections ), numSections - 1 );
        float u         = t * numSections - currPt;

        Vector3 a = pts[currPt];
        Vector3 b = pts[currPt + 1];
        Vector3 c = pts[currPt + 2];
        Vector3 d = pts[currPt + 3];
    
		// Derivative of Interp with respect to u, the parameter within the section.
		return 1.5f * (-a + 3f * b - 3f * c + d) * (u * u) + 
               (2f * a - 5f * b + 4f * c - d) * u +
               .5f * c - .5f * a; 
    } 
    
    public void GizmoDraw( float t ) 
    {
        Gizmos.color = Color.white;

        const int ndivs = 20;
        Vector3 prev = Interp( 0 );
        for( int i = 1; i <= ndivs; ++i )
        {
            float t2 = (float)i / ndivs;
            Vector3 pt = Interp( t2 );
            Gizmos.DrawLine( pt, prev );
            prev =  pt;

            Gizmos.color = Color.blue;
            Vector3 vel = Velocity( t2 );
            // Blue vertical lines show the speed at each sample.
            Gizmos.DrawLine( pt, pt + Vector3.up * vel.magnitude );
            Gizmos.color = Color.white;
        }
    }
	
	
}
