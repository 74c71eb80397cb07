/*
 * Spins two pivots and makes two objects trail their targets with smoothing. It casts rays
 * downward from each target to place marker objects, pushes a rigidbody from input when enabled,
 * and draws a smoothed frame rate on screen.
 */
using UnityEngine;

public class aStressTestCharacter : MonoBehaviour 
{
	public bool isUsingRB = true;
	
	public Rigidbody rb;
	public Animator anim;
	public Transform lerpTrans_1;
	public Transform lerpTrans_1_Target;
	public Transform lerpTrans_2;
	public Transform lerpTrans_2_Target;
	public Transform lerpOBJ_1;
	public Transform lerpOBJ_2;
	public LayerMask mask;
	public Transform rayHitObj;
	public Transform rayHitObj2;


	private float deltaTime = 0.0f;

	void Start () 
	{
	
	}

	void Update () 
	{
		// Moving average of frame time that moves 10% toward each new frame: an average of 0.02
		// with a 0.03 s frame becomes 0.021.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
		float fps = 1.0f / deltaTime;
		
		lerpTrans_1.Rotate(new Vector3(0,70*Time.deltaTime,0));
		lerpOBJ_1.position = Vector3.Lerp(lerpOBJ_1.position, lerpTrans_1_Target.position, 7*Time.deltaTime);
		lerpOBJ_1.rotation = Quaternion.Lerp(lerpOBJ_1.rotation, lerpTrans_1_Target.rotation, 7*Time.deltaTime);
		
		lerpTrans_2.Rotate(new Vector3(0,70*Time.deltaTime,0));
		lerpOBJ_2.position = Vector3.Lerp(lerpOBJ_2.position, lerpTrans_2_Target.position, 7*Time.deltaTime);
		lerpOBJ_2.rotation = Quaternion.Lerp(lerpOBJ_2.rotation, lerpTrans_2_Target.rotation, 7*Time.deltaTime);
		
		RaycastHit hit;
		// Casts up to 10 units along the target's negative up axis, hitting only layers in mask;
		// when nothing is hit, the marker keeps its last position.
		if (Physics.Raycast (lerpTrans_1_Target.position, -lerpTrans_1_Target.up, out hit, 10f, mask)) 
		{
			rayHitObj.position = hit.point;
		}
		
		RaycastHit hit2;
		if (Physics.Raycast (lerpTrans_2_Target.position, -lerpTrans_2_Target.up, out hit2, 10f, mask)) 
		{
			rayHitObj2.position = hit2.point;
		}
		
		
		if(isUsingRB)
		{
			if(Input.GetButtonDown("Jump"))
			{
				rb.AddForce(0, 500 ,0, ForceMode.Impulse);
			}
	
			if(Input.GetButton("Forward"))
			{
				// Acceleration mode ignores mass, and scaling by deltaTime keeps the push per
				// second about the same at any frame rate.
				rb.AddRelativeForce(Vector3.forward*1*1000*Time.deltaTime, ForceMode.Acceleration);
				if(!anim.GetBool("Walk"))
				{
					anim.SetBool("Walk",true);
				}
			}
			
			if(Input.GetButton("Backwards"))
			{
				rb.AddRelativeForce(Vector3.forward*-1*1000*Time.deltaTime, ForceMode.Acceleration);
			}
		}
	}
	
	void OnGUI()
	{
		int w = Screen.width, h = Screen.height;
		
		GUIStyle style = new GUIStyle();
		
		// The label spans the full width and the top 2% of the screen height.
		Rect rect = new Rect(0,0,w,h*2/100);
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = 50;
		style.normal.textColor = new Color (0.0f, 0.0f, 0.5f, 1.0f);
		
		float msec = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;
		string text = fps.ToString();
		GUI.Label(rect, text, style);
	}
}
