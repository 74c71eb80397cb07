/*
 * Simulates a visual-only bullet by moving its transform forward in fixed raycast steps, while a
 * separate tracer object glides after it every frame. Awake records the start point, detaches the
 * tracer, starts the first step and plays the shot sound. Each FireBullet step either snaps the
 * bullet to a hit point or advances it, then waits and starts the next step as a new coroutine.
 * Update pulls the tracer toward the bullet and removes both objects once the tracer reaches a hit
 * point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Biplane_BulletFX : MonoBehaviour
{
    public LayerMask mask;

    //bullet firing
    private int bulletIterations;
    private Vector3 bulletStartPos;
    private float bulletDist;
    private float bulletDrop;
    private bool bulletHasHit;

    private int doDamageOf = 90;
    private float bulletIterDist = 1.0f; //iteration per meter
    private float bulletIterWait = 1.0f; //iterations per second
    private float bulletTracerMetersPerSecond = 1.0f;
    private float bulletSpeed = 14f; //When firing using this script, do not use a rigidbody to translate the projectile forwards
    private int maxBulletIterations = 400;
    private float maxBulletDist = 400.0f; //max dist

    [SerializeField]
    private GameObject bulletTracer;
    [SerializeField]
    private GameObject bulletTracerMesh;
    private Vector3 bulletTracerTrargetPos;

    //sounds
    [SerializeField]
    private AudioSource audioSource;
    [SerializeField]
    private AudioClip[] audioClip;


    void Start()
    {

    }

    private void Awake()
    {
        // The start point must be recorded before the first step moves the transform, since
        // travelled distance is measured from it.
        bulletStartPos = transform.position;
        // Detached so the tracer no longer follows the bullet's jumps and can trail behind it in
        // Update.
        bulletTracer.transform.parent = null;

        IterateBullet();

        PlaySound(0);
    }


    

    private void Update()
    {
        bulletDist = Vector3.Distance(bulletStartPos, bulletTracer.transform.position);
        // Tracer speed works out to 1 * 14 * 1 * 14 = 196 m/s, matching the bullet's 14 m step
        // every 1/14 s, so it keeps pace with the bullet.
        bulletTracer.transform.position = Vector3.MoveTowards(bulletTracer.transform.position, transform.position, bulletTracerMetersPerSecond * bulletSpeed * bulletIterDist * (bulletSpeed) * Time.deltaTime);

        bulletTracer.transform.localScale = new Vector3(2.0f, 2.0f, 30.0f);

        if (bulletHasHit)
        {
            if (Vector3.Distance(bulletTracer.transform.position, transform.position) < 0.1f)
            {
                Destroy(gameObject);
                Destroy(bulletTracer);
            }
        }
    }


    void PlaySound(int _clip)
    {
        audioSource.clip = audioClip[_clip];
        audioSource.volume = Random.Range(0.7f, 1.0f);
        audioSource.pitch = Random.Range(1.5f, 1.8f);
        audioSource.Play();
    }



    IEnumerator FireBullet()
    {
        RaycastHit _hit;

        //raycast
        if (Physics.Raycast(transform.position, transform.forward, out _hit, bulletIterDist * bulletSpeed, mask))
        {
            transform.position = _hit.point;
            bulletHasHit = true;
        }
        //add directional translation
        if (bulletHasHit == false)
        {
            bulletTracerTrargetPos = transform.position;
            transform.Translate(0, 0, bulletIterDist * bulletSpeed);

            transform.localEulerAngles += new Vector3(1 * (bulletDist / maxBulletDist) * bulletDrop, 0, 0);
            bulletTracer.transform.localEulerAngles += new Vector3(1 * (bulletDist / maxBulletDist) * bulletDrop, 0, 0);
        }

        //wait some ms then iterate again

        yield return new WaitForSeconds(bulletIterWait / bulletSpeed);

        // Range is judged by how far the tracer has travelled, not the bullet.
        if (bulletDist > maxBulletDist)
        {
            Destroy(gameObject);
            Destroy(bulletTracer);
        }

        IterateBullet();
    }

    void IterateBullet()
    {
        StartCoroutine(FireBullet());
    }
}
