/*
 * Sets a 60 frame-per-second target and shows the current frame rate, computed as one over the
 * last frame time, in the top left corner.
 */
using UnityEngine;

public class Status : MonoBehaviour
{
	void Start ()
	{
		Application.targetFrameRate = 60;
	}
	
	void Update ()
	{
		
	}
	
	void OnGUI ()
	{
		GUI.Label(new Rect(0f, 0f, 100f, 100f), ((int)(1f / Time.deltaTime)).ToString());
	}
}
