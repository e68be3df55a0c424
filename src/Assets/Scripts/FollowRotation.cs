/*
 * Copies targetBone's world rotation onto bone every frame; position is not changed.
 */
using UnityEngine;

public class FollowRotation : MonoBehaviour {

    public Transform bone;
    public Transform targetBone;

    void Start() {}

    void Update() {
        bone.transform.rotation = targetBone.transform.rotation;
    }
}
