/*
 * Networked component holding only a bounce transform and an audio source.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Item_PogoStick : NetworkBehaviour {

    public Transform bounceTrans;

    //Audio Stuff
    public AudioSource pogoAudioS;
}
