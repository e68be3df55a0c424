/*
 * Turns touch drags into camera look for a player: a touch that begins on the right half of the
 * screen is tracked by finger ID, and its drag turns this body around Y and the camera around X.
 * Kicks added through Recoil sit on top of the aim and decay back toward zero, enlarging the
 * crosshair while strong. Weapons sway toward a target rotation derived from the drag.
 * Sensitivity, clip distance and image effects come from PlayerPrefs at Start, and ControlManager
 * and GameManager from the object tagged "Manager".
 */
using UnityEngine;

public class Look : MonoBehaviour
{
    public Transform playerCamera;
    public Transform playerWeapons;
    public Reticle[] reticles;
    public float swayAmount;
    public float swaySmooth;
    public float sensitivity;
    /// <summary>
    /// Aim driven by touch input only; finalRotation is what is applied, aim plus recoil.
    /// </summary>
    public Vector2 currentRotation;
    public Vector2 recoilRotation;
    public Vector2 finalRotation;

    private Vector3 cameraRotation;
    private Vector3 playerRotation;

    private Quaternion weaponsTargetRotation;

    private ControlManager control;
    private GameManager manager;
    private RectTransform crosshair;

    /// <summary>
    /// -1 means no finger is steering the look.
    /// </summary>
    private int fingerID = -1;

    void Start()
    {
        // Maps the stored value s to 9s + 1, so 0 gives 1 and 1 gives 10.
        sensitivity = 9f * PlayerPrefs.GetFloat("Look Sensitivity") + 1f;

        playerCamera.GetComponent<Camera>().farClipPlane = PlayerPrefs.GetFloat("Rendering Distance");

        // Bloom and vignette run only at quality level 5 and are switched off otherwise.
        if(PlayerPrefs.GetFloat("Graphics Quality") == 5)
        {
            playerCamera.GetComponent<UnityStandardAssets.ImageEffects.BloomOptimized>().enabled = true;
            playerCamera.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().enabled = true;
        }
        else
        {
            playerCamera.GetComponent<UnityStandardAssets.ImageEffects.BloomOptimized>().enabled = false;
            playerCamera.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().enabled = false;
        }

        control = GameObject.FindGameObjectWithTag("Manager").GetComponent<ControlManager>();

        manager = GameObject.FindGameObjectWithTag("Manager").GetComponent<GameManager>();
        if (manager != null)
        {
            crosshair = manager.crosshair.GetComponent<RectTransform>();
        }
    }
   
    void Update()
    {
        if (control != null)
        {
            if (!control.paused)
            {
                TouchControl();
            }
            else
            {
                // While paused, touches are not read and the weapons sway back to rest.
                weaponsTargetRotation = Quaternion.Euler(0, 0, 0);
            }
        }

        if (Vector2.Distance(recoilRotation, Vector2.zero) > 0.01f)
        {
            // finalRotation chases aim plus recoil quickly while the recoil itself decays more
            // slowly, so the view kicks and then settles; once recoil falls within 0.01 of zero it
            // is dropped from the applied rotation.
            finalRotation = Vector2.Lerp(finalRotation, currentRotation + recoilRotation, 100 * Time.deltaTime);
            recoilRotation = Vector2.Lerp(recoilRotation, Vector2.zero, 5 * Time.deltaTime);
        }
        else
        {
            finalRotation = currentRotation;
        }
        // The crosshair grows toward double size while recoil exceeds 0.25 and shrinks back to
        // normal size otherwise.
        if (Vector2.Distance(recoilRotation, Vector2.zero) > 0.25) {
            if (crosshair != null)
            {
                crosshair.localScale = Vector3.Lerp(crosshair.localScale, new Vector3(2,2,2), 2f * Time.deltaTime);
            }
        }
        else if (crosshair != null)
        {
            crosshair.localScale = Vector3.Lerp(crosshair.localScale, new Vector3(1, 1, 1), 2f * Time.deltaTime);
        }

        // Pitch is clamped to between -90 and 90 degrees on both vectors so neither input nor
        // recoil tips the view past vertical.
        currentRotation.x = Mathf.Clamp(currentRotation.x, -90, 90);
        finalRotation.x = Mathf.Clamp(finalRotation.x, -90, 90);
        // Pitch goes only to the camera and yaw only to this body, so the body stays upright.
        playerCamera.transform.localRotation = Quaternion.Euler(finalRotation.x, 0, 0);
        transform.localRotation = Quaternion.Euler(0, finalRotation.y, 0);


        if (playerWeapons != null)
        {
            playerWeapons.localRotation = Quaternion.Slerp(playerWeapons.localRotation, weaponsTargetRotation, swaySmooth * Time.deltaTime);
        }
    }

