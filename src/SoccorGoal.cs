using UnityEngine;
using System.Runtime.InteropServices;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Goal trigger that adds to the opposing team's score, resets the ball, and syncs the score to
/// clients through a SyncVar.
/// </summary>
public class SoccorGoal : NetworkBehaviour {

	public Text[] OpposingTeamsScoreText;
	public Transform ballRestTrans;

	[SyncVar(hook = "OnScoreChange")]
	public int OpposingTeamsScore;


	public GameObject ball;
	public AudioSource goalPosAudio;
	public AudioSource goalNegAudio;
	public float ballsAllowedDistFromSpawn = 10f;
	
	// Use this for initialization
	void Start () {

		foreach (Text textObject in OpposingTeamsScoreText) {
			// Shows the score present at start, which on clients is the initial synced value.
			textObject.text = OpposingTeamsScore.ToString();
		}
		
		if (ball != null) {
			if (!isServer) {
				return;
			}
			// Only the server pulls the ball back; clients get its position through other means.
			InvokeRepeating("ShouldBallRespawn", 3F, 3F);
		}
	}

		void OnScoreChange(int score) {

				// Runs as the SyncVar hook on clients; assigning through the property updates the
				// stored value for the text below.
				NetworkOpposingTeamsScore = score;

				foreach (Text textObject in OpposingTeamsScoreText) {
						textObject.text = OpposingTeamsScore.ToString();
				}

				goalPosAudio.Play();

		}

	void OnTriggerEnter (Collider _col) {
		if (!isServer) {
			return;
		}
		
		if (_col.CompareTag("Ball")) {
			ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
			ball.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
			ball.transform.position = ballRestTrans.position;





			// Assigned through the property so the value is marked dirty and sent; on a host it
			// also runs the hook.
			NetworkOpposingTeamsScore = OpposingTeamsScore + 1;
			foreach (Text textObject in OpposingTeamsScoreText) {
				textObject.text = OpposingTeamsScore.ToString();
			}
			goalPosAudio.Play();
		}
	}

	/// <summary>
	/// Every 3 seconds, a ball farther than ballsAllowedDistFromSpawn from the rest point is moved
	/// back and stopped.
	/// </summary>
	void ShouldBallRespawn () {
		if (ball != null) {
			if (Vector3.Distance(ball.transform.position, ballRestTrans.position) > ballsAllowedDistFromSpawn) {
				ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
				ball.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
				ball.transform.position = ballRestTrans.position;
			}
		}
	}


	// ===============================================================================================================================
		private void UNetVersion()
		{
				// Even if this function is empty this empty implementation must exist!
				//
				// This is required because of a weaver bug. If a NetworkBehaviour script uses
				// OnSerialize/OnDeserialize but does not have any SyncVars then the behaviour
				// will not be included in builds because of the bug.
		}

	public int NetworkOpposingTeamsScore
	{
		get { return OpposingTeamsScore; }
		[param: In]
		set
		{
			var newValue = value;
			var dirtyBit = 1;
			// The guard prevents the hook from recursing into itself, since the hook writes the
			// property again.
			if (NetworkServer.localClientActive && !base.syncVarHookGuard)
			{
				base.syncVarHookGuard = true;
				OnScoreChange(value);
				base.syncVarHookGuard = false;
			}
			base.SetSyncVar<int>(newValue, ref OpposingTeamsScore, (uint)dirtyBit);
		}
	}
	

	
	// This function should only be implemented in NetworkBehaviour scripts if they need to
	// Custom handle serialization of SyncVars
	// If this function is implemented, the OnDeserialize() should also
	// be Custom implemented to match it.
	public override bool OnSerialize(NetworkWriter writer, bool forceAll)
	{
		if (forceAll)
		{
			// A full send writes only the value; a delta send writes the dirty mask first, so
			// OnDeserialize must follow the same layout.
			writer.WritePackedUInt32((uint)OpposingTeamsScore);
			return true;
		}
		bool flag = false;
		if ((base.syncVarDirtyBits & 1u) != 0u)
		{
			if (!flag)
			{
				writer.WritePackedUInt32(base.syncVarDirtyBits);
				flag = true;
			}
			writer.WritePackedUInt32((uint)OpposingTeamsScore);
		}
		if (!flag)
		{
			// With nothing dirty, only the mask is written so the reader still finds the mask.
			writer.WritePackedUInt32(base.syncVarDirtyBits);
		}
		return flag;
	}
	
	public override void OnDeserialize(NetworkReader reader, bool initialState)
	{
		if (initialState)
		{
			OpposingTeamsScore = (int)reader.ReadPackedUInt32();
			return;
		}
		int num = (int)reader.ReadPackedUInt32();
		// Bit 1 marks the score; the new value reaches the hook rather than the field directly.
		if ((num & 1) != 0)
		{
			OnScoreChange((int)reader.ReadPackedUInt32());
		}
	}
}
