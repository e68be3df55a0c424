/*
 * Scales the current screen resolution by the saved Resolution Scale percentage and applies it in
 * full screen: 1920 by 1080 at 75 becomes 1440 by 810.
 */
using UnityEngine;
using ZP;

public class ScreenResolutionManager : MonoBehaviour {

	// Use this for initialization
	void Start ()
	{
		Vector2 resolution = new Vector2(Screen.currentResolution.width, Screen.currentResolution.height);
		float resolutionScale = PlayerPrefs.GetFloat("Resolution Scale") / 100;
		Screen.SetResolution((int)(resolution.x * resolutionScale), (int)(resolution.y * resolutionScale), true);
	}
}
