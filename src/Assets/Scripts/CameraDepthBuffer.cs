/*
 * Sets the attached Camera, which must exist, to render a depth texture that shaders can sample.
 */
using UnityEngine;

public class CameraDepthBuffer : MonoBehaviour {

    void Start() {
        GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
    }
}
