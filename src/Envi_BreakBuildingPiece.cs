/*
 * A single breakable piece of a building. In Start it takes the break effect, sounds and shared
 * audio source from the parent building script. Damage lowers its health, and at zero it breaks:
 * it shrinks slightly, turns into a free rigidbody, spawns an effect, reports to the parent, frees
 * a door from its hinge, plays a sound and is destroyed five seconds later. On the server, a hard
 * enough collision asks the parent building to break this piece by name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Envi_BreakBuildingPiece : MonoBehaviour {

    public Environment_BuildingBreakable parentBuildingScript;

    private Rigidbody rb;
    /// <summary>
    /// 75 health means, for example, three hits of 30 damage: 45, then 15, then −15, and the third
    /// hit breaks the piece.
    /// </summary>
    private int health = 75;

    public bool isBroken;
    private GameObject breakFX_Prefab;

    public bool isDoor;

    public Transform audioSourceTrans;
    public AudioClip[] breakAndImpactSounds;
    public AudioSource audioSource;

    private bool canPlaySound = true;
    public bool isServerMyVar;

    void Start()
    {
        parentBuildingScript = GetComponentInParent<Environment_BuildingBreakable>();
        rb = GetComponent<Rigidbody>();
        breakFX_Prefab = parentBuildingScript.breakFX_Prefab;
        breakAndImpactSounds = parentBuildingScript.breakAndImpactSounds;
        audioSource = parentBuildingScript.audioSource;
        audioSourceTrans = parentBuildingScript.audioSourceTrans;
    }

    public void DamagePiece(int _damage)
    {
        // Damage to a broken piece is ignored, so its break is counted only once when it comes
        // through this path.
        if (isBroken == false)
        {
            health -= _damage;
            if (health <= 0)
            {
                BreakPiece();
            }
        }
    }

    public void BreakPiece()
    {
        // Shrinking to 91% lets the freed piece fall without catching on its neighbours.
        transform.localScale = transform.localScale * 0.91f;
        isBroken = true;
        rb.isKinematic = false;
        GameObject _fx = Instantiate(breakFX_Prefab, transform.position, Quaternion.Euler(new Vector3(0, 0, 0)));
        // Track the number of broken pieces
        parentBuildingScript.CountBrokenPieces(1);

        if (isDoor == true)
        {
            // Removing the hinge lets a door fall away like any other piece.
            Destroy(GetComponent<HingeJoint>());
        }

        // All pieces share one audio source, which is moved to this piece before it plays.
        audioSourceTrans.position = transform.position;
        audioSource.clip = breakAndImpactSounds[Random.Range(0, breakAndImpactSounds.Length)];
        audioSource.volume = Random.Range(0.8f, 1f);
        audioSource.pitch = Random.Range(0.6f, 0.8f);
        audioSource.Play();
        StartCoroutine(CanPlaySoundDelay());

        // Clearing the tag keeps the falling piece from being treated as breakable building
        // material by tag lookups.
        gameObject.tag = "Untagged";
        Destroy(_fx, 5f);
        Destroy(gameObject, 5f);
    }

    void OnCollisionEnter(Collision _col)
    {
        if (parentBuildingScript.isServer == true)
        {
            // Relative speed times impulse must exceed 4000; for example 20 m/s with an impulse of
            // 250 gives 5000 and breaks the piece.
            if ((_col.relativeVelocity.magnitude * _col.impulse.magnitude) > 4000f)
            {
                // The piece is identified to the parent building by its GameObject name.
                parentBuildingScript.CmdBreakSpecificPiece(gameObject.name);
            }
        }
    }

    private IEnumerator CanPlaySoundDelay()
    {
        // The flag stays false for 0.1 s after a break sound starts.
        canPlaySound = false;
        yield return new WaitForSeconds(0.1f);
        canPlaySound = true;
    }
}
