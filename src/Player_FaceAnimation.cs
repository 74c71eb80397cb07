/*
 * Eases the facial blend shapes of two skinned meshes toward happy, angry, neutral or tucked-ear
 * poses. PlayFaceAnimCall starts a coroutine that sets the matching play flag, clears its Set flag
 * and picks a random strength. After the given time the coroutine asks for neutral again. Update
 * then eases the weights each frame until a pose is close enough and its Set flag is raised. Shape
 * 0 carries angry, shape 1 happy or neutral, and shape 2 the ears. Once isHeadless is set, every
 * entry point returns early and the weights stay where they are.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;

public class Player_FaceAnimation : NetworkBehaviour
{
    public SkinnedMeshRenderer model1FaceAnim;
    public SkinnedMeshRenderer model2FaceAnim;
    public bool playAnimHappy = false;
    public bool playAnimAngry = false;
    public bool playAnimNeutral = false;
    public bool AnimNeutralSet = false;
    public bool playAnimTuckedEars = false;
    private bool AnimHappySet = true;
    private bool AnimAngrySet = true;
    private bool AnimTuckedEarsSet = true;
    /// <summary>
    /// Lerp factor per second. At 60 frames per second each frame covers about 7 × 0.0167 ≈ 0.12 of
    /// the remaining distance.
    /// </summary>
    private float faceAnimLerpSpeed = 7f;
    private bool canChangeAnim = true;
    private bool timeToChangeAnim = false;
    public int playerHealth = 100;
    /// <summary>
    /// Target weight for the current happy or angry pose. It is rerolled on each PlayFaceAnim call.
    /// </summary>
    private int randAnimationPercentage = 100;
    private int _happyPercent;
    private int _angryPercent;
    private Player_Health playerHealthScript;

    /// <summary>
    /// is player headless
    /// </summary>
    public bool isHeadless = false;

    void Start()
    {
        playerHealthScript = GetComponent<Player_Health>();
    }

    void Update()
    {
        if (isHeadless)
        {
            return;
        }
        updateAnims();
    }

    /// <summary>
    /// Each On handler switches one pose flag and reopens that pose's easing. None of them touches
    /// the other poses' flags.
    /// </summary>
    void OnAngry(bool _bool)
    {
        if (isHeadless)
            return;
        playAnimAngry = _bool;
        AnimAngrySet = false;
    }

    void OnHappy(bool _bool)
    {
        if (isHeadless)
            return;
        playAnimHappy = _bool;
        AnimHappySet = false;
    }

    void OnNeutral(bool _bool)
    {
        if (isHeadless)
            return;
        playAnimNeutral = _bool;
        AnimNeutralSet = false;
    }

    void OnTuckedEars(bool _bool)
    {
        if (isHeadless)
            return;
        playAnimTuckedEars = _bool;
        AnimTuckedEarsSet = false;
    }

    /// <summary>
    /// A branch runs only while its pose is requested and not yet reached. The neutral target for
    /// shape 1 is playerHealth / 50 in integer arithmetic, so health 100 targets 2. Neutral counts
    /// as reached once both shapes are under 5. Happy is reached when shape 0 is under 5 and shape
    /// 1 is within 5 of randAnimationPercentage; angry is the mirror image.
    /// </summary>
    void updateAnims()
    {
        ///////// Facial Animations /////////

        if (!AnimNeutralSet && playAnimNeutral)
        {

            model1FaceAnim.SetBlendShapeWeight(0, Mathf.Lerp(model1FaceAnim.GetBlendShapeWeight(0), 0, faceAnimLerpSpeed * Time.deltaTime));

            model1FaceAnim.SetBlendShapeWeight(1, Mathf.Lerp(model1FaceAnim.GetBlendShapeWeight(1), playerHealth / 50, faceAnimLerpSpeed * Time.deltaTime));

            model2FaceAnim.SetBlendShapeWeight(0, Mathf.Lerp(model1FaceAnim.GetBlendShapeWeight(0), 0, faceAnimLerpSpeed * Time.deltaTime));
            model2FaceAnim.SetBlendShapeWeight(1, Mathf.Lerp(model1FaceAnim.GetBlendShapeWeight(1), playerHealth / 50, faceAnimLerpSpeed * Time.deltaTime));

            if (model1FaceAnim.GetBlendShapeWeight(0) < 5 && model1FaceAnim.GetBlendShapeWeight(1) < 5)
                AnimNeutralSet = true;
        }

        if (!AnimHappySet && playAnimHappy)
        {
            model1FaceAnim.SetBlendShapeWeight(0, Mathf.Lerp(model1FaceAnim.GetBlendShapeWeight(0), 0, faceAnimLerpSpeed * Time.deltaTime));
            model1FaceAnim.SetBlendShapeWeight(1, Mathf.Lerp(model1FaceAnim.GetBlendShapeWeight(1), randAnimationPercentage, faceAnimLerpSpeed * Time.deltaTime));

            model2FaceAnim.SetBlendShapeWeight(0, Mathf.Lerp(model1FaceAnim.GetBlendShapeWeight(0), 0, faceAnimLerpSpeed * Time.deltaTime));
            model2FaceAnim.SetBlendShapeWeight(1, Mathf.Lerp(model1FaceAnim.GetBlendShapeWeight(1), randAnimationPercentage, faceAnimLerpSpeed * Time.deltaTime));

            if (model1FaceAnim.GetBlendShapeWeight(0) < 5 && model1FaceAnim.GetBlendShapeWeight(1) > randAnimationPercentage - 5)
                AnimHappySet = true;
        }

        if (!AnimAngrySet && playAnimAngry)
        {
            model1FaceAnim.SetBlendShapeWeight(0, Mathf.Lerp(model1FaceAnim.GetBlendShapeWeight(0), randAnimationPercentage, faceAnimLerpSpeed * Time.deltaTime));
            model1FaceAnim.SetBlendShapeWeight(1, Mathf.Lerp(model1FaceAnim.GetBlendShapeWeight(1), 0, faceAnimLerpSpeed * Time.deltaTime));

            model2FaceAnim.SetBlendShapeWeight(0, Mathf.Lerp(model1FaceAnim.GetBlendShapeWeight(0), randAnimationPercentage, faceAnimLerpSpeed * Time.deltaTime));
            model2FaceAnim.SetBlendShapeWeight(1, Mathf.Lerp(model1FaceAnim.GetBlendShapeWeight(1), 0, faceAnimLerpSpeed * Time.deltaTime));

            if (model1FaceAnim.GetBlendShapeWeight(1) < 5 && model1FaceAnim.GetBlendShapeWeight(0) > randAnimationPercentage - 5)
                AnimAngrySet = true;
        }

        ///////// Facial Animations End /////////

        if (!AnimTuckedEarsSet)
        {
            // Ear easing applies to model1FaceAnim only. It finishes above 95 when tucking and
            // below 5 when relaxing.
            if (playAnimTuckedEars && !AnimTuckedEarsSet)
            {
                model1FaceAnim.SetBlendShapeWeight(2, Mathf.Lerp(model1FaceAnim.GetBlendShapeWeight(2), 100, faceAnimLerpSpeed * Time.deltaTime));
                if (model1FaceAnim.GetBlendShapeWeight(2) > 95)
                    AnimTuckedEarsSet = true;
            }

            if (!playAnimTuckedEars && !AnimTuckedEarsSet)
            {
                model1FaceAnim.SetBlendShapeWeight(2, Mathf.Lerp(model1FaceAnim.GetBlendShapeWeight(2), 0, faceAnimLerpSpeed * Time.deltaTime));
                if (model1FaceAnim.GetBlendShapeWeight(2) < 5)
                    AnimTuckedEarsSet = true;
            }
        }
    }

    public void TuckEars(bool _tuckEars)
    {
        if (isHeadless)
        {
            return;
        }

        if (_tuckEars)
            playAnimTuckedEars = true;
        else
            playAnimTuckedEars = false;

        // Clearing this flag restarts ear easing in updateAnims toward the requested side.
        AnimTuckedEarsSet = false;
    }

    /// <summary>
    /// Pass in Happy, Angry or Neutral
    /// </summary>
    public void PlayFaceAnimCall(string HappyAngryNeutral, float _changeOfSeconds)
    {
        if (isHeadless)
        {
            return;
        }
        // A request made while canChangeAnim is false from an earlier call is dropped, not queued.
        if (canChangeAnim)
            StartCoroutine(PlayFaceAnim(HappyAngryNeutral, _changeOfSeconds));
    }

    IEnumerator PlayFaceAnim(string HappyAngryNeutral, float _changeOfSeconds)
    {

        // A string other than the three mood names changes no play flag, but it still rerolls the
        // strength and starts the hold.
        if (HappyAngryNeutral == "Neutral")
        {
            playAnimNeutral = true;
            playAnimHappy = false;
            playAnimAngry = false;
            AnimNeutralSet = false;
        }

        if (HappyAngryNeutral == "Happy")
        {
            playAnimNeutral = false;
            playAnimHappy = true;
            playAnimAngry = false;
            AnimHappySet = false;
        }

        if (HappyAngryNeutral == "Angry")
        {
            playAnimNeutral = false;
            playAnimHappy = false;
            playAnimAngry = true;
            AnimAngrySet = false;
        }

        timeToChangeAnim = true;
        // Integer Random.Range excludes its upper bound, so the strength is between 82 and 99.
        randAnimationPercentage = UnityEngine.Random.Range(82, 100);
        canChangeAnim = false;

        yield return new WaitForSeconds(_changeOfSeconds);

        // Once _changeOfSeconds has passed, new requests are accepted again and neutral is
        // requested. Each mood therefore holds for about that time.
        canChangeAnim = true;

        playAnimNeutral = true;
        playAnimHappy = false;
        playAnimAngry = false;
        AnimNeutralSet = false;
    }
}
