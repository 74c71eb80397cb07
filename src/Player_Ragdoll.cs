using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Turns the player (or an AI bot) into a ragdoll: the animator stops and the bones take over
/// with the body's last velocity, then forces from the killing hit push them.
/// </summary>
public class Player_Ragdoll : NetworkBehaviour {

	//The body's velocity until it goes ragdoll
	public Vector3 velBeforeImpact;
	public float explosionForce = 30f;
	public float explosionRadius = 5.4f;

	private Rigidbody rb;
	private Rigidbody[] bones;
	private bool isRagdoll = false;

	void Awake () {
		rb = GetComponent<Rigidbody> ();
	}

	void FixedUpdate () {
		if (!isRagdoll && rb != null && !rb.isKinematic) {
			velBeforeImpact = rb.velocity;
		}
	}

	public void enableRagdoll (bool _on) {
		// Only the first call seeds the bones, so a second one does not reset their motion.
		if (_on == isRagdoll) {
			return;
		}
		isRagdoll = _on;

		Animator anim = GetComponentInChildren<Animator> ();
		if (anim != null) {
			anim.enabled = !_on;
		}
		foreach (Rigidbody bone in Bones ()) {
			bone.isKinematic = !_on;
			if (_on) {
				bone.velocity = velBeforeImpact;
			}
		}
	}

	/// <summary>
	/// _id 2 is an explosion and the vector is its position; _id 0 is a bullet or a punch and the
	/// vector is the impulse.
	/// </summary>
	public void AddForceToRagdoll (Vector3 _vec, int _id) {
		enableRagdoll (true);
		Rigidbody[] ragdollBones = Bones ();
		foreach (Rigidbody bone in ragdollBones) {
			if (_id == 2) {
				bone.AddExplosionForce (explosionForce, _vec, explosionRadius, 1f, ForceMode.Impulse);
			}
			if (_id == 0) {
				bone.AddForce (_vec / ragdollBones.Length, ForceMode.Impulse);
			}
		}
	}

	[Command]
	public void CmdAddForceToRagdoll (Vector3 _vec, int _id) {
		RpcAddForceToRagdoll (_vec, _id);
	}

	[ClientRpc]
	void RpcAddForceToRagdoll (Vector3 _vec, int _id) {
		AddForceToRagdoll (_vec, _id);
	}

	Rigidbody[] Bones () {
		if (bones == null) {
			GameObject bonesParent = GetComponent<Player_Death> () != null ? GetComponent<Player_Death> ().ragDollGM : GetComponent<AI_Player_Death> ().BonesParent;
			bones = System.Array.FindAll (bonesParent.GetComponentsInChildren<Rigidbody> (true), bone => bone != rb);
		}
		return bones;
	}
}
