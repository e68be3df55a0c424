/*
 * Sets this camera's far clip plane to the saved rendering distance once, at start.
 */
using UnityEngine;

public class NetworkScopeCamera : MonoBehaviour
{
	void Start ()
	{
		GetComponent<Camera>().farClipPlane = PlayerPrefs.GetFloat("Rendering Distance");
	}
	
	void Update ()
	{
	
	}
}
