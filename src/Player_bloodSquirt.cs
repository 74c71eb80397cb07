/*
 * A blood droplet that ignores contacts for its first 0.09 seconds. On its first later collision,
 * or after 12 seconds regardless, it casts six short rays along the world axes, leaves a splat on
 * each surface hit within 0.1 units, and destroys itself.
 */
using UnityEngine;

public class Player_bloodSquirt : MonoBehaviour {

	[SerializeField] GameObject bloodSplatPrefab;
	/// <summary>
	/// False until TimePased runs; OnCollisionEnter acts only while it is true.
	/// </summary>
	bool timePased = false;
	/// <summary>
	/// Layers the splat rays may hit; surfaces outside it get no splat.
	/// </summary>
	public LayerMask mask;
	
	// Use this for initialization
	void Start () 
	{
		// Contacts in the first 0.09 s are ignored because the flag is still false then.
		Invoke("TimePased", .09f);
		// A droplet that never collides still runs the ray check and is destroyed after 12 s, with
		// or without a splat.
		Invoke("RayCastAndSpawnSplat", 12f);
	}//void Start ()
	
	void TimePased ()
	{
		timePased = true;
	}
	
	void OnCollisionEnter(Collision col)
	{
		if (timePased == true) 
		{
			// Once: a second contact before the end-of-frame destroy splats nothing more.
			timePased = false;
			RayCastAndSpawnSplat ();
		}
	}
	
	/// <summary>
	/// Each axis is tested on its own, so a droplet in a corner can leave up to six splats, and
	/// with no hit it only destroys itself. The directions are world axes, not the droplet's
	/// rotation.
	/// </summary>
	void RayCastAndSpawnSplat ()
	{
		float len = .1f;
		RaycastHit hit;
		
		//check for right hit
		if (Physics.Raycast (transform.position, new Vector3(1, 0, 0), out hit, len, mask))
		{
			var splat = (GameObject)Instantiate(bloodSplatPrefab, hit.point, Quaternion.LookRotation(hit.normal));
			// Parenting makes the splat follow the hit object if it moves, and go when that object
			// is destroyed.
			splat.transform.parent = hit.collider.transform;
			float ram = Random.Range(.03f, .032f);
			float yRotRand = Random.Range(-200f, 200f);
			// Adds 0.03–0.032 to each axis of the prefab scale rather than multiplying it, so a
			// prefab scale of 1 becomes about 1.031.
			splat.transform.localScale = splat.transform.localScale + new Vector3(ram, ram, ram);
			// Spins the splat about its local z, which faces along the surface normal, by up to
			// 200 degrees either way.
			splat.transform.localEulerAngles = splat.transform.localEulerAngles + new Vector3(0, 0, yRotRand);
		}
		
		//check for left hit
		if (Physics.Raycast(transform.position, new Vector3(-1, 0, 0), out hit, len, mask))
		{
			var splat = (GameObject)Instantiate(bloodSplatPrefab, hit.point, Quaternion.LookRotation(hit.normal));
			splat.transform.parent = hit.collider.transform;
			float ram = Random.Range(.03f, .032f);
			float yRotRand = Random.Range(-200f, 200f);
			splat.transform.localScale = splat.transform.localScale + new Vector3(ram, ram, ram);
			splat.transform.localEulerAngles = splat.transform.localEulerAngles + new Vector3(0, 0, yRotRand);
		}
		
		//check for up hit
		if (Physics.Raycast(transform.position, new Vector3(0, 1, 0), out hit, len, mask))
		{
			var splat = (GameObject)Instantiate(bloodSplatPrefab, hit.point, Quaternion.LookRotation(hit.normal));
			splat.transform.parent = hit.collider.transform;
			float ram = Random.Range(.03f, .032f);
			float yRotRand = Random.Range(-200f, 200f);
			splat.transform.localScale = splat.transform.localScale + new Vector3(ram, ram, ram);
			splat.transform.localEulerAngles = splat.transform.localEulerAngles + new Vector3(0, 0, yRotRand);
		}
		
		//check for down hit
		if (Physics.Raycast(transform.position, new Vector3(0, -1, 0), out hit, len, mask))
		{
			var splat = (GameObject)Instantiate(bloodSplatPrefab, hit.point, Quaternion.LookRotation(hit.normal));
			splat.transform.parent = hit.collider.transform;
			float ram = Random.Range(.03f, .032f);
			float yRotRand = Random.Range(-200f, 200f);
			splat.transform.localScale = splat.transform.localScale + new Vector3(ram, ram, ram);
			splat.transform.localEulerAngles = splat.transform.localEulerAngles + new Vector3(0, 0, yRotRand);
		}
		
		//check for forward hit
		if (Physics.Raycast (transform.position, new Vector3(0, 0, 1), out hit, len, mask))
		{
			var splat = (GameObject)Instantiate(bloodSplatPrefab, hit.point, Quaternion.LookRotation(hit.normal));
			splat.transform.parent = hit.collider.transform;
			float ram = Random.Range(.03f, .032f);
			float yRotRand = Random.Range(-200f, 200f);
			splat.transform.localScale = splat.transform.localScale + new Vector3(ram, ram, ram);
			splat.transform.localEulerAngles = splat.transform.localEulerAngles + new Vector3(0, 0, yRotRand);
		}
		
		//check for back hit
		if (Physics.Raycast(transform.position, new Vector3(0, 0, -1), out hit, len, mask))
		{
			var splat = (GameObject)Instantiate(bloodSplatPrefab, hit.point, Quaternion.LookRotation(hit.normal));
			splat.transform.parent = hit.collider.transform;
			float ram = Random.Range(.03f, .032f);
			float yRotRand = Random.Range(-200f, 200f);
			splat.transform.localScale = splat.transform.localScale + new Vector3(ram, ram, ram);
			splat.transform.localEulerAngles = splat.transform.localEulerAngles + new Vector3(0, 0, yRotRand);
		}
		
		Destroy (gameObject);
	}//void RayCastAndSpawnSplat ()
}
