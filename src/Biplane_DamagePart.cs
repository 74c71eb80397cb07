/*
 * Turns hits on one collider of a biplane into health loss on the owning Biplane component. Each
 * hit reduces the plane's overall health and, for every part flag ticked in the inspector, the
 * matching part counter by the same amount. Whenever a reduced counter is at or below zero, the
 * Biplane is asked to re-evaluate its state through ChangeHealthCheck. Collision damage is
 * computed only on the server instance and goes through the same method as bullet damage.
 */
using UnityEngine;

public class Biplane_DamagePart : MonoBehaviour
{
    /// <summary>
    /// Awake overwrites this field, so any value set in the inspector is replaced.
    /// </summary>
    public Biplane biplaneMain;

    /// <summary>
    /// These flags select which part counters this collider drains; if several are set, one hit
    /// damages each of them in full.
    /// </summary>
    public bool isPart_WingTopL2;
    public bool isPart_WingTopL1;
    public bool isPart_WingBottomL1;
    public bool isPart_WingBottomL2;

    public bool isPart_WingTopR2;
    public bool isPart_WingTopR1;
    public bool isPart_WingBottomR1;
    public bool isPart_WingBottomR2;

    public bool isPart_Fuselage;

    public bool isPart_WingTopMid;

    public bool isPart_TailFlapL;
    public bool isPart_TailFlapR;
    public bool isPart_TailRudder;

    public bool isPart_WingRSupportBars;
    public bool isPart_WingLSupportBars;
    public bool isPart_WingMidSupportBars;

    public bool isPart_Propeller;
    public bool isPart_WheelBarBack;
    public bool isPart_WheelBarL;
    public bool isPart_WheelBarR;

    public bool isPart_FuselageBack;

    void Awake()
    {
        // GetComponentInParent checks this object itself before walking up the hierarchy.
        biplaneMain = GetComponentInParent<Biplane>();

        
    }

    /// <summary>
    /// The damage amount is subtracted as given, so callers control the scaling. ChangeHealthCheck
    /// runs on every hit while a counter stays at or below zero, not only on the hit that first
    /// crosses zero.
    /// </summary>
    public void BiplanePartTakeDamage(int _damage)
    {
        // Overall health is always reduced, even when no part flag is set.
        biplaneMain.BiplaneHealth -= _damage;
        if (biplaneMain.BiplaneHealth <= 0)
        {
            biplaneMain.ChangeHealthCheck();
        }



        // Example: with BiplaneHealth 100 and health_WingTopL1 30, a 40 damage hit on a top-left
        // wing collider drops overall health to 60 and the wing to -10, so ChangeHealthCheck runs
        // once, for the wing.
        if (isPart_WingTopL1)
        {
            biplaneMain.health_WingTopL1 -= _damage;
            if (biplaneMain.health_WingTopL1 <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }

        if (isPart_WingTopL2)
        {
            biplaneMain.health_WingTopL2 -= _damage;
            if (biplaneMain.health_WingTopL2 <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }

        if (isPart_WingBottomL1)
        {
            biplaneMain.health_WingBottomL1 -= _damage;
            if (biplaneMain.health_WingBottomL1 <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }

        if (isPart_WingBottomL2)
        {
            biplaneMain.health_WingBottomL2 -= _damage;
            if (biplaneMain.health_WingBottomL2 <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }

        if (isPart_WingTopR2)
        {
            biplaneMain.health_WingTopR2 -= _damage;
            if (biplaneMain.health_WingTopR2 <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }

        if (isPart_WingTopR1)
        {
            biplaneMain.health_WingTopR1 -= _damage;
            if (biplaneMain.health_WingTopR1 <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }

        if (isPart_WingBottomR1)
        {
            biplaneMain.health_WingBottomR1 -= _damage;
            if (biplaneMain.health_WingBottomR1 <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }

        if (isPart_WingBottomR2)
        {
            biplaneMain.health_WingBottomR2 -= _damage;
            if (biplaneMain.health_WingBottomR2 <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }

        if (isPart_WingTopMid)
        {
            biplaneMain.health_WingTopMid -= _damage;
            if (biplaneMain.health_WingTopMid <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }

        if (isPart_TailFlapL)
        {
            biplaneMain.health_TailFlapL -= _damage;
            if (biplaneMain.health_TailFlapL <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }

        if (isPart_TailFlapR)
        {
            biplaneMain.health_TailFlapR -= _damage;
            if (biplaneMain.health_TailFlapR <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }

        if (isPart_TailRudder)
        {
            biplaneMain.health_TailRudder -= _damage;
            if (biplaneMain.health_TailRudder <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }

        if (isPart_Propeller)
        {
            biplaneMain.health_Propeller -= _damage;
            if (biplaneMain.health_Propeller <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }

        if (isPart_WheelBarBack)
        {
            biplaneMain.health_WheelBarBack -= _damage;
            if (biplaneMain.health_WheelBarBack <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }

        if (isPart_WheelBarL)
        {
            biplaneMain.health_WheelBarL -= _damage;
            if (biplaneMain.health_WheelBarL <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }

        if (isPart_WheelBarR)
        {
            biplaneMain.health_WheelBarR -= _damage;
            if (biplaneMain.health_WheelBarR <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }

        if (isPart_FuselageBack)
        {
            biplaneMain.health_FuselageBack -= _damage;
            if (biplaneMain.health_FuselageBack <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }

        if (isPart_WingRSupportBars)
        {
            biplaneMain.health_WingRSupportBars -= _damage;
            if (biplaneMain.health_WingRSupportBars <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }

        if (isPart_WingLSupportBars)
        {
            biplaneMain.health_WingLSupportBars -= _damage;
            if (biplaneMain.health_WingLSupportBars <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }

        if (isPart_WingMidSupportBars)
        {
            biplaneMain.health_WingTopMid -= _damage;
            if (biplaneMain.health_WingTopMid <= 0)
            {
                biplaneMain.ChangeHealthCheck();
            }
        }




    }


    private void OnCollisionEnter(Collision col)
    {
        // Only the server instance applies collision damage; clients skip this method entirely.
        if (biplaneMain.GetComponent<Biplane>().isServer)
        {
            // The product of relative speed and impulse must exceed 3000 before any damage is
            // dealt, so light bumps and scrapes are ignored.
            if (col.relativeVelocity.magnitude * col.impulse.magnitude > 3000)
            {
                // Relative speed 20 and impulse 200 give 4000, which is above the threshold, and
                // 4000 / 80 = 50 damage; the smallest qualifying hit deals about 38.
                BiplanePartTakeDamage(Mathf.RoundToInt(col.relativeVelocity.magnitude * col.impulse.magnitude / 80));
            }
        }
    }

}
