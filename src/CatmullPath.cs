using System;
using UnityEngine;
using Framework.Utils;
 
/// <summary>
/// Path through the ControlPoints transforms, Catmull-Rom by default or straight segments in
/// LinearMode. Regenerate samples it into a table of t, arc length and position so it can be
/// queried by distance. Until that succeeds, every Evaluate call returns false with zero outputs.
/// </summary>
public class CatmullPath : MonoBehaviour 
{
	[Serializable]
	class EvalPoint 
	{
		public float 						_fT					= 0f;
		public float 						_fDistancePos		= 0f;
		public Vector3 						_v3Value			= Vector3.zero;
		
		public EvalPoint( float fT, float fDistancePos, Vector3 v3Value )
		{
			_fT 				= fT;
			_fDistancePos 		= fDistancePos;
			_v3Value			= v3Value;			
		}
	}
	
	private const float 					EvalDirectionDistance 	= 0.1f;					// This distance w'll be used to compute the direction in EvaluateUsingT and EvaluateUsingDistance.
   
	public bool 							LinearMode 				= false;
	public Transform[] 						ControlPoints 			= null;

	public int 								PrecalcSubdivisions		= 100;
	public bool 							EditorContinuousPrecalc = false; 														// In edit mode, if checked the path will be published automatically. If unchecked user will have to generate control points by hand.
	public bool 							EditorOptionsExpanded	= true;
	public bool 							EditorGizmoDrawAlways	= false;  														// In edit mode, if checked control points will be displaid in the viewport even if they are not selected.
	public Color                    		EditorGizmoColor		= Color.red;                                   					// In Edit mode, control points will be displaid in this color.
	public bool 							EditorGizmoShowSubdivisions	= false; 													// In Edit mode, we can also show the subdivided path.
	public int 								EditorGizmoSubdivisions	= 100;                              							// The number of subdivisions.
	public bool 							EditorGizmoFixedLengthMode = true; 														// In edit mode, the path is subdivided in a fixed number of points, and it does not scale with the path length.

	[SerializeField] private bool 			_bValidData 			= false; 														// To know if we have called precalcdata.
	[SerializeField] private float 			_fPathLength			= 0f;															// The length of the path.

	// Cache optimization.
	[SerializeField] private int 			_nCacheArrayPosA		= 0;															// Last remembered path segment.	
	[SerializeField] private float 			_fCacheLengthPosA		= 0f;															// Accumulated length up to that segment.
	
	// the intial and last points.
	[SerializeField]
	private Vector3 						_v3In 					= Vector3.zero;
	[SerializeField]
	private Vector3 						_v3Out 					= Vector3.zero;

	// Array cached for each spline in order to do fast evaluation when we ask by distances.
	[SerializeField] 
	private EvalPoint[]						_splineEvalPoints		= null;
	
