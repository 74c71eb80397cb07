/*
 * Plays an explosion by morphing a skinned mesh through three blend shapes in turn, then hides the
 * mesh. Phase 1 raises shape 0 to 100. Phase 2 shifts weight from shape 0 into shape 1 until shape
 * 1 reaches 95. Phase 3 shifts weight from shape 1 into shape 2 until shape 2 reaches 95. Each
 * phase sets the next flag before that flag is checked, so a handoff and the start of the next
 * phase happen in the same frame.
 */
using UnityEngine;

public class ExplosionFXMidSized : MonoBehaviour
{
    public SkinnedMeshRenderer SMR;
    private bool phase2;
    private bool phase3;
    private bool phase1 = true;
    /// <summary>
    /// In blend-shape weight per second; at 1300, shape 0 climbs from 0 to 100 in about 0.077 s.
    /// </summary>
    private float morphSpeed = 1300f;

    private void Awake()
    {
        transform.localScale = transform.localScale * 1.5f;
    }

    private void Update()
    {
        if (phase1)
        {
            if (SMR.GetBlendShapeWeight(0) < 100f)
            {
                SMR.SetBlendShapeWeight(0, SMR.GetBlendShapeWeight(0) + morphSpeed * Time.deltaTime);
            }
            else
            {
                phase1 = false;
                phase2 = true;
            }
        }
        if (phase2)
        {
            // Phase 2 fills shape 1 while draining shape 0, both at half speed, so it takes about
            // twice as long as phase 1.
            if (SMR.GetBlendShapeWeight(1) < 95f)
            {
                SMR.SetBlendShapeWeight(0, SMR.GetBlendShapeWeight(0) - (morphSpeed * Time.deltaTime) / 2);
                SMR.SetBlendShapeWeight(1, SMR.GetBlendShapeWeight(1) + (morphSpeed * Time.deltaTime) / 2);
            }
            else
            {
                phase2 = false;
                phase3 = true;
            }
        }
        if (phase3)
        {
            if (SMR.GetBlendShapeWeight(2) < 95f)
            {
                // Back to full speed here, so bringing shape 2 to 95 takes about 95 / 1300 ≈ 0.073
                // s.
                SMR.SetBlendShapeWeight(1, SMR.GetBlendShapeWeight(1) - morphSpeed * Time.deltaTime);
                SMR.SetBlendShapeWeight(2, SMR.GetBlendShapeWeight(2) + morphSpeed * Time.deltaTime);
            }
            else
            {
                SMR.gameObject.SetActive(false);
            }
        }
    }
}
