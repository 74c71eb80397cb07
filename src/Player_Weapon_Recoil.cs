/*
 * Produces weapon recoil for a networked player. Each Recoil call raises a heat level, kicks the
 * fire target by random angles and offsets scaled by that level and the multiplier, then schedules
 * RecoilEnd 0.07 s later to reset the target and restore slow lerp rates. FixedUpdate cools the
 * heat and eases the recover transform and look-at target toward their goals, so the visible kick
 * and recovery come from these lerps.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;


public class Player_Weapon_Recoil : NetworkBehaviour {

    /// <summary>
    /// Heat starts at 1; three quick shots give 1.9, 2.8, 3.7.
    /// </summary>
    float recoilLevel = 1;
    float recoilLevelMax = 4.2f;
    float recoilHeatUpRate = 0.9f;
    float recoilCoolDownRate = 7;

    [SerializeField]
    public Transform RecoilBaseTrans;
    [SerializeField]
    Transform RecoilLerpRecoverTrans;
    [SerializeField]
    public Transform RecoilLerpFireTrans;

    float recoilPosLerpRate = 7;
    float recoilRotLerpRate = 3;
    float recoilFirePosLerpRate = 150;
    float recoilFireRotLerpRate = 11;

    /// <summary>
    /// Set to the fast fire rates by Recoil and back to the slow recover rates by RecoilEnd.
    /// </summary>
    float recoilCurrentPosLerpRate;
    float recoilCurrentRotLerpRate;

    bool isLerpingRecoil = true;

    public Transform lootAtLerpTarget;

    Player_ScriptsRef pScripts;

	void Start () {
        pScripts = GetComponent<Player_ScriptsRef>();
	}
	
	void Update () {
	}

    void FixedUpdate()
    {
        RecoilLevel();
    }

    void RecoilLevel()
    {
        // Can dip a little below 1: with a 0.02 s step, 1.1 becomes 0.96 and then stays there.
        if (recoilLevel > 1)
        {
            recoilLevel -= recoilCoolDownRate * Time.fixedDeltaTime;
        }

        if (isLerpingRecoil)
        {
            // At fire rate 150 the factor is 3, which Lerp clamps to 1, so the transform snaps to
            // the target; at rate 7 it moves 14% per 0.02 s step.
            RecoilLerpRecoverTrans.position = Vector3.Lerp(RecoilLerpRecoverTrans.position, RecoilLerpFireTrans.position, Time.fixedDeltaTime * recoilCurrentPosLerpRate);
            RecoilLerpRecoverTrans.rotation = Quaternion.Lerp(RecoilLerpRecoverTrans.rotation, RecoilLerpFireTrans.rotation, Time.fixedDeltaTime * recoilCurrentRotLerpRate);
        }

        if (lootAtLerpTarget != null)
        {
            pScripts.playerLookAtTarget.position = Vector3.Lerp(pScripts.playerLookAtTarget.position, lootAtLerpTarget.position, Time.fixedDeltaTime * 8);
        }
    }

    public void Recoil(float _multiplier)
    {
        // The check comes before adding, so heat can pass the 4.2 limit, for example 4.1 plus 0.9
        // gives 5.0.
        if (recoilLevel < recoilLevelMax)
        {
            recoilLevel += recoilHeatUpRate;
        }
        if (!pScripts.playerMovementScript.isDiving && !pScripts.playerMovementScript.is_grounded)
        {
            pScripts.rb.AddForceAtPosition(RecoilLerpRecoverTrans.forward * -17f * _multiplier, transform.position, ForceMode.Impulse);
        }
        
        recoilCurrentPosLerpRate = recoilFirePosLerpRate;
        recoilCurrentRotLerpRate = recoilFireRotLerpRate;

        float xRot = Random.Range(-5f, 1f);
        float yRot = Random.Range(-2f, 2f);
        float zRot = Random.Range(-0.2f, 0.2f);
        // Adds to the current angles, so shots fired within 0.07 s stack.
        RecoilLerpFireTrans.localEulerAngles += 
            new Vector3(xRot * recoilLevel * _multiplier, 
                        yRot * recoilLevel * _multiplier, 
                        zRot * recoilLevel * _multiplier);

        float xPos = Random.Range(-0.005f, 0.005f);
        float yPos = Random.Range(-0.005f, 0.005f);
        float zPos = Random.Range(-0.09f, -0.12f);
        // The backward z offset ignores heat level.
        RecoilLerpFireTrans.localPosition += new Vector3(xPos * recoilLevel * _multiplier, yPos * recoilLevel * _multiplier, zPos * _multiplier);

        pScripts.playerLookAtTargetLerpTrans2.position +=
            new Vector3(Random.Range(-1, 1), Random.Range(0, 1), Random.Range(-1, 1) * _multiplier);

        lootAtLerpTarget = pScripts.playerLookAtTargetLerpTrans2;

        
        // Each shot schedules its own reset.
        Invoke("RecoilEnd", 0.07f);
    }
    void RecoilEnd()
    {
        RecoilLerpFireTrans.localEulerAngles = new Vector3(0, 0, 0);
        RecoilLerpFireTrans.localPosition = new Vector3(0, 0, 0);
        recoilCurrentPosLerpRate = recoilPosLerpRate;
        recoilCurrentRotLerpRate = recoilRotLerpRate;

        pScripts.playerLookAtTargetLerpTrans2.position = pScripts.playerLookAtTargetLerpTrans1.position + new Vector3(0, 3.5f, 0);
        lootAtLerpTarget = pScripts.playerLookAtTargetLerpTrans1;
    }

    void CancelRecoilLerp()
    {
        // Nothing in this class sets the flag back to true.
        isLerpingRecoil = false;
    }

    void UNetVersion()
    {

    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        // Writes nothing and reports no change.
        bool dirty = false;

        return dirty;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {

    }
}
