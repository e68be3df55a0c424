/*
 * Shows a parachute model on spawn and hides it once the CharacterController touches the ground,
 * setting landed, which Movement reads to choose between parachute and ground speed and gravity.
 * While descending it loops the parachute sound and shows the arms; after landing it stops looping
 * and hides the arms.
 */
using UnityEngine;

public class Parachute : MonoBehaviour
{
	public GameObject parachute;
	public GameObject arms;
	public AudioClip parachuteSound;
	public bool landed;
	private CharacterController controller;
	
	void Start ()
	{
		controller = GetComponent<CharacterController>();
		landed = false;
		OpenParachute();
	}
	
	void Update ()
	{
		// Only Start sets landed to false, so it stays true after the first grounded frame.
		if (controller.isGrounded)
		{
			CloseParachute();
			landed = true;
		}
		if (!landed && parachuteSound != null)
		{
			AudioSource source = GetComponent<AudioSource>();
			source.clip = parachuteSound;
			source.volume = 1.0f;
			source.loop = true;
			if (!source.isPlaying)
			{
				source.Play();
			}
			if (arms != null)
			{
				arms.SetActive(true);
			}
		}
		else if (parachuteSound != null)
		{
			AudioSource source = GetComponent<AudioSource>();
			source.loop = false;
			if (arms != null)
			{
				arms.SetActive(false);
			}
		}
	}
	
	void OpenParachute ()
	{
		if (parachute != null)
		{
			parachute.SetActive(true);
		}
	}
	
	void CloseParachute ()
	{
		if (parachute != null)
		{
			parachute.SetActive(false);
		}
	}
}
