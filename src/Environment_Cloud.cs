/*
 * Drives a networked cloud whose scale and speed come from synced values. The cloud slides along x
 * each physics step, and a check repeated every 10 seconds destroys it once x drops below -500.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

public class Environment_Cloud : NetworkBehaviour {

	[SyncVar]
	public int cloudScaleX = 100;
	[SyncVar]
	public int cloudScaleY = 100;
	[SyncVar]
	public int cloudScaleZ = 100;
	[SyncVar]
	public float cloudSpeed = -0.1f;

	public float scaleMultiplier = 1f;

	private bool hasSetSize;
	private int timesChecked = 0;

	void Awake () {
	}

	void Start () {
		CallCloudCheck ();
	}

	void Update () {
		// For the first 100 frames after Start, the synced scale is reapplied whenever it differs,
		// so a size that changes after Start still takes effect.
		if (timesChecked < 100 && hasSetSize) {
			if (transform.localScale.x != cloudScaleX) {
				ApplySizeValues ();
				hasSetSize = true;
			}
			timesChecked++;
		}
	}

	void FixedUpdate () {
		// The step ignores elapsed time, so at the default -0.1 and Unity's default 0.02 s physics
		// step the cloud moves 5 units per second toward negative x.
		transform.position += new Vector3 (cloudSpeed, 0f, 0f);
	}

	public void ApplySizeValues () {
		transform.localScale = new Vector3 (cloudScaleX, cloudScaleY, cloudScaleZ);
	}

	IEnumerator CheckCloudDist () {
		if (transform.position.x < -500f) {
			CmdDestroyCloud ();
		}
		yield return new WaitForSeconds (10);
		// Each run starts a fresh coroutine, so the distance check repeats every 10 seconds.
		CallCloudCheck ();
	}

	void CallCloudCheck () {
		StartCoroutine (CheckCloudDist());
		if (!hasSetSize) {
			ApplySizeValues ();
			hasSetSize = true;
		}
	}

	[Command]
	void CmdMoveCloud(int _sizeX, int _sizeY, int _sizeZ, float _speed, Vector3 _position) {
		RpcMoveCloud (_sizeX, _sizeY, _sizeZ, _speed, _position);
	}

	[ClientRpc]
	void RpcMoveCloud(int _sizeX, int _sizeY, int _sizeZ, float _speed, Vector3 _position) {
		transform.position = _position;
		transform.localScale = new Vector3 (_sizeX, _sizeY, _sizeZ);
		cloudSpeed = _speed;
	}

	[Command]
	void CmdDestroyCloud () {
		NetworkServer.Destroy (gameObject);
	}
}
