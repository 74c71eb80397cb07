/*
 * Eases a helmet transform toward a randomised rotation for two seconds: WobbleHelmet picks the
 * target, sets the flag and schedules its clearing, and Update moves the helmet only while the
 * flag is set and the player has a head.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Player_HelmetWobble : NetworkBehaviour {

    public Transform helmetWobbleTrans;

    Quaternion startingLocalRotation;
    Quaternion localRotationTarget;
    public bool isWobbleHelmet;

    Player_ScriptsRef pScripts;

	// Use this for initialization
	void Start () {

        pScripts = GetComponent<Player_ScriptsRef>();

        startingLocalRotation = helmetWobbleTrans.localRotation;
        localRotationTarget = helmetWobbleTrans.localRotation;

    }
	
	// Update is called once per frame
	void Update () {

        if (isWobbleHelmet && !pScripts.playerFaceAnimScript.isHeadless)
        {
            // 20 × deltaTime is about 0.33 at 60 fps, so each frame closes roughly a third of the
            // remaining gap; once the flag clears, the helmet keeps whatever rotation it last
            // reached.
            helmetWobbleTrans.localRotation = Quaternion.Lerp(helmetWobbleTrans.localRotation, localRotationTarget, 20 * Time.deltaTime);
        }
    }

    public void WobbleHelmet()
    {
        localRotationTarget = startingLocalRotation;
        localRotationTarget = Quaternion.Euler(new Vector3(localRotationTarget.x + UnityEngine.Random.Range(-2, 2), localRotationTarget.y + 90 + UnityEngine.Random.Range(-8, 8), localRotationTarget.z + 90 + UnityEngine.Random.Range(-2, 2)));
        isWobbleHelmet = true;
        Invoke("TurnOffHelmetWobble", 2f);
    }

    void TurnOffHelmetWobble()
    {
        isWobbleHelmet = false;
    }



   
}