	private void Awake()
	{
		_nCacheArrayPosA = 0;
		_fCacheLengthPosA = 0f;
	}
	public bool HasValidData()
	{
		return _bValidData;
	}
	public float GetPathLength()
	{
		return _fPathLength;
	}	
	public bool EvaluateUsingT( float fT, out Vector3 v3Position, out Vector3 v3Direction )
	{
		v3Position = Vector3.zero;
		v3Direction = Vector3.zero;
		
		if ( !_bValidData )
		{
			return false;
		}
		
		// Before the start, the direction runs from the mirrored point _v3In through the first
		// point, which is the direction of the first segment.
		if ( fT <= 0 )
		{
			v3Position = ControlPoints[0].position;
			v3Direction = ( ControlPoints[0].position - _v3In ).normalized;
			return true;
		}
		
		if ( fT >= 1f )
		{
			v3Position	= ControlPoints[ControlPoints.Length - 1].position;
			v3Direction = ( _v3Out - ControlPoints[ControlPoints.Length - 1].position ).normalized;
			return true;
		}
	
		float fSegmentLength;
		bool bOK = EvaluateUsingT( fT, out v3Position, out fSegmentLength );
		
		if ( !bOK )
		{
			return false;
		}
		
		Vector3 v3NextPosition;
		// Steps about EvalDirectionDistance world units ahead. Dividing by the segment's chord
		// length gives a fraction of that segment, and dividing by the segment count turns it into
		// global t. With 5 points and a 2-unit segment, 0.1 / 2 / 4 = 0.0125. A step past 1 is
		// clamped to the last point.
		bOK = EvaluateUsingT( fT + ( EvalDirectionDistance / fSegmentLength ) / ( ControlPoints.Length - 1 ), out v3NextPosition );
		
		if ( !bOK )
		{
			return false;
		}
		v3Direction = ( v3NextPosition - v3Position ).normalized;
		return true;
	}	
	public bool EvaluateUsingT( float fT, out Vector3 v3Position )
	{
		float fSegmentLength;
		return EvaluateUsingT( fT, out v3Position, out fSegmentLength );
	}
	public bool EvaluateUsingDistance( float fDistance, out Vector3 v3Position, out Vector3 v3Direction )
	{
		v3Position = Vector3.zero;
		v3Direction = Vector3.zero;
		
		if ( !_bValidData )
		{
			return false;
		}
		
		if ( fDistance <= 0 )
		{
			v3Position = ControlPoints[0].position;
			v3Direction = ( ControlPoints[0].position - _v3In ).normalized;
			return true;
		}
		
		if ( fDistance >= _fPathLength )
		{
			v3Position	= ControlPoints[ ControlPoints.Length - 1 ].position;
			v3Direction = ( _v3Out - ControlPoints[ControlPoints.Length - 1].position ).normalized;
			return true;
		}
				
		// We look for the closest control points in the array according to the parameter distance.
		int nDir = ( fDistance < _fCacheLengthPosA ) ? -1 : 1;
		int nBestPost = 0;
		// The search starts at the cached segment and walks backward when the distance lies before
		// it, so queries that move along the path take few steps. If no entry brackets the
		// distance, entry 0 is used.
		for ( int n = _nCacheArrayPosA; n >= 0 && n < ( _splineEvalPoints.Length - 1 ) ; n += nDir )
		{
			if ( fDistance >= _splineEvalPoints[n]._fDistancePos && fDistance < _splineEvalPoints[n + 1]._fDistancePos )
			{
				nBestPost = n;
				break;
			}
		}
		
		// Linear map from distance to t inside one table entry. Entries at 10 (t 0.2) and 12 (t
		// 0.25) give distance 11, factor 0.5, t 0.225.
		float fFactor 	= ( fDistance - _splineEvalPoints[nBestPost]._fDistancePos ) / ( _splineEvalPoints[nBestPost + 1]._fDistancePos - _splineEvalPoints[nBestPost]._fDistancePos );
		float fNewT		= Mathf.Lerp( _splineEvalPoints[nBestPost]._fT, _splineEvalPoints[nBestPost + 1]._fT, fFactor );

		// Cache.
		_nCacheArrayPosA = nBestPost;
		_fCacheLengthPosA = _splineEvalPoints[nBestPost]._fDistancePos;
		
		return EvaluateUsingT( fNewT, out v3Position, out v3Direction );
	}
	public bool EvaluateUsingDistance( float fDistance, out Vector3 v3Position )
	{
		Vector3 v3Ignore;
		return EvaluateUsingDistance( fDistance, out v3Position, out v3Ignore );
	}
	public void Regenerate()
	{
		PrecalcData();
	}

