/*
 * At start, finds the Player_PickupItems script on this object or a parent.
 */
using UnityEngine;

public class ShootPlayerItem : MonoBehaviour {

		public Player_PickupItems playersPickupItemScript;
		// Use this for initialization
		void Start () {
				playersPickupItemScript = GetComponentInParent<Player_PickupItems>();

		}
}
