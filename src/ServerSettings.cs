/*
 * Holds match settings as Inspector fields, with no behaviour.
 */
using UnityEngine;

public class ServerSettings : MonoBehaviour {

		public int serverFlagCapsToWin;
		public string serverGameMode;
		public float serverRoundTime;
		public bool serverFriendlyFire;
}
