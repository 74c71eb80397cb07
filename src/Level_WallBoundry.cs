/*
 * Pushes any rigidbody entering its trigger along this object's forward axis.
 */
using UnityEngine;

public class Level_WallBoundry : MonoBehaviour {

    void OnTriggerEnter(Collider _col) {

        // The impulse is mass × 10, so every body gains 10 m/s forward whatever its mass.
        if (_col.attachedRigidbody != null) {
            //Add Force
            _col.attachedRigidbody.AddForce(_col.attachedRigidbody.mass / 2.0f * 20.0f * this.transform.forward, ForceMode.Impulse);
        }
    }
}
