/*
 * Drives a bot's gun once per frame. While `shooting` is set, the `canShoot` cooldown allows it
 * and the magazine holds a round, Update does the following: it fires one ray, or eight for the
 * shotgun type. It starts a NextShoot cooldown and spends one round. It shows a randomly spun
 * muzzle flash and plays a shot sound filtered by distance. Each Shot ray pushes a hit Rigidbody,
 * then either damages another character under a root tagged "Player" or leaves a decal picked by
 * surface tag. An empty magazine starts Reload, and `reloading` stops Update from starting a
 * second one. `canShoot` is shared by Update, NextShoot, Reload and OnEnable.
 */
using System.Collections;
using UnityEngine;

public class BotWeapon : MonoBehaviour {

    public enum weaponType { automatic, semiAutomatic, shotgun }

    public weaponType type;

    public float range;
    public float rateOfFire;
    /// <summary>
    /// Seconds of cooldown passed to NextShoot after each trigger pull, whether it fires one ray or
    /// eight.
    /// </summary>
    public float currentRate;

    public int damage;
    public int force;

    public AudioClip shotSound;
    
    public LayerMask layer;

    public GameObject bulletHole;
    public GameObject dirtBulletHole;
    public GameObject concreteBulletHole;
    public GameObject metalBulletHole;
    public GameObject blood;

    /// <summary>
    /// Each of x, y and z of the ray direction is shifted by a uniform value in [-spread, spread],
    /// so the direction is not normalized afterwards.
    /// </summary>
    public float spread;

    public int magazineSize;
    public int currentMagazine;
    public int totalBullets;

    public float reloadTime;
    public AudioClip reloadSound;

    public MeshRenderer muzzleFlash;
    public Animator weaponAnimator;

    public GameObject bulletTracer;
    public Transform bulletSpawn;

    public bool shooting;
    public bool reloading;

    private bool canShoot;

    /// <summary>
    /// One RaycastHit is reused by every Shot call, including all eight shotgun rays.
    /// </summary>
    private RaycastHit hit;

    private GameManager manager;

    void Start() {
        canShoot = true;
        reloading = false;
        shooting = false;

        // Throws if no object is tagged "Manager"; Shot and ShotSound both read this manager.
        manager = GameObject.FindGameObjectWithTag("Manager").GetComponent<GameManager>();
        currentMagazine = magazineSize;
    }

    /// <summary>
    /// Deactivating the object stops its coroutines, so a NextShoot or Reload cut short would leave
    /// `canShoot` false or `reloading` true; both are restored here. A magazine left at 0 by an
    /// interrupted Reload is refilled by the next automatic reload in Update.
    /// </summary>
    void OnEnable() {
        canShoot = true;
        reloading = false;
    }

    void Update() {
        if (shooting && canShoot && currentMagazine >= 1) {
            if (type != weaponType.shotgun) {
                Shot();
                StartCoroutine(NextShoot(currentRate));
                currentMagazine--;
                muzzleFlash.enabled = true;
                // Random.Range with ints excludes the max, so the flash turns by -180 to 179
                // degrees on each shot.
                muzzleFlash.transform.Rotate(0, 0, Random.Range(-180, 180));
            }
            if (type == weaponType.shotgun) {
                // Eight pellets share one round, one cooldown and one sound.
                for (int x = 0; x < 8; x++) {
                    Shot();
                }
                StartCoroutine(NextShoot(currentRate));
                currentMagazine--;
                muzzleFlash.enabled = true;
                muzzleFlash.transform.Rotate(0, 0, Random.Range(-180, 180));
            }
            ShotSound();
        } else {
            // The flash is hidden on any frame that does not fire, so it shows for a single frame
            // per shot.
            muzzleFlash.enabled = false;
        }

        // Runs in the same frame the last round is fired, so an empty gun starts reloading at
        // once.
        if (currentMagazine <= 0 && !reloading) {
            StartCoroutine(Reload());
        }
    }

