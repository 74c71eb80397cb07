/*
 * Drives the Animator's IK each frame so that the head looks at one target transform and both
 * hands reach its position and rotation at full weight.
 */
using UnityEngine;

public class aStressTestAnimIK : MonoBehaviour
{
	public Animator anim;
	public Transform lerpOBJ_1;

	void Start()
	{
	
	}

	void Update()
	{
	
	}

	/// <summary>
	/// Unity calls this only for Animator layers that have the IK pass enabled.
	/// </summary>
	void OnAnimatorIK()
	{
		anim.SetLookAtWeight(1f,1f,1f,1f,1f);
		anim.SetLookAtPosition(lerpOBJ_1.position);
		
		anim.SetIKPositionWeight(AvatarIKGoal.RightHand, 1f);
		anim.SetIKRotationWeight(AvatarIKGoal.RightHand, 1f);
		anim.SetIKPosition(AvatarIKGoal.RightHand, lerpOBJ_1.position);
		anim.SetIKRotation (AvatarIKGoal.RightHand, lerpOBJ_1.rotation);

		anim.SetIKPositionWeight(AvatarIKGoal.LeftHand, 1f);
		anim.SetIKRotationWeight(AvatarIKGoal.LeftHand, 1f);
		anim.SetIKPosition(AvatarIKGoal.LeftHand, lerpOBJ_1.position);
		anim.SetIKRotation (AvatarIKGoal.LeftHand, lerpOBJ_1.rotation);
	}
}
