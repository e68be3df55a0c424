/*
 * Animates a reticle through a material's decal texture offset and color. While the ControlManager
 * reports aiming, the offset shifts with input scaled by factor and the color fades toward white;
 * otherwise the offset eases back to defaultOffset and the color fades toward black. Target
 * offsets are clamped to offsetLimit, whose x is the minimum and y the maximum for both axes.
 */
using UnityEngine;

public class Reticle : MonoBehaviour
{
	public Vector2 input;
	public Material reticleMaterial;
	public float defaultOffset;
	public Vector2 offsetLimit;
	public float factor;
	public float damping;
	private Vector2 targetOffset;
	private ControlManager control;
	
	void Start ()
	{
		control = GameObject.FindGameObjectWithTag("Manager").GetComponent<ControlManager>();
	}
	
	void Update ()
	{
		if (control.aiming)
		{
			// X moves opposite to input.x, and Y moves with input.y.
			targetOffset = new Vector2(defaultOffset - input.x * factor, defaultOffset + input.y * factor);
			// The color fades at twice the rate used for the offset.
			reticleMaterial.SetColor("_Color", Color.Lerp(reticleMaterial.GetColor("_Color"), Color.white, Time.deltaTime * (damping * 2)));
		}
		else
		{
			targetOffset = new Vector2(defaultOffset, defaultOffset);
			reticleMaterial.SetColor("_Color", Color.Lerp(reticleMaterial.GetColor("_Color"), Color.black, Time.deltaTime * (damping * 2)));
		}
		targetOffset.x = Mathf.Clamp(targetOffset.x, offsetLimit.x, offsetLimit.y);
		targetOffset.y = Mathf.Clamp(targetOffset.y, offsetLimit.x, offsetLimit.y);
		reticleMaterial.SetTextureOffset("_DecalTex", Vector2.Lerp(reticleMaterial.GetTextureOffset("_DecalTex"), targetOffset, Time.deltaTime * damping));
	}
}
