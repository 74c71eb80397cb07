/*
 * Randomizes an impact effect on spawn. Each fragment is shown or hidden on a coin flip, and the
 * light gets a random intensity and range. The light is switched off 0.01 s later, giving a brief
 * flash. The object destroys itself eight seconds after Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ImpactChips : MonoBehaviour
{
    public GameObject[] impactFragments;
    public GameObject particles;
    public Light impactLight;
    private int awakeCounter;

    private bool showFragment = true;

    private void Start()
    {

    }

    private void Awake()
    {
        // awakeCounter starts at 0, so this block runs on the instance's first Awake.
        if (awakeCounter == 0)
        {
            foreach (GameObject impact in impactFragments)
            {
                // Above 0.5 hides the fragment, so each one shows about half the time.
                if (Random.Range(0f, 1f) > 0.5f)
                    showFragment = false;
                else
                    showFragment = true;

                impact.SetActive(showFragment);
            }

            impactLight.intensity = Random.Range(0.9f, 1.5f);
            impactLight.range = Random.Range(2.5f, 4f);

            StartCoroutine(ImpactLightFlash());         

            awakeCounter++;
        }

        Destroy(this.gameObject, 8);
    }

    private void Update()
    {

    }

    private IEnumerator ImpactLightFlash()
    {
        yield return new WaitForSeconds(0.01f);

        // The coroutine only turns the light off, so it must start enabled for the flash to
        // appear.
        impactLight.enabled = false;

        yield return new WaitForSeconds(0.5f);
    }
}
