/*
 * Turns hard landings of the local player into damage applied on the server. OnCollisionEnter
 * weighs impact speed times impulse against limits that grow with pScale, and CmdFallDamage
 * applies the result through Player_Health as Falling damage.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Player_FallDamage : NetworkBehaviour
{
    private Player_ScriptsRef pScripts;

    void Start()
    {
        pScripts = GetComponent<Player_ScriptsRef>();
    }

    void OnCollisionEnter(Collision _col)
    {
        // Only the owner measures its own landings. At pScale 1.1 or below, speed 20 and impulse
        // 250 give 20 × 250 / 177 ≈ 28.2, which is over 22. Damage is then Round(5000 / 180) = 28.
        // At pScale 2 the limit rises to 880 and the divisor to 1416.
        if (isLocalPlayer)
        {
            float fallingDamageMinThreshHold = 22f;
            float fallingDamageDivisor = 180f;
            if (pScripts.pScale > 1.1f)
            {
                fallingDamageMinThreshHold = 22f * Mathf.Clamp(pScripts.pScale * 20f, 1f, 99999f);
                fallingDamageDivisor = 177f * Mathf.Clamp(pScripts.pScale * 4f, 1f, 99999f);
            }
            if (_col.relativeVelocity.magnitude * _col.impulse.magnitude / 177f > fallingDamageMinThreshHold && !pScripts.playerHealthScript.isDead && !pScripts.playerHealthScript.shouldDie)
            {
                int damage = Mathf.RoundToInt(_col.relativeVelocity.magnitude * _col.impulse.magnitude / fallingDamageDivisor);
                CmdFallDamage(transform.name, damage);
            }
        }
    }

    [Command]
    public void CmdFallDamage(string _playerID, int _damage)
    {
        GameObject DamagedPlayer = GameObject.Find(_playerID);
        if (DamagedPlayer == null)
        {
            DebugConsole.Log("player name not found by CmdFallDamage()");
            Debug.LogError("player name not found by CmdFallDamage()");
            return;
        }
        // Damage is applied only to the player that sent the command, and negative amounts are
        // ignored.
        if (DamagedPlayer != gameObject || _damage < 0)
        {
            return;
        }
        DamagedPlayer.GetComponent<Player_Health>().TakeDamage(_damage, "Falling", 0, 0, 0, new Vector3(0f, 0f, 0f));
    }
}
