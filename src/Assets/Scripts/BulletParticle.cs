/*
 * When spawned, an impact effect removes itself if it is more than 50 units from the local player.
 * Otherwise it plays one sound. Random.value above 0.36 gives the snap clip, about 64% of the
 * time, heard up to 20 units with pitch 0.8 to 1.2. Otherwise it plays the impact clip, heard up
 * to 10 units with pitch 0.8 to 1.0.
 */
using UnityEngine;

public class BulletParticle : MonoBehaviour {

    public AudioClip bulletImpactSound;
    public AudioClip bulletSnapSound;

    private GameManager manager;

    void Start() {
        manager = GameObject.FindGameObjectWithTag("Manager").GetComponent<GameManager>();

        if (Vector3.Distance(manager.localPlayer.transform.position, transform.position) > 50) {
            // Needs the "Manager" tag and a localPlayer to measure distance; a distant effect is
            // destroyed before any sound plays.
            Destroy(gameObject);
        } else {
            if (Random.value > 0.36f) {
                SnapSound();
            } else {
                ImpactSound();
            }
        }
    }

    void Update() {}

    private void ImpactSound() {
        AudioSource audioSource = GetComponent<AudioSource>();

        audioSource.clip = bulletImpactSound;
        audioSource.minDistance = 1;
        audioSource.maxDistance = 10;
        audioSource.pitch = Random.Range(0.8f, 1.0f);

        audioSource.Play();
    }

    private void SnapSound() {
        AudioSource audioSource = GetComponent<AudioSource>();
        
        audioSource.clip = bulletSnapSound;
        audioSource.minDistance = 1;
        audioSource.maxDistance = 20;
        audioSource.pitch = Random.Range(0.8f, 1.2f);

        audioSource.Play();
    }
}