    private void Shot() {
        Vector3 direction = bulletSpawn.forward;
        direction.x += Random.Range(-spread, spread);
        direction.y += Random.Range(-spread, spread);
        direction.z += Random.Range(-spread, spread);

        // The ray starts at this object's position but aims along bulletSpawn's forward, and it
        // only hits colliders on `layer` within `range`.
        if (Physics.Raycast(transform.position, direction, out hit, range, layer)) {
            ShotTracer(hit.point);

            if (hit.transform.GetComponent<Rigidbody>()) {
                hit.transform.GetComponent<Rigidbody>().AddForce(direction * force, ForceMode.Impulse);
            }

            // Comparing roots keeps a bot from damaging itself when a ray hits its own colliders.
            if (hit.transform.root.tag == "Player" && hit.transform.root.gameObject != transform.root.gameObject) {
                Bot bot = null;
                Player player = null;

                // Bot is checked before Player, so a root carrying both is treated as a bot.
                if (hit.transform.root.GetComponent<Bot>()) {
                    bot = hit.transform.root.GetComponent<Bot>();
                } else if (hit.transform.root.GetComponent<Player>()) {
                    player = hit.transform.root.GetComponent<Player>();
                }

                Blood(hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal));

                if (player != null) {
                    if (player.health > 0) {
                        // The attacker name comes from a Bot on this weapon's own root, which must
                        // exist.
                        hit.transform.root.GetComponent<Player>().Damage(damage, transform.root.GetComponent<Bot>().username);
                        manager.ShowDamageIndicator(direction);
                    }
                } else if (bot != null) {
                    if (bot.health > 0) {
                        // With damage 30: an unprotected head takes 60, a helmeted head
                        // (int)(36.0) = 36, a heavy helmet 30. The spine takes 30 bare,
                        // (int)(25.0) = 25 with a chest plate, or 15 heavy. Any other part takes
                        // 30 / 2 = 15, and integer division turns damage 25 into 12.
                        int calculatedDamage = 0;
                        string part = hit.transform.name;

                        if (hit.transform.name == "Head") {
                            if (bot.heavyHelmet.activeInHierarchy) {
                                calculatedDamage = damage;
                            } else if (bot.helmet.activeInHierarchy) {
                                calculatedDamage = (int)(damage * 1.2f);
                            } else {
                                calculatedDamage = damage * 2;
                            }
                        } else if (hit.transform.name == "Spine" || hit.transform.name == "Middle Spine") {
                            if (bot.heavyChestPlate.activeInHierarchy) {
                                calculatedDamage = damage / 2;
                            } else if (bot.chestPlate.activeInHierarchy) {
                                calculatedDamage = (int)(damage / 1.2f);
                            } else {
                                calculatedDamage = damage;
                            }
                        } else {
                            calculatedDamage = damage / 2;
                        }

                        // The hit bone's name is passed on so the bot knows which part was struck.
                        hit.transform.root.GetComponent<Bot>().Damage(calculatedDamage, part, direction, force);
                    }
                }
            } else {
                if (hit.transform.tag == "Terrain") {
                    DirtBulletHole(hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal));
                } else if (hit.transform.tag == "Concrete") {
                    ConcreteBulletHole(hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal));
                } else if (hit.transform.tag == "Metal") {
                    MetalBulletHole(hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal));
                } else {
                    BulletHole(hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal));
                }
            }
        } else {
            // On a miss, the tracer flies toward the point `range` units along the unnormalized
            // direction.
            ShotTracer(transform.position + (direction * range));
        }
    }

    private void ShotSound() {
        AudioSource audioSource = GetComponent<AudioSource>();
        AudioLowPassFilter audioFilter = GetComponent<AudioLowPassFilter>();

        audioFilter.enabled = true;

        audioSource.clip = shotSound;
        audioSource.pitch = Random.Range(0.8f, 1.0f);
        audioSource.minDistance = 1;
        audioSource.maxDistance = 250;

        // Throws if the manager has no localPlayer, since the filter depends on how far the
        // listener is.
        float distance = Vector3.Distance(manager.localPlayer.transform.position, transform.position);

        float desiredHP = 600.0f;
        float desiredLP = 6000.0f;

        audioFilter.cutoffFrequency = Mathf.Clamp(audioFilter.cutoffFrequency, desiredLP, desiredHP);

        // This maps a distance from 1 to 250 onto 0 to 1. For example, a distance of 125.5 gives
        // 0.5, and Lerp returns a cutoff of 3300 Hz. Lerp clamps t, so beyond 250 units the cutoff
        // stays at 600 Hz, and within 1 unit it stays at 6000 Hz.
        float newLPvalue = (distance - audioSource.minDistance) / (audioSource.maxDistance - audioSource.minDistance);
        audioFilter.cutoffFrequency = Mathf.Lerp(desiredLP, desiredHP, newLPvalue);

        audioSource.Play();
    }

    /// <summary>
    /// The parameter is a world-space target point; BulletTracer moves the clone toward it from the
    /// muzzle.
    /// </summary>
    private void ShotTracer(Vector3 direction) {
        GameObject tracerClone = Instantiate(bulletTracer, muzzleFlash.transform.position, muzzleFlash.transform.rotation);
        tracerClone.GetComponent<BulletTracer>().direction = direction;
    }

    private void ReloadSound() {
        AudioSource audioSource = GetComponent<AudioSource>();
        AudioLowPassFilter audioFilter = GetComponent<AudioLowPassFilter>();

        // The filter is switched off so the reload clip is not muffled by the last shot's cutoff.
        // The short 10-unit range keeps reloads local.
        audioFilter.enabled = false;

        audioSource.clip = reloadSound;
        audioSource.minDistance = 1;
        audioSource.maxDistance = 10;

        audioSource.Play();
    }

    private void BulletHole(Vector3 position, Quaternion rotation) {
        GameObject hole = Instantiate(bulletHole, position, rotation);
        hole.transform.localScale *= Random.Range(0.8f, 1.2f);
        // The rotation from FromToRotation aligns the decal's up with the surface normal, so this
        // local Y spin turns it around the normal.
        hole.transform.Rotate(0, Random.Range(-180, 180), 0);
        Destroy(hole, 5);
    }

    private void DirtBulletHole(Vector3 position, Quaternion rotation) {
        GameObject hole = Instantiate(dirtBulletHole, position, rotation);
        // Dirt and concrete decals scale 1x to 2x, while the plain and metal ones scale 0.8x to
        // 1.2x.
        hole.transform.localScale *= Random.Range(1.0f, 2.0f);
        hole.transform.Rotate(0, Random.Range(-180, 180), 0);
        Destroy(hole, 5);
    }

    private void ConcreteBulletHole(Vector3 position, Quaternion rotation) {
        GameObject hole = Instantiate(concreteBulletHole, position, rotation);
        hole.transform.localScale *= Random.Range(1.0f, 2.0f);
        hole.transform.Rotate(0, Random.Range(-180, 180), 0);
        Destroy(hole, 5);
    }

    private void MetalBulletHole(Vector3 position, Quaternion rotation) {
        GameObject hole = Instantiate(metalBulletHole, position, rotation);
        hole.transform.localScale *= Random.Range(0.8f, 1.2f);
        hole.transform.Rotate(0, Random.Range(-180, 180), 0);
        Destroy(hole, 5);
    }

	private void Blood(Vector3 position, Quaternion rotation) {
        GameObject bloodClone = Instantiate(blood, position, rotation);
        // Blood lasts 1 second, and every decal lasts 5.
        Destroy(bloodClone, 1);
    }

    IEnumerator NextShoot(float rate) {
        canShoot = false;
        yield return new WaitForSeconds(rate);
        canShoot = true;
    }

    /// <summary>
    /// Public, so it can also be started from outside. It zeroes the magazine at once, so a partly
    /// full magazine is emptied for the whole wait, then set to magazineSize; totalBullets is not
    /// read or changed.
    /// </summary>
    public IEnumerator Reload() {
        reloading = true;
        weaponAnimator.SetBool("Reload", true);

        ReloadSound();

        currentMagazine = 0;

        yield return new WaitForSeconds(reloadTime);

        reloading = false;
        // Re-arms firing even if a NextShoot cooldown was still pending when the reload began.
        canShoot = true;
        weaponAnimator.SetBool("Reload", false);

        currentMagazine = magazineSize;
    }
}
