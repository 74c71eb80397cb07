/*
 * Exposes a respawn button reference set in the Inspector; Start and Update are empty.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class GameManager_Refferences : MonoBehaviour
{
    public GameObject RespawnButton;

    private void Start()
    {

    }

    private void Update()
    {

    }
}
