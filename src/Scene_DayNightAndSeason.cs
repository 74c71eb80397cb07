/*
 * Keeps a networked day/night cycle: every instance turns the sun 0.07 degrees per physics step,
 * and the server once a second copies its sun angles and a season index into synced variables. On
 * clients the sun hook snaps the sun to the server's angles, then switches sky, ambient, moon,
 * street and character lights by whether the sun points down.
 */
#pragma warning disable 618
using UnityEngine;

using UnityEngine.Networking;


public class Scene_DayNightAndSeason : NetworkBehaviour
{
	public Light Sun;
	public Light Moon;
	public Light CharacterLight;
	public Material SkyboxDay;
	public Material SkyboxNight;
	public Light[] StreetLights;
	
	[SyncVar(hook = "OnSunRotChange")]
	private Vector3 SunRotation;
	
	[SyncVar(hook = "OnSeasonIDChange")]
	public int SeasonID;
	private int seasonTicker;
	
	// Use this for initialization
	void Start () {
		if (isServer) {
			InvokeRepeating ("ServerChangeRot", 1.0f, 1.0f);		
		}
	}
	
	void FixedUpdate ()
	{
		Sun.transform.Rotate (new Vector3 (0.07f, 0, 0));
	
	}
	
	void OnSunRotChange (Vector3 _rotx)
	{
		// A UNet hook replaces the automatic assignment, so the hook must store the value itself.
		SunRotation = _rotx;
		
		Sun.transform.localEulerAngles = SunRotation;
		IterateDayNightAndSeason ();
	}
	
	void OnSeasonIDChange (int _id)
	{
		SeasonID = _id;
	}

	void ServerChangeRot ()
	{
		// Ticker values 1–4 set seasons 0–3; at 5 the ticker resets without changing SeasonID, so
		// winter holds for two ticks and one cycle takes five seconds.
		seasonTicker++;
		
		//change the sun
		SunRotation = Sun.transform.localEulerAngles;
		
		// change the season
		if (seasonTicker == 1)
			SeasonID = 0;
		if (seasonTicker == 2)
			SeasonID = 1;
		if (seasonTicker == 3)
			SeasonID = 2;
		if (seasonTicker == 4)
			SeasonID = 3;
		if (seasonTicker == 5)
			seasonTicker = 0;
		
		if (SeasonID == 0) {
			//spring
			Debug.Log ("Spring");
		}
		if (SeasonID == 1) {
			//summer
			Debug.Log ("Summer");
		}
		if (SeasonID == 2) {
			//fall
			Debug.Log ("Fall");
		}
		if (SeasonID == 3) {
			//winter
			Debug.Log ("Winter");
		}
	}

	void IterateDayNightAndSeason ()
	{
		// A negative forward y means the light points downward, which counts as day.
		if (Sun.transform.forward.y < 0) {
			RenderSettings.ambientIntensity = 1.2f;
			RenderSettings.reflectionIntensity = 0.5f;
			RenderSettings.skybox = SkyboxDay;
			Sun.enabled = true;
			Sun.intensity = 0.7f;
			Moon.enabled = false;
			Moon.intensity = 0;
			foreach (Light light in StreetLights) {
				light.enabled = false;
			}
			
			CharacterLight.enabled = false;
			
			Debug.Log ("day " + Sun.transform.forward.y);
		} else {
			RenderSettings.ambientIntensity = 0.2f;
			RenderSettings.reflectionIntensity = 0.2f;
			RenderSettings.skybox = SkyboxNight;
			Sun.intensity = 0;
			Sun.enabled = false;
			Moon.enabled = true;
			Moon.intensity = 0.2f;
			
			foreach (Light light in StreetLights) {
				light.enabled = true;
			}
			CharacterLight.enabled = true;
			
			Debug.Log ("Night " + Sun.transform.forward.y);
		}
	}

}//	public class Scene_DayNightAndSeason : NetworkBehaviour
