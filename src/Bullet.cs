/*
 * Moves a bullet through the world in fixed hops rather than with physics, while a separate tracer
 * object chases it for the visible streak. Awake records the start point, detaches the tracer and
 * starts a self-repeating FireBullet coroutine; each step raycasts one hop ahead, then either
 * snaps to the hit point or advances and pitches the bullet downward. Update moves the tracer
 * toward the bullet, and both objects are destroyed once a hit has happened and the tracer has
 * caught up, or once the tracer is more than maxBulletDist from the start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bullet : MonoBehaviour {

    private int bulletIterations;
    private Vector3 bulletStartPos;
    private float bulletIterDist = 1f;
    private float bulletIterWait = 1f;
    private float bulletDist;
    private float bulletTracerMetersPerSecond = 1f;
    private float bulletSpeed = 14.9f;
    private int maxBulletIterations = 1000;
    private float maxBulletDist = 350f;
    private bool bulletHasHit;
    public LayerMask mask;
    public string shooterID;
    [SerializeField]
    private GameObject bulletTracer;
    [SerializeField]
    private GameObject bulletTracerMesh;
    private Vector3 bulletTracerTrargetPos;
    private float distCamToTracer;
    private float bulletDrop = 4f;
    [SerializeField]
    private GameObject BulletHolePrefab;
    [SerializeField]
    private GameObject ImpactFragmentsPrefab;
    [SerializeField]
    private AudioSource audioSource;
    [SerializeField]
    private AudioClip[] audioClip;

    void Start () {
    }

    void Awake()
    {
        bulletStartPos = transform.position;
        // Unparenting lets the tracer lag behind the bullet's jumps instead of teleporting with
        // it, so the streak is drawn between the two.
        bulletTracer.transform.parent = null;
        IterateBullet();
        PlaySound(0);
    }

	// Update is called once per frame
	void Update () {
        // Distance is measured to the tracer, not the bullet, so both the range limit and the drop
        // follow where the streak visibly is.
        bulletDist = Vector3.Distance(bulletStartPos, bulletTracer.transform.position);
        // With the defaults the step is 1 × 14.9 × (1 × 14.9) ≈ 222 units per second, which covers
        // a 14.9-unit hop in about 0.067 s and keeps pace with the coroutine.
        bulletTracer.transform.position = Vector3.MoveTowards(bulletTracer.transform.position, transform.position, bulletTracerMetersPerSecond * bulletSpeed * (bulletIterDist * bulletSpeed) * Time.deltaTime);

        if (bulletHasHit == true)
        {
            if (Vector3.Distance(bulletTracer.transform.position, transform.position) < 0.1)
            {
                Destroy(gameObject);
                Destroy(bulletTracer);
            }
        }

        bulletTracerMesh.transform.localScale = new Vector3(1f, 1f, 1f * bulletSpeed);
        bulletTracer.transform.rotation = Quaternion.Lerp(bulletTracer.transform.rotation, transform.rotation, 20f * Time.deltaTime);
    }

    private void PlaySound(int _clip)
    {
        audioSource.clip = audioClip[_clip];
        audioSource.volume = Random.Range(0.3f, 0.7f);
        audioSource.pitch = Random.Range(1.6f, 2f);
        audioSource.Play();
    }

    private IEnumerator FireBullet()
    {
        RaycastHit _hit;

        // One hop is bulletIterDist × bulletSpeed = 14.9 units, so nothing is tested beyond the
        // next hop.
        if (Physics.Raycast(transform.position, transform.forward, out _hit, bulletIterDist * bulletSpeed, mask))
        {
            transform.position = _hit.point;
            bulletHasHit = true;
        }
        if (bulletHasHit == false)
        {
            bulletTracerTrargetPos = transform.position;
            transform.Translate(0f, 0f, bulletIterDist * bulletSpeed);
            // Drop grows with distance travelled: at 175 of 350 units the bullet pitches down a
            // further 0.5 × 4 = 2 degrees per hop.
            transform.localEulerAngles += new Vector3((1f * (bulletDist / maxBulletDist) * bulletDrop), 0f, 0f);
        }

        // Waits 1 / 14.9 ≈ 0.067 s between hops.
        yield return new WaitForSeconds(bulletIterWait / bulletSpeed);
        if (bulletDist > maxBulletDist)
        {
            Destroy(gameObject);
            Destroy(bulletTracer);
        }
        // Starts a fresh coroutine for the next hop, so the loop runs until the object is
        // destroyed.
        IterateBullet();
    }

    private void IterateBullet()
    {
        StartCoroutine(FireBullet());
    }
}
