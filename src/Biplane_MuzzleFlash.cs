/*
 * Shows one randomly chosen flash variant, resized and spun at random, turns a sprite toward the
 * main camera, and removes itself after 0.04 s.
 */
using UnityEngine;

public class Biplane_MuzzleFlash : MonoBehaviour
{

    public GameObject[] muzzleFlashes;
    public GameObject spriteFlash;

    private void Awake()
    {
        float _randomSize = Random.Range(0.8f, 1.3f);
        float _randomTwirl = Random.Range(-200.0f, 200.0f);
        int _randomIndex = Random.Range(0, muzzleFlashes.Length);

        // Adds 0.8 to 1.3 to each axis of the existing scale rather than replacing it.
        muzzleFlashes[_randomIndex].transform.localScale += new Vector3(_randomSize, _randomSize, _randomSize);
        muzzleFlashes[_randomIndex].transform.localEulerAngles += new Vector3(0, 0, _randomTwirl);
        muzzleFlashes[_randomIndex].SetActive(true);

        spriteFlash.transform.LookAt(Camera.main.transform.position, Vector3.up);
        Destroy(gameObject, 0.04f);
    }

    private void Update()
    {

    }

}
