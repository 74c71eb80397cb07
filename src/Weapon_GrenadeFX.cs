/*
 * Plays a short grenade explosion effect: a sphere eases toward one target transform and then a
 * second one, while its material alpha and a light fade out, and a camera-facing flash sprite with
 * random size and sound pitch and volume appears briefly. Awake sets the first targets and starts
 * MorphTargetSwitch, which swaps the targets and later ends the fade. FixedUpdate eases toward
 * whichever targets are current for as long as isLerping stays true. The whole object is destroyed
 * after 10 seconds.
 */
using UnityEngine;
using System.Collections;

public class Weapon_GrenadeFX : MonoBehaviour {



    public Material matExplotionSphere;

    public GameObject explotionSphere;
    public Transform explotionSphereTarget1;
    public Transform explotionSphereTarget2;

    public GameObject spriteFlash;

    public Light lightFlash;

    Vector3 morphScaleTarget;
    Vector3 morphPosTarget;
    float matAlphaMorphTarget;
    public Color matStartingColor;
    bool isLerping = true;

    public GameObject[] impactFragments;

    public AudioSource audioSource;

    // Use this for initialization
    void Awake () {
    
        // FixedUpdate fades this color's alpha toward zero, so the full starting color is set
        // first.
        matExplotionSphere.color = matStartingColor;
        StartCoroutine(MorphTargetSwitch());
        morphScaleTarget = explotionSphereTarget1.localScale;
        morphPosTarget = explotionSphereTarget1.position;

        //impact logic:

        audioSource.pitch = Random.Range(0.8f, 1.2f);
        audioSource.volume = Random.Range(0.8f, 1f);


        float flashScale = Random.Range(0.4f, 0.6f);
        // Adds 0.4–0.6 to every axis of the sprite's existing scale, so a scale of 1 becomes
        // 1.4–1.6.
        spriteFlash.transform.localScale += new Vector3(flashScale,flashScale,flashScale);



        if (Camera.main != null)
        {
            spriteFlash.transform.LookAt(Camera.main.transform.position, Vector3.up);
        }

        // The flash lasts 0.04 s, about two fixed steps at Unity's default 0.02 s timestep.
        Destroy(spriteFlash, 0.04f);
        Destroy(gameObject, 10f);

    }

    void FixedUpdate()
    {
        if (isLerping)
        {

            // Each step closes 30*fixedDeltaTime of the remaining gap. At 0.02 s that is 60%, so
            // after three steps about 6% is left (0.4³).
            explotionSphere.transform.localScale = Vector3.Lerp(explotionSphere.transform.localScale, morphScaleTarget, 30 * Time.fixedDeltaTime);
            explotionSphere.transform.position = Vector3.Lerp(explotionSphere.transform.position, morphPosTarget, 30 * Time.fixedDeltaTime);

            // The alpha moves 10% of the way to zero per 0.02 s step, and the light moves 20%.
            matExplotionSphere.color = new Color(matExplotionSphere.color.r, matExplotionSphere.color.g, matExplotionSphere.color.b, Mathf.Lerp(matExplotionSphere.color.a, 0, 5 * Time.fixedDeltaTime));

            lightFlash.intensity = Mathf.Lerp(lightFlash.intensity, 0, 10 * Time.fixedDeltaTime);


        }

    }

    /// <summary>
    /// Timed from Awake: at 0.05 s the targets switch, at 0.10 s the sphere hides, and at 0.24 s
    /// the light turns off, lerping stops and the color is restored.
    /// </summary>
    IEnumerator MorphTargetSwitch()
    {
        yield return new WaitForSeconds(0.05f);

        morphScaleTarget = explotionSphereTarget2.localScale;
        morphPosTarget = explotionSphereTarget2.position;

        yield return new WaitForSeconds(0.05f);
        explotionSphere.SetActive(false);

        yield return new WaitForSeconds(0.14f);

        lightFlash.enabled = false;
        isLerping = false;

        matExplotionSphere.color = matStartingColor;

    }

}
