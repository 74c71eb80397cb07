/*
 * Runs a menu character scene. Awake stores each light's inspector intensity and sets it to zero,
 * and Update eases it back up. Start caches the Animator and shows one of two model sets;
 * OnAnimatorIK needs that cached Animator and returns early until Start has run. Each frame the
 * component also turns a weapon transform toward the mouse, turns the speech bubble toward the
 * main camera, and eases the face blend shapes toward an expression picked at random on each Fire1
 * press.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Menu_Character : MonoBehaviour {

	public GameObject[]		Model1;
	public GameObject[]		Model2;
	public float			ikWeightRightHand = 1.0f;
	public float			ikWeightLeftHand = 1.0f;
	public Transform		ikTargetLeftHand;
	public Transform		ikTargetRightHand;
	public Transform		LookAtTarget;

	public float			LookIKWeight = 1.0f;
	public float			BodyWeight = 0.3f;
	public float			HeadWeight = 1.0f;
	public float			EyesWeight;
	public float			ClampWeight = 1.0f;
	public SkinnedMeshRenderer		model1FaceAnim;
	public SkinnedMeshRenderer		model2FaceAnim;

	public bool			isModel1 = true;
	
	/// <summary>
	/// Expression picked in Update, 0 to 2. It starts at 0, so both face shapes ease toward 0 until
	/// the first Fire1 press.
	/// </summary>
	private int			faceAnimSelectorIndex;

	/// <summary>
	/// Cached in Start. OnAnimatorIK checks it for null, so no IK is applied before Start.
	/// </summary>
	private Animator anim;
	public Animator	animCat;


	private bool		delayTimer = false;

	public bool	isModel2 = false;

	public GameObject		speechbubble;

	public Transform		weaponLookAtMouseTrans;
	public Transform		weaponLookAtLerpRotTrans;
	public Quaternion		lerpRotTarget;
	
	public Light			light1;
	public float			light1Intensity;
	public Light			light2;
	public float			light2Intensity;
	public Light			light3;
	public float			light3Intensity;
	public float			lightLerpSpeed = 1.4f;



	/// <summary>
	/// Zeroing here, with the stored value kept as the target, makes each assigned light fade in
	/// from dark once the scene starts.
	/// </summary>
	void Awake () {
		if(light1 != null) {
			light1Intensity = light1.intensity;
			light1.intensity = 0;}
		if(light2 != null) {
			light2Intensity = light2.intensity;
			light2.intensity = 0;}
		if(light3 != null) {
			light3Intensity = light3.intensity;
			light3.intensity = 0;}
	}


	// Use this for initialization
	void Start () {
	anim = GetComponent<Animator>();
		
		if(isModel1)
		{
			ChangeModel(1);
		}
		
		// Checked after isModel1, so if both flags are set, model set 2 is the one left active.
		if(isModel2)
		{
			ChangeModel(2);
		}
		
	}
	
	// Update is called once per frame


void Update () {

		if(light1 != null) {
			// Eases about lightLerpSpeed times deltaTime of the remaining gap each frame. With
			// speed 1.4 at 60 fps that is about 0.023, so a light aiming at 2 reaches about 0.047
			// on its first frame and approaches 2 without ever landing exactly on it.
			light1.intensity = Mathf.Lerp (light1.intensity, light1Intensity, lightLerpSpeed*Time.deltaTime);}
		if(light2 != null) {
			light2.intensity = Mathf.Lerp (light2.intensity, light2Intensity, lightLerpSpeed*Time.deltaTime);}
		if(light3 != null) {
			light3.intensity = Mathf.Lerp (light3.intensity, light3Intensity, lightLerpSpeed*Time.deltaTime);}

		// Two-stage smoothing: weaponLookAtLerpRotTrans is aimed instantly below, and this
		// transform follows its rotation at 10 times deltaTime.
		weaponLookAtMouseTrans.transform.rotation = Quaternion.Lerp(weaponLookAtMouseTrans.transform.rotation, weaponLookAtLerpRotTrans.transform.rotation, 
		                                                            10*Time.deltaTime);

		// Mouse aiming is used only while the character's forward z is below -0.3. Otherwise the
		// aim copies the character's own forward.
		if(this.transform.forward.z < -0.3f)
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			// Aims at the point 4 units along the main camera's ray through the cursor.
			Vector3 pos = ray.GetPoint(4.0f);
		 	weaponLookAtLerpRotTrans.transform.LookAt(pos);
		}
		else
		{
			weaponLookAtLerpRotTrans.transform.forward = this.transform.forward;
		}

		speechbubble.transform.LookAt(Camera.main.transform.position);

		if(Input.GetButtonDown ("Fire1"))
		{
			// The int overload excludes the upper bound, so this yields 0, 1 or 2.
			faceAnimSelectorIndex = Random.Range (0, 3);
		}


		// Index 0 eases both the blink and smile shapes toward 0, at 1 times deltaTime per frame.
		if(faceAnimSelectorIndex == 0)
		{	model1FaceAnim.SetBlendShapeWeight(0, Mathf.Lerp (model1FaceAnim.GetBlendShapeWeight(0), 0, (1*Time.deltaTime))); //blink 0=closed 100=open
			model1FaceAnim.SetBlendShapeWeight(1, Mathf.Lerp (model1FaceAnim.GetBlendShapeWeight(1), 0, (1*Time.deltaTime))); //smile 0=closed 100=open

			model2FaceAnim.SetBlendShapeWeight(0, Mathf.Lerp (model1FaceAnim.GetBlendShapeWeight(0), 0, (1*Time.deltaTime))); //blink 0=closed 100=open
			model2FaceAnim.SetBlendShapeWeight(1, Mathf.Lerp (model1FaceAnim.GetBlendShapeWeight(1), 0, (1*Time.deltaTime))); //smile 0=closed 100=open
		}

		else if(faceAnimSelectorIndex == 1)
		{
			model1FaceAnim.SetBlendShapeWeight(0, Mathf.Lerp (model1FaceAnim.GetBlendShapeWeight(0), 00, (1*Time.deltaTime))); //blink 0=closed 100=open
			// Index 1 eases the smile toward 100 and the blink toward 0.
			model1FaceAnim.SetBlendShapeWeight(1, Mathf.Lerp (model1FaceAnim.GetBlendShapeWeight(1), 100, (1*Time.deltaTime))); //smile 0=closed 100=open

			model2FaceAnim.SetBlendShapeWeight(0, Mathf.Lerp (model1FaceAnim.GetBlendShapeWeight(0), 00, (1*Time.deltaTime))); //blink 0=closed 100=open
			model2FaceAnim.SetBlendShapeWeight(1, Mathf.Lerp (model1FaceAnim.GetBlendShapeWeight(1), 100, (1*Time.deltaTime))); //smile 0=closed 100=open
		}

		else if(faceAnimSelectorIndex == 2)
		{
			// Index 2 eases the blink toward 100 and the smile toward 0.
			model1FaceAnim.SetBlendShapeWeight(0, Mathf.Lerp (model1FaceAnim.GetBlendShapeWeight(0), 100, (1*Time.deltaTime))); //blink 0=closed 100=open
			model1FaceAnim.SetBlendShapeWeight(1, Mathf.Lerp (model1FaceAnim.GetBlendShapeWeight(1), 00, (1*Time.deltaTime))); //smile 0=closed 100=open


			model2FaceAnim.SetBlendShapeWeight(0, Mathf.Lerp (model1FaceAnim.GetBlendShapeWeight(0), 100, (1*Time.deltaTime))); //blink 0=closed 100=open
			model2FaceAnim.SetBlendShapeWeight(1, Mathf.Lerp (model1FaceAnim.GetBlendShapeWeight(1), 00, (1*Time.deltaTime))); //smile 0=closed 100=open
		}

}

IEnumerator SetPushup()
{
	// Picks 0 to 4 and sets the Animator bool named by that digit. The bool stays on for 3.1 s,
	// and delayTimer clears 1 s after it goes off.
	int randAnimSlector = Random.Range(0,5);

	delayTimer = true;
	anim.SetBool(randAnimSlector.ToString (), true);
		yield return new WaitForSeconds(3.1f);
		anim.SetBool(randAnimSlector.ToString (), false);
		
	yield return new WaitForSeconds(1);
		
		delayTimer = false;
	

}


/// <summary>
/// Any value other than 1 or 2 changes nothing. Every object in the array for the chosen number is
/// activated, and every object in the other array is deactivated.
/// </summary>
public void ChangeModel (int _modelNumber1or2)
{
	if(_modelNumber1or2 == 1)
	{
		foreach(GameObject model1Child in Model1)
		{
			model1Child.SetActive(true);
		}
		
		foreach(GameObject model2Child in Model2)
		{
			model2Child.SetActive(false);
		}
	}
	
	if(_modelNumber1or2 == 2)
	{
		foreach(GameObject model1Child in Model1)
		{
			model1Child.SetActive(false);
		}
		
		foreach(GameObject model2Child in Model2)
		{
			model2Child.SetActive(true);
		}
	}
}




/// <summary>
/// Unity calls this only for Animator layers that have IK Pass enabled. Each goal is set only when
/// its target is assigned, and the weights are meant to lie between 0 and 1.
/// </summary>
void  OnAnimatorIK()
{
		if(anim == null)
		return;
	
	
	if(LookAtTarget != null)
	{	
		// The argument order is overall weight, body, head, eyes, then clamp. A clamp of 1 limits
		// the head turn the most.
		anim.SetLookAtWeight(LookIKWeight,BodyWeight,HeadWeight, EyesWeight, ClampWeight);

	    anim.SetLookAtPosition(LookAtTarget.position);
	}
	
	
	if(ikTargetRightHand != null)
	{
		anim.SetIKPositionWeight(AvatarIKGoal.RightHand,ikWeightRightHand);
		anim.SetIKRotationWeight(AvatarIKGoal.RightHand,ikWeightRightHand);
		
		anim.SetIKPosition(AvatarIKGoal.RightHand,ikTargetRightHand.position);
		
		anim.SetIKRotation(AvatarIKGoal.RightHand,ikTargetRightHand.rotation);
	}
	
	
	if(ikTargetLeftHand != null)
	{
		anim.SetIKPositionWeight(AvatarIKGoal.LeftHand,ikWeightLeftHand);
		anim.SetIKRotationWeight(AvatarIKGoal.LeftHand, ikWeightLeftHand);
		
		anim.SetIKPosition(AvatarIKGoal.LeftHand,ikTargetLeftHand.position);
		anim.SetIKRotation(AvatarIKGoal.LeftHand,ikTargetLeftHand.rotation);

	}
	
}
}