	private void PrecalcData()
	{
		_bValidData = false;
		
		// Check correct variable state
		if ( ControlPoints == null )
		{
			return;
		}
		
		if ( ControlPoints.Length < 2 )
		{
			Debug.LogError( string.Format( "Path component of {0} needs at least 2 control points.", this.name ) );
			return;			
		}
		
		if ( PrecalcSubdivisions < 2 )
		{
			Debug.LogError( string.Format( "Path component of {0} needs at least 2 precalculated subdivisions.", this.name ) );
			return;	
		}
		
		// Mirrors the second point through the first to give the spline a point before the start.
		// P0 = (0,0,0) and P1 = (1,0,0) give (-1,0,0). _v3Out does the same at the end.
		_v3In = ControlPoints[0].position + ( ControlPoints[0].position - ControlPoints[1].position );
		_v3Out = ControlPoints[ControlPoints.Length - 1].position + ( ControlPoints[ControlPoints.Length - 1].position - ControlPoints[ControlPoints.Length - 2].position );
		
		// Set before sampling because EvaluateUsingT returns false while it is unset.
		_bValidData = true;
		
		_splineEvalPoints = new EvalPoint[PrecalcSubdivisions];
		_fPathLength = 0f;
		// We subdivide the path and calculate the arc length by successive position approximation.
		Vector3 v3PrevPos = Vector3.zero;
		for ( int n = 0; n < PrecalcSubdivisions; n++ )
		{
			// t runs from 0 to 1 inclusive; 100 subdivisions give a step of 1/99.
			float fT = (float)n / (float)(PrecalcSubdivisions - 1);
			EvaluateUsingT( fT, out v3PrevPos );
			if ( n > 0 )
			{
				// Arc length is the sum of chords between samples, so it runs slightly short on
				// curves.
				_fPathLength += Vector3.Distance( v3PrevPos, _splineEvalPoints[n - 1]._v3Value );
			}
			
			_splineEvalPoints[n] = new EvalPoint( fT, _fPathLength, v3PrevPos );
		}
		
		// Cache
		_nCacheArrayPosA = 0;
		_fCacheLengthPosA = 0f;
	}

	private bool EvaluateUsingT( float fT, out Vector3 v3Position, out float fSegmentLength )
	{
		v3Position = Vector3.zero;
		fSegmentLength = 0f;
		
		// Check correct state.
		if ( !_bValidData )
		{
			return false;
		}
		
		if ( fT <= 0 )
		{
			v3Position = ControlPoints[0].position;
			fSegmentLength = Vector3.Distance( ControlPoints[0].position, ControlPoints[1].position );
			return true;
		}
		
		if ( fT >= 1f )
		{
			v3Position	= ControlPoints[ControlPoints.Length - 1].position;
			fSegmentLength = Vector3.Distance( ControlPoints[ControlPoints.Length - 2].position, ControlPoints[ControlPoints.Length - 1].position );
			return true;
		}
		
		// Next we evaluate the segment of the path
		int nSegment				= Mathf.FloorToInt( fT * ( ControlPoints.Length - 1 ) );
		// Every segment gets an equal share of t, whatever its length. With 5 points, t 0.6 gives
		// 0.6 * 4 = 2.4, so segment 2 and local u 0.4.
		float fU					= ( fT * ( ControlPoints.Length - 1 ) ) - nSegment;
			
		// Keeps the index on the last segment if rounding lands exactly on the end.
		if ( nSegment >= ControlPoints.Length - 1 )
		{
			nSegment = ControlPoints.Length - 2;
		}
	
		Vector3 v3A = ( nSegment == 0 ) ? _v3In : ControlPoints[nSegment - 1].position;
		Vector3 v3B = ControlPoints[nSegment].position;
		Vector3 v3C = ControlPoints[nSegment + 1].position;
		Vector3 v3D = ( nSegment >= ControlPoints.Length - 2 ) ? _v3Out : ControlPoints[nSegment + 2].position;
					
		// This is the chord length, used only to size the direction step.
		fSegmentLength = Vector3.Distance( v3B, v3C );
		if ( LinearMode )
		{
			v3Position = Vector3.Lerp( v3B, v3C, fU );
		}
		else
		{				
			v3Position = MathUtils.CatmullSpline( v3A, v3B, v3C, v3D, fU );
		}
		
		return true;
	}
}
