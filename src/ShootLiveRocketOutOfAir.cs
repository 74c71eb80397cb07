/*
 * Only holds references to player scripts and a rocket.
 */
using UnityEngine;

public class ShootLiveRocketOutOfAir : MonoBehaviour {

	public Player_ScriptsRef pScripts;
	public GameObject RocketGM;
	public Weapon_Rocket rocketScript;
}
