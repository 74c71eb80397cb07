using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Carried by the player prefab; it holds nothing yet.
/// </summary>
public class Player_TreeSeeds : NetworkBehaviour {
}
