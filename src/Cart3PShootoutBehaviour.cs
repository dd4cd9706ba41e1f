/*
 * Keeps a cart's row of balls: CreateBalls spawns one ball per slot in BallPositions and parents
 * it to the cart. RemoveFrontBall detaches the first ball and starts a timed shift in which
 * FixedUpdate moves each remaining ball forward one slot, spinning it to match the distance
 * covered. DeleteBalls destroys every spawned ball, detached ones included. CreateBalls must run
 * before the other methods, which use the lists it creates.
 */
using UnityEngine;
using System.Collections.Generic;



public class Cart3PShootoutBehaviour : MonoBehaviour
{
	public Transform InstancesParent;
	public GameObject PrefabBallNormal;
	public GameObject PrefabBallDouble;
	public List<GameObject> BallPositions;
	public float BallRepositioningDuration;
	public int CartID;

	private bool _bRepositioningBalls;
	private float _fRepositioningTime;
	private float _fBallRadius;

	private GameObject _goCurrentRemovedBall;
	/// <summary>
	/// Entry j holds the offset from slot j+1 to slot j, the distance a ball rolls when it moves up
	/// one slot.
	/// </summary>
	private List<Vector3> _ballSeparations;
	private List<GameObject> _balls;
	/// <summary>
	/// Unlike _balls, this list keeps removed balls too, so DeleteBalls can still destroy them
	/// after they leave the cart.
	/// </summary>
	private List<GameObject> _ballReferences;






	void Start ()
	{

	}



	public void Update()
	{

	}



	// FIXED UPDATE (called every Physics step)
	void FixedUpdate ()
	{
		_fRepositioningTime += Time.deltaTime;


		// Cart balls repositioning
		if (_bRepositioningBalls) {
			// Once progress passes 1, every ball snaps exactly onto its slot and the shift ends.
			float fAmount = _fRepositioningTime / BallRepositioningDuration;
			if (fAmount > 1.0f) {
				_bRepositioningBalls = false;
				for (int i = 0; i < _balls.Count; i++) {
					_balls [i].transform.position = BallPositions [i].transform.position;
				}

			} else {
				for (int i = 0; i < _balls.Count; i++) {
					// Movimiento
					float fCurvedDistanceFactor = _ballSeparations [i].magnitude * (Time.deltaTime / BallRepositioningDuration);
					// Turns the distance rolled this step into degrees. For a 1-unit gap, 0.5 s
					// duration, 0.02 s step and radius 0.1, that is 0.04 / 0.628 * 360, about 23
					// degrees.
					float fCurvatureRotFactor = - (fCurvedDistanceFactor / (_fBallRadius * 2 * Mathf.PI)) * 360;
					// After the removal, the ball at index i came from slot i+1, so it moves from
					// there toward slot i.
					_balls [i].transform.position = Vector3.Lerp (BallPositions [i + 1].transform.position, BallPositions [i].transform.position, fAmount);

					// Rotación
					_balls [i].transform.Rotate (-transform.right, fCurvatureRotFactor, Space.World);
				}
			}
		}
	}



	// Create balls
	public void CreateBalls ()
	{
		// Reset structures
		_bRepositioningBalls = false;
		_fBallRadius = PrefabBallNormal.GetComponent<BallBehaviour> ().GetRadius ();
		_goCurrentRemovedBall = null;
		_ballSeparations = new List<Vector3> ();
		_balls = new List<GameObject> ();
		_ballReferences = new List<GameObject> ();

		// Create instances
		for (int i = 0; i < BallPositions.Count; i++) {
			GameObject go;
			// The first four slots get the normal prefab, and the rest get the double one.
			if (i < 4) {
				go = Instantiate (PrefabBallNormal, BallPositions [i].transform.position, Random.rotation) as GameObject;
				_balls.Add (go);
				_ballReferences.Add (go);
				go.transform.parent = transform;
			} else {
				go = Instantiate (PrefabBallDouble, BallPositions [i].transform.position, Random.rotation) as GameObject;
				_balls.Add (go);
				_ballReferences.Add (go);
				go.transform.parent = transform;
			}

			// Ball IDs start at 1, so each is the slot index plus one.
			go.GetComponent<BallBehaviour> ().BallID = i + 1;
			go.GetComponent<BallBehaviour> ().CartID = CartID;

			if (i > 0) {
				_ballSeparations.Add (BallPositions [i - 1].transform.position - BallPositions [i].transform.position);
			}
		}
	}



	// Destroy balls
	public void DeleteBalls ()
	{
		if (_ballReferences != null) {
			for (int i = 0; i < _ballReferences.Count; i++) {
				if (_ballReferences [i] != null) {
					Destroy (_ballReferences [i]);
				}
			}
		}

		if (_balls != null) {
			_balls.Clear ();
		}
		if (_ballReferences != null) {
			_ballReferences.Clear ();
		}
	}



	// Return the front ball of the cart
	public GameObject GetFrontBall ()
	{
		if (_balls.Count == 0) {
			return null;
		}

		return _balls [0];
	}



	// Front ball of the cart is removed (for animation)
	public void RemoveFrontBall ()
	{
		if (_balls.Count == 0) {
			return;
		}

		GameObject goCurrentBall = _balls [0];
		goCurrentBall.transform.parent = null;
		_balls.RemoveAt (0);
		_goCurrentRemovedBall = goCurrentBall;

		// Turn on repositioning
		_bRepositioningBalls = true;
		_fRepositioningTime = 0.0f;
	}


	public GameObject GetCurrentRemovedBall ()
	{
		return _goCurrentRemovedBall;
	}
}
