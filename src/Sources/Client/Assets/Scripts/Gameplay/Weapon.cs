/*
 * Drives one equipped gun each frame. Update blends the gun toward its aim or rest pose, field of
 * view and look sensitivity according to ControlManager.aiming, fires when the action input passes
 * the gating checks, and starts Reload once the magazine is empty. Each shot is a raycast with
 * random spread that spawns a tracer, pushes rigidbodies, and either damages a Bot with
 * hit-location multipliers or leaves a decal chosen by tag. NextShoot holds canShoot false between
 * shots, and the shooting and reloading flags are read by WeaponsManager to block weapon changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Weapon : MonoBehaviour {

	/// <summary>
	/// semiAutomatic needs the action released between shots; shotgun fires eight rays for one
	/// round and refires while held.
	/// </summary>
	public enum weaponType {automatic, semiAutomatic, shotgun};
	public weaponType type;

	public float range;
	/// <summary>
	/// Seconds canShoot stays false after each shot.
	/// </summary>
	public float rateOfFire;

	public int damage;
	public int force;

	public AudioClip shotSound;
	public AudioClip silencedShotSound;
	public LayerMask layer;
	public GameObject bulletHole;
	public GameObject dirtBulletHole;
	public GameObject concreteBulletHole;
	public GameObject metalBulletHole;
	public GameObject blood;
	/// <summary>
	/// y is the vertical kick and x the bound of a random horizontal kick; aiming halves both.
	/// </summary>
	public Vector2 recoil;
	public float spread;
	public int magazineSize;
	public int currentMagazine;
	/// <summary>
	/// Reserve rounds outside the magazine.
	/// </summary>
	public int totalBullets;
	public float reloadTime;
	public AudioClip reloadSound;

	/// <summary>
	/// Distance child 0 is pushed back along local -z on each shot.
	/// </summary>
	public float recoilFactor;

	public MeshRenderer muzzleFlash;
	public Transform weapon;
	public Vector3 aimPosition;
	public Vector3 attachmentsAimPosition;
	/// <summary>
	/// Subtracted from the camera's starting field of view while aiming.
	/// </summary>
	public float aimFovFactor;
	public float aimDamping;

	public Animator weaponAnimator;

	public GameObject bulletTracer;

	/// <summary>
	/// Divisor for look sensitivity while aiming: with sensitivity 4 and factor 2, aiming gives 2
	/// and aiming through a sight 1.
	/// </summary>
	public float sensitivityFactor;

	public GameObject silencer;
	public GameObject acogSight;
	public GameObject scopeSight;
	public GameObject redDotSight;

	private bool canShoot;
	/// <summary>
	/// Set after each non-shotgun shot and cleared in Update once the action is released.
	/// </summary>
	private bool triggerPulled;
	private RaycastHit hit;
	/// <summary>
	/// True while the action is held and the magazine has a round, even between shots.
	/// </summary>
	public bool shooting;

	public bool reloading;

	private Vector2 currentRecoil;
	private Vector2 aimRecoil;

	private Camera weaponCamera;
	private float defaultFov;

	public bool attachments;

	private GameManager manager;

	private ControlManager control;

	private float defaultSensitivity;

	private float aimingSensitivity;
	private float attachmentsAimingSensitivity;

	void Awake () {

		// Awake runs before OnEnable and Start, so ZPlayerPrefs is set up before Shot reads and
		// writes the kill and headshot counters.
		ZPlayerPrefs.Initialize ("YOUR_PREFS_PASSWORD", "YOUR_PREFS_SALT");

	}

	// Use this for initialization
	void Start () {

		canShoot = true;
		reloading = false;
		shooting = false;

		manager = GameObject.FindGameObjectWithTag ("Manager").GetComponent<GameManager> ();

		control = GameObject.FindGameObjectWithTag ("Manager").GetComponent<ControlManager> ();

		weaponCamera = transform.root.GetComponent<Player> ().weaponCamera.GetComponent<Camera>();

		defaultFov = weaponCamera.fieldOfView;

		// Start runs once, before the first Update after activation, so a magazine count written
		// by WeaponsManager before then is replaced by a full magazine; later activations go
		// through OnEnable only and keep it.
		currentMagazine = magazineSize;

		currentRecoil = recoil;

		aimRecoil = recoil / 2;

		defaultSensitivity = transform.root.GetComponent<Look> ().sensitivity;

		aimingSensitivity = defaultSensitivity / sensitivityFactor;

		attachmentsAimingSensitivity = aimingSensitivity / 2;

		control.aiming = false;

		if (attachments) {

			manager.ShowAttachmentsButton ();

		} else {

			manager.HideAttachmentsButton ();

		}

		StartCoroutine (Deploy ());

	}

	/// <summary>
	/// Runs on every activation, including each slot change in WeaponsManager, so aiming is reset,
	/// the attachments button refreshed and the deploy animation replayed.
	/// </summary>
	void OnEnable () {

		canShoot = true;
		reloading = false;

		manager = GameObject.FindGameObjectWithTag ("Manager").GetComponent<GameManager> ();

		control = GameObject.FindGameObjectWithTag ("Manager").GetComponent<ControlManager> ();

		control.aiming = false;

		if (attachments) {

			manager.ShowAttachmentsButton ();



		} else {

			manager.HideAttachmentsButton ();

		}

		StartCoroutine (Deploy ());

	}

	/// <summary>
	/// Holds the Deploy animator flag for half a second.
	/// </summary>
	IEnumerator Deploy () {

		weaponAnimator.SetBool ("Deploy", true);

		yield return new WaitForSeconds (0.5f);

		weaponAnimator.SetBool ("Deploy", false);

	}

	// Update is called once per frame
	void Update () {

		if (control.aiming) {

			if (attachments) {

				// Any one of the three sights selects the attachments aim pose and the lower
				// sensitivity.
				if (acogSight.activeInHierarchy || redDotSight.activeInHierarchy || scopeSight.activeInHierarchy) {

					weapon.localPosition = Vector3.Lerp (weapon.localPosition, attachmentsAimPosition, aimDamping * Time.deltaTime);

					transform.root.GetComponent<Look> ().sensitivity = attachmentsAimingSensitivity;

				} else {

					weapon.localPosition = Vector3.Lerp (weapon.localPosition, aimPosition, aimDamping * Time.deltaTime);

					transform.root.GetComponent<Look> ().sensitivity = aimingSensitivity;

				}

			} else {

				weapon.localPosition = Vector3.Lerp (weapon.localPosition, aimPosition, aimDamping * Time.deltaTime);

				transform.root.GetComponent<Look> ().sensitivity = aimingSensitivity;

			}

			// Lerp with aimDamping * deltaTime closes that fraction of the gap each frame:
			// aimDamping 10 at 60 fps moves about 17% of the way.
			weaponCamera.fieldOfView = Mathf.Lerp (weaponCamera.fieldOfView, defaultFov - aimFovFactor, aimDamping * Time.deltaTime);

			currentRecoil = aimRecoil;

		} else {

			weapon.localPosition = Vector3.Lerp (weapon.localPosition, Vector3.zero, aimDamping * Time.deltaTime);

			weaponCamera.fieldOfView = Mathf.Lerp (weaponCamera.fieldOfView, defaultFov, aimDamping * Time.deltaTime);

			transform.root.GetComponent<Look> ().sensitivity = defaultSensitivity;

			currentRecoil = recoil;

		}

		// Clears the latch once the action is released, so a semi-automatic fires again only on a
		// fresh press.
		triggerPulled &= control.actionPressed;

		// Firing needs the input, the NextShoot delay to have passed and a loaded round; the latch
		// only matters for semiAutomatic.
		if (control.actionPressed && canShoot == true && currentMagazine >= 1 && (type != weaponType.semiAutomatic || !triggerPulled)) {

			if (type != weaponType.shotgun) {
				
				Shot ();

				StartCoroutine (NextShoot ());

				transform.root.GetComponent<Look> ().Recoil (currentRecoil.y, 0);
				// Recoil receives recoil.y with 0 and a random value within ±recoil.x with 1,
				// using the halved values while aiming.
				transform.root.GetComponent<Look> ().Recoil (Random.Range (-currentRecoil.x, currentRecoil.x), 1);

				currentMagazine--;
				triggerPulled = true;

				// With 100 * deltaTime above 1 at ordinary frame rates, Lerp clamps and child 0
				// jumps straight to the kick position; the else branch eases it back at a rate of
				// 10.
				transform.GetChild (0).transform.localPosition = Vector3.Lerp (transform.GetChild (0).transform.localPosition, new Vector3 (0, 0, -recoilFactor), 100 * Time.deltaTime);

				muzzleFlash.enabled = true;

				muzzleFlash.transform.Rotate (0, 0, Random.Range (-180, 180));

			}

			if (type == weaponType.shotgun) {

				// Eight independent spread rays share one round, one NextShoot delay and one
				// recoil; triggerPulled is not set, so holding fires again after rateOfFire.
				for (int i = 0; i < 8; i++) {
					
					Shot ();

				}

				StartCoroutine (NextShoot ());

				transform.root.GetComponent<Look> ().Recoil (currentRecoil.y, 0);
				transform.root.GetComponent<Look> ().Recoil (Random.Range (-currentRecoil.x, currentRecoil.x), 1);

				currentMagazine--;

				transform.GetChild (0).transform.localPosition = Vector3.Lerp (transform.GetChild (0).transform.localPosition, new Vector3 (0, 0, -recoilFactor), 100 * Time.deltaTime);

				muzzleFlash.enabled = true;

				muzzleFlash.transform.Rotate (0, 0, Random.Range (-180, 180));

			}

			// The silencer is only checked when the weapon has attachments.
			if (attachments) {

				if (silencer.activeInHierarchy) {

					SilencedShotSound ();

				} else {

					LocalShotSound ();

				}

			} else {

				LocalShotSound ();

			}

		} else {

			transform.GetChild (0).transform.localPosition = Vector3.Lerp (transform.GetChild (0).transform.localPosition, Vector3.zero, 10 * Time.deltaTime);

			muzzleFlash.enabled = false;

		}

		if (control.actionPressed && currentMagazine >= 1) {

			shooting = true;

		} else {

			shooting = false;

		}

		// Reload sets reloading at once, so this starts it only once per empty magazine, and not
		// at all with no reserve.
		if (currentMagazine <= 0 && reloading == false && totalBullets >= 1) {

			StartCoroutine (Reload ());
		
		}

	}

	/// <summary>
	/// Spread is added to each component of the forward vector, so with forward (0,0,1) and spread
	/// 0.05 every axis is offset by up to ±0.05.
	/// </summary>
	void Shot () {

		Vector3 direction = transform.forward;

		direction.x = direction.x + Random.Range (-spread, spread);
		direction.y = direction.y + Random.Range (-spread, spread);
		direction.z = direction.z + Random.Range (-spread, spread);

		if (Physics.Raycast(transform.position, direction, out hit, range, layer)) {

			ShotTracer (hit.point);

			if (hit.transform.GetComponent<Rigidbody>()) {

				// The impulse has size force times the length of the spread direction.
				hit.transform.GetComponent<Rigidbody> ().AddForce (direction * force, ForceMode.Impulse);

			}

			// A root tagged Player is treated as a Bot, so that root needs a Bot component.
			if (hit.transform.root.tag == "Player") {

				Bot bot = hit.transform.root.GetComponent<Bot> ();

				Blood (hit.point, Quaternion.FromToRotation (Vector3.up, hit.normal));

				manager.StartCoroutine (manager.ShowHitMarker ());

				// Hits on a bot with no health left still show blood and the hit marker but deal
				// no damage.
				if (bot.health > 0) {

					int damageFinal = 0;

					string part = hit.transform.name;

					// Head damage by armor, for damage 30: heavy helmet 30, helmet 36, none 60.
					if (hit.transform.name == "Head") {

						if (bot.heavyHelmet.activeInHierarchy) {

							damageFinal = damage;

						} else if (bot.helmet.activeInHierarchy) {

							damageFinal = (int)(damage * 1.2f);

						} else {

							damageFinal = damage * 2;

						}


						manager.StartCoroutine (manager.HitPlayerHeadshotSound ());

						ZPlayerPrefs.SetInt ("Headshots", ZPlayerPrefs.GetInt ("Headshots") + 1);

						ZPlayerPrefs.Save ();


					} else if (hit.transform.name == "Spine" || hit.transform.name == "Middle Spine") {

						// Body damage for damage 30: heavy plate 15, plate (int)(30 / 1.2) = 25,
						// none 30; any other part takes damage / 2 with integer division, so 25
						// gives 12.
						if (bot.heavyChestPlate.activeInHierarchy) {

							damageFinal = damage / 2;

						} else if (bot.chestPlate.activeInHierarchy) {

							damageFinal = (int)(damage / 1.2f);

						} else {

							damageFinal = damage;

						}

						manager.StartCoroutine (manager.HitPlayerSound ());

					} else {

						damageFinal = damage / 2;

						manager.StartCoroutine (manager.HitPlayerSound ());

					}

					// The kill is counted from the damage about to be dealt, before Bot.Damage
					// applies it.
					if (bot.health <= damageFinal) {

						manager.playersKilled++;

						manager.ShowKillFeed (bot.username);

						ZPlayerPrefs.SetInt ("Players Killed", ZPlayerPrefs.GetInt ("Players Killed") + 1);

						ZPlayerPrefs.Save ();
					}

					hit.transform.root.GetComponent<Bot> ().Damage (damageFinal, part, direction, force);

				}

			} else if (hit.transform.tag == "Terrain") {

				// Non-player hits pick a decal by the hit object's own tag, falling back to the
				// generic bullet hole.
				DirtBulletHole (hit.point, Quaternion.FromToRotation (Vector3.up, hit.normal));

			} else if (hit.transform.tag == "Concrete") {

				ConcreteBulletHole (hit.point, Quaternion.FromToRotation (Vector3.up, hit.normal));

			} else if (hit.transform.tag == "Metal") {

				MetalBulletHole (hit.point, Quaternion.FromToRotation (Vector3.up, hit.normal));
			
			} else {

				BulletHole (hit.point, Quaternion.FromToRotation (Vector3.up, hit.normal));

			}

		} else {

			// On a miss the tracer aims at the position plus direction times range.
			ShotTracer (transform.position + direction * range);

		}

	}

	void LocalShotSound () {

		AudioSource source = GetComponent<AudioSource> ();

		source.clip = shotSound;

		// Pitch is randomized between 0.8 and 1.0 and the clip is audible up to 300 units; the
		// silenced version caps at 50.
		source.pitch = Random.Range (0.8f, 1.0f);

		source.minDistance = 1;

		source.maxDistance = 300;

		source.Play ();

	}

	void SilencedShotSound () {

		AudioSource source = GetComponent<AudioSource> ();

		source.clip = silencedShotSound;

		source.pitch = Random.Range (0.8f, 1.0f);

		source.minDistance = 1;

		source.maxDistance = 50;

		source.Play ();

	}

	void ShotTracer (Vector3 direction) {

		GameObject tracer = Instantiate (bulletTracer, muzzleFlash.transform.position, muzzleFlash.transform.rotation);

		tracer.GetComponent<BulletTracer> ().direction = direction;

	}

	void ReloadSound () {

		AudioSource source = GetComponent<AudioSource> ();

		source.clip = reloadSound;

		// Pitch is not reset, so the reload plays at the pitch of the last shot.
		source.minDistance = 1;
		source.maxDistance = 10;

		source.Play ();

	}

	void BulletHole (Vector3 position, Quaternion rotation) {

		GameObject hole = Instantiate (bulletHole, position, rotation);
	
		// FromToRotation turns the decal's up axis onto the surface normal, so the random y spin
		// turns it about the normal; decals last 5 seconds and blood 1.
		hole.transform.localScale *= Random.Range (0.8f, 1.2f);

		hole.transform.Rotate (0, Random.Range (-180, 180), 0);

		Destroy (hole, 5);
	}

	void DirtBulletHole (Vector3 position, Quaternion rotation) {

		GameObject hole = Instantiate (dirtBulletHole, position, rotation);

		hole.transform.localScale *= Random.Range (1.0f, 2.0f);

		hole.transform.Rotate (0, Random.Range (-180, 180), 0);

		Destroy (hole, 5);
	}

	void ConcreteBulletHole (Vector3 position, Quaternion rotation) {

		GameObject hole = Instantiate (concreteBulletHole, position, rotation);

		hole.transform.localScale *= Random.Range (1.0f, 2.0f);

		hole.transform.Rotate (0, Random.Range (-180, 180), 0);

		Destroy (hole, 5);
	}

	void MetalBulletHole (Vector3 position, Quaternion rotation) {

		GameObject hole = Instantiate (metalBulletHole, position, rotation);

		hole.transform.localScale *= Random.Range (0.8f, 1.2f);

		hole.transform.Rotate (0, Random.Range (-180, 180), 0);

		Destroy (hole, 5);
	}

	void Blood (Vector3 position, Quaternion rotation) {

		GameObject bloodClone = Instantiate (blood, position, rotation);

		Destroy (bloodClone, 1);
	}

	IEnumerator NextShoot () {

		// Held false for rateOfFire seconds; Reload also sets it back to true when it ends.
		canShoot = false;

		yield return new WaitForSeconds (rateOfFire);

		canShoot = true;

	}

	/// <summary>
	/// The three sights toggle and are mutually exclusive, the silencer toggles on its own, and any
	/// other name does nothing.
	/// </summary>
	public void Attachment (string attachmentName) {

		if (attachmentName == "Acog") {

			if (acogSight.activeInHierarchy) {

				acogSight.SetActive (false);

			} else {

				acogSight.SetActive (true);

				scopeSight.SetActive (false);
				redDotSight.SetActive (false);

			}

		}

		if (attachmentName == "Scope") {

			if (scopeSight.activeInHierarchy) {

				scopeSight.SetActive (false);

			} else {

				acogSight.SetActive (false);

				scopeSight.SetActive (true);

				redDotSight.SetActive (false);

			}

		}

		if (attachmentName == "Red Dot") {

			if (redDotSight.activeInHierarchy) {

				redDotSight.SetActive (false);

			} else {

				acogSight.SetActive (false);

				scopeSight.SetActive (false);

				redDotSight.SetActive (true);

			}

		}


		if (attachmentName == "Silencer") {

			if (silencer.activeInHierarchy) {

				silencer.SetActive (false);

			} else {

				silencer.SetActive (true);

			}

		}

	}

	public IEnumerator Reload() {

		reloading = true;

		weaponAnimator.SetBool ("Reload", true);

		// Loaded rounds go back to the reserve first, so the refill below splits the combined
		// total.
		totalBullets = totalBullets + currentMagazine;

		currentMagazine = 0;

		// When reloadTime is at least 0.6, the two waits total reloadTime, with the sound 0.6
		// seconds in.
		yield return new WaitForSeconds (0.6f);

		ReloadSound ();

		yield return new WaitForSeconds (reloadTime - 0.6f);

		reloading = false;

		canShoot = true;

		weaponAnimator.SetBool ("Reload", false);

		// With magazineSize 30, 5 loaded and 40 in reserve, the reserve becomes 45 and ends at 15
		// with a full magazine; with 20 in total the magazine takes 20 and the reserve drops to 0.
		if (totalBullets < magazineSize) {

			currentMagazine = totalBullets;

			totalBullets = 0;

		} else {

			currentMagazine = magazineSize;

			totalBullets -= magazineSize;

		}

	}

}
