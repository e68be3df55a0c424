/*
 * Plays footstep clips while the CharacterController moves on the ground and the player is not
 * crouching. The `step` flag and the NextStep coroutine space steps by walkRate, or by runRate
 * while ControlManager.runPressed is set. Footstep casts a ray down to choose a clip. On a
 * "Terrain" surface, the dominant texture index decides: 2 or 3 gives concrete, and anything else
 * gives grass. Every other surface gives concrete.
 */
using System.Collections;
using UnityEngine;

public class Footsteps : MonoBehaviour {

    public AudioClip[] grassSteps;
    public AudioClip[] concreteSteps;

    public float walkRate;
    public float runRate;

    private float currentRate;

    private bool step;

    private CharacterController controller;
    private ControlManager control;

    void Start() {
        currentRate = walkRate;
        step = true;

        controller = GetComponent<CharacterController>();
        // Throws if no object is tagged "Manager"; `control` supplies the run and crouch flags.
        control = GameObject.FindGameObjectWithTag("Manager").GetComponent<ControlManager>();
    }

    void Update() {
        if (control.runPressed) {
            currentRate = runRate;
        } else {
            currentRate = walkRate;
        }
        if (controller.velocity.magnitude > 0 && controller.isGrounded && !control.crouching && step) {
            Footstep();
            // The wait is read when NextStep starts, so switching between walking and running only
            // changes the spacing of the next step.
            StartCoroutine(NextStep());
        }
    }

    IEnumerator NextStep() {
        step = false;
        yield return new WaitForSeconds(currentRate);
        step = true;
    }

    private void Footstep() {
        AudioSource audioSource = GetComponent<AudioSource>();
        
        RaycastHit hit;
        
        // If the downward ray hits nothing, the clip from the last step is played again.
        if (Physics.Raycast(transform.position, Vector3.down, out hit)) {
            if (hit.transform.tag == "Terrain") {
                int main = TerrainSurface.GetMainTexture(transform.position);
                if (main == 2 || main == 3) {
                    audioSource.clip = concreteSteps[Random.Range(0, concreteSteps.Length)];
                } else {
                    audioSource.clip = grassSteps[Random.Range(0, grassSteps.Length)];
                }
            } else {
                audioSource.clip = concreteSteps[Random.Range(0, concreteSteps.Length)];
            }
        }

        audioSource.volume = 0.4f;
        audioSource.minDistance = 1;
        audioSource.maxDistance = 16;
        audioSource.Play();
    }
}
