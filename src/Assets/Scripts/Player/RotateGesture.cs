/*
 * Turns this object around its vertical axis while a single finger drags, opposite to the
 * horizontal swipe, by 8 times the swipe delta scaled by the frame time.
 */
using UnityEngine;

public class RotateGesture : MonoBehaviour
{
	void Start ()
	{
	
	}
	
	void Update ()
	{
		if (Input.touchCount == 1)
		{
			Touch touch = Input.GetTouch(0);
			if (touch.phase == TouchPhase.Moved)
			{
				float rotationDirection = touch.deltaPosition.x;
				transform.Rotate(0f, -rotationDirection * Time.deltaTime * 8.0f, 0f);
			}
		}
	}
}
