/*
 * Moves ObjectToLerp through MoveToCheckpoints in order at MetersPerSecond while StartPlatform is
 * true. After the last checkpoint it resets i to 0 and clears StartPlatform, so movement stops
 * until the flag is set again.
 */
using UnityEngine;

public class MoveToCheckpointsArray : MonoBehaviour
{
		public GameObject			ObjectToLerp;
		public GameObject[]			MoveToCheckpoints;
		public float				dist_between_checkpoints;

		public float				MetersPerSecond = 1f;

		public int 					i;

		public bool					StartPlatform;
		
		void Start () 
		{
			if(MoveToCheckpoints.Length < 1)
			{
				Debug.LogError ("No checkpoints to go to!");
				enabled = false;
			}
		}
		
		void Awake () 
		{
		}

		void FixedUpdate () 
		{


			MovePlatorm();

		}
		
		void MovePlatorm ()
		{
			if(i < MoveToCheckpoints.Length && StartPlatform == true)
			{
					// MoveTowards never overshoots. Inside FixedUpdate, deltaTime is the fixed
					// step, so at 1 m/s and 0.02 s the object moves 0.02 m per step.
					ObjectToLerp.transform.position = Vector3.MoveTowards(ObjectToLerp.transform.position, MoveToCheckpoints[i].transform.position ,MetersPerSecond*Time.deltaTime);

				//distance between platform and check point is less than 0.01 so move to next checkpoint
				dist_between_checkpoints = Vector3.Distance(ObjectToLerp.transform.position, MoveToCheckpoints[i].transform.position);
				// The index advances only once the object is within 0.01 m of the current
				// checkpoint.
				if (dist_between_checkpoints < 0.01f) 
				{
					i++; 
				}
			}
			
			else
			{
				i = 0;
				StartPlatform = false;
			}
			
		}
		
		void TurnOffPlatform ()
		{
			StartPlatform = false;
		}

}
