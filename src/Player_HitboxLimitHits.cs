using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

/// <summary>
/// One punch or blast touches several hitboxes of the same player; this lets it count once.
/// </summary>
public class Player_HitboxLimitHits : NetworkBehaviour {

	public float sameDamagerWindow = 0.1f;

	private Dictionary<string, float> lastAccepted = new Dictionary<string, float> ();

	public bool CanAcceptDamageFrom (string _damagerName) {
		float lastTime;
		if (lastAccepted.TryGetValue (_damagerName, out lastTime) && Time.time - lastTime <= sameDamagerWindow) {
			return false;
		}
		lastAccepted [_damagerName] = Time.time;
		return true;
	}
}