    public void Recoil(float factor, int axis)
    {
        if(axis == 0)
        {
            // Axis 0 lowers pitch, which raises the view; axis 1 adds yaw; any other axis value
            // does nothing.
            recoilRotation.x -= factor;
        }
        else if(axis == 1)
        {
            recoilRotation.y += factor;
        }
    }

    void TouchControl()
    {
        for(int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);

            if(touch.phase == TouchPhase.Began)
            {
                // Only touches that start on the right half claim look control, and the newest
                // such touch takes over fingerID.
                if(touch.position.x > Screen.width / 2)
                {
                    fingerID = touch.fingerId;
                    weaponsTargetRotation = Quaternion.Euler(0,0,0);

                    UpdateReticles(Vector2.zero);
                }
            }
            else if(touch.phase == TouchPhase.Moved)
            {
                if(touch.position.x > Screen.width / 2)
                {
                    if (fingerID == touch.fingerId)
                    {
                        // Dragging upward lowers pitch, so the view looks up, scaled by
                        // sensitivity and smoothed frame time.
                        currentRotation.x -= touch.deltaPosition.y * sensitivity * Time.smoothDeltaTime;
                        currentRotation.y += touch.deltaPosition.x * sensitivity * Time.smoothDeltaTime;

                        if (manager != null)
                        {
                            if(touch.deltaPosition.magnitude > 0 && !manager.paused)
                            {
                                if (!control.aiming)
                                {
                                    // Sets the quaternion's x and y components directly from the
                                    // drag as a small sway offset; the Slerp in Update moves the
                                    // weapons toward it.
                                    weaponsTargetRotation.x = touch.deltaPosition.y * swayAmount * Time.deltaTime;
                                    weaponsTargetRotation.y = -touch.deltaPosition.x * swayAmount * Time.deltaTime;

                                    UpdateReticles(Vector2.zero);
                                }
                                else
                                {
                                    // While aiming, the sway target is left unchanged and the
                                    // drag, with y inverted, goes to the reticles instead.
                                    UpdateReticles(new Vector2(touch.deltaPosition.x, -touch.deltaPosition.y));
                                }
                            }
                            else
                            {
                                weaponsTargetRotation = Quaternion.Euler(0, 0, 0);

                                UpdateReticles(Vector2.zero);
                            }
                        }
                    }
                }
                else
                {
                    // A tracked finger that drags onto the left half gives up look control and
                    // resets the sway.
                    if(fingerID == touch.fingerId)
                    {
                        fingerID = -1;
                        weaponsTargetRotation = Quaternion.Euler(0, 0, 0);

                        UpdateReticles(Vector2.zero);
                    }
                }
            }
            else if(touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
            {
                if (touch.fingerId == fingerID)
                {
                    fingerID = -1;

                    weaponsTargetRotation = Quaternion.Euler(0, 0, 0);

                    UpdateReticles(Vector2.zero);
                }
            }
        }
    }

    /// <summary>
    /// Only reticles active in the hierarchy receive the input; inactive ones keep their previous
    /// value.
    /// </summary>
    public void UpdateReticles(Vector2 input)
    {
        foreach (Reticle reticle in reticles)
        {
            if(reticle.gameObject.activeInHierarchy)
            {
                reticle.input = input;
            }
        }
    }
}
