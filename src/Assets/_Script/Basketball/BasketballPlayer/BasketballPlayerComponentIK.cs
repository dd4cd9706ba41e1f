/*
 * Moves both hands toward stored targets during Unity's IK pass, which calls OnAnimatorIK each
 * frame when IK is enabled on the animator layer. Callers set targets and weight with
 * SetHandPositions and switch the effect with EnableIK and DisableIK; while disabled, both weights
 * are forced to 0 so the animation alone drives the hands.
 */
using UnityEngine;

public class BasketballPlayerComponentIK : MonoBehaviour
{
	private Animator _animator;
	
	private bool _bIsIKEnabled;
	private Vector3 _v3LeftHandPos;
	private Vector3 _v3RightHandPos;
	/// <summary>
	/// Blend weight where 0 keeps the animated hand pose and 1 puts the hand exactly on its target;
	/// 0.5 lands halfway.
	/// </summary>
	private float _fWeightPos;
	
	private void Awake()
	{
		_animator = GetComponent<Animator>();
		_bIsIKEnabled = false;
		_fWeightPos = 0.0f;
	}
	
	private void OnAnimatorIK()
	{
		// With no Animator on the same object, nothing is applied.
		if( _animator != null )
		{
			if( _bIsIKEnabled )
			{
				_animator.SetIKPositionWeight( AvatarIKGoal.LeftHand, _fWeightPos );
				_animator.SetIKPositionWeight( AvatarIKGoal.RightHand, _fWeightPos );
				_animator.SetIKPosition( AvatarIKGoal.LeftHand, _v3LeftHandPos );
				_animator.SetIKPosition( AvatarIKGoal.RightHand, _v3RightHandPos );
			}
			else
			{
				_animator.SetIKPositionWeight( AvatarIKGoal.LeftHand, 0.0f );
				_animator.SetIKPositionWeight( AvatarIKGoal.RightHand, 0.0f );
			}
		}
	}
	
	/************************************************************************/
	/* Interface                                                            */
	/************************************************************************/
	
	// Enables the IK
	public void EnableIK()
	{
		_bIsIKEnabled = true;
	}
	
	// Disables the IK
	public void DisableIK()
	{
		_bIsIKEnabled = false;
	}
	
	// Set the target positions of the hands as a weighted transition
	public void SetHandPositions( Vector3 v3LeftHandPos, Vector3 v3RightHandPos, float fWeight )
	{
		_v3LeftHandPos = v3LeftHandPos;
		_v3RightHandPos = v3RightHandPos;
		_fWeightPos = fWeight;
	}
}
