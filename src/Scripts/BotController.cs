/*
 * Drives a bot each frame through parachute descent, item gathering and combat, moving it with a
 * CharacterController and setting Animator parameters to match. While the Parachute reports not
 * landed, the bot steers toward a random point near the nearest Town. Once landed and unarmed it
 * walks to the nearest Item and collects it. Once the BotWeaponManager holds a weapon, it targets
 * the nearest other Player or, with none in sight, a point near the Gas object. The State value
 * chosen in Update sets speed, collider height and animation. Short coroutines toggle flags that
 * pace random strafing, unsticking and timed item pickup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class BotController : MonoBehaviour
{
    /// <summary>
    /// Rolled to 1–3 in Start and used only to choose lookingSpeed.
    /// </summary>
    public int skill;

    /*================= BotWeaponManager ==========================*/
    public BotWeaponManager weaponsManager;
    public BotWeapon currentWeapon;
    /*================= BotWeaponManager ==========================*/

    /*================= BotController ==========================*/

    public enum State
    {
        Idle, Walking, Running, Crouching, Jumping
    }
    public State state;
    /// <summary>
    /// Interpolation factor per second for turning both the body and the spine toward their
    /// targets.
    /// </summary>
    public float lookingSpeed;
    public float walkSpeed, crouchSpeed, runSpeed, jumpSpeed, gravity, parachuteSpeed, parachuteGravity;
    /// <summary>
    /// Symmetric bounds around the origin: x clamps world x to ±limit.x and y clamps world z to
    /// ±limit.y.
    /// </summary>
    public Vector2 limit;
    public Transform spine;
    public Animator animator;
    public LayerMask layerMask;
    /// <summary>
    /// moveDirection persists between frames, so its y keeps accumulating gravity while the bot is
    /// airborne. randomMoveDirection holds the current strafe vector used while shooting.
    /// </summary>
    private Vector3 moveDirection = Vector3.zero, randomMoveDirection = Vector3.zero;
    private float currentSpeed, currentGravity;
    private bool grounded, canDirectionIfShooting = true;
    private CharacterController controller;

    //PARACHUTE

    private Parachute parachute;

    //PARACHUTE

    //FINDING STUFF
    private GameObject[] towns, items, players;
    private GameObject closestTown, closestItem, closestPlayer;
    private Vector3 targetPosition, lookPosition;
    /// <summary>
    /// Angle in degrees between the last movement vector and lookPosition, computed at the end of
    /// Update; below 60 the bot may run instead of walk.
    /// </summary>
    private float mediumAngle;
    //FINDING STUFF

    //LOOKING\
    private Bot bot;
    //LOOKING\

    //BOOL
    private bool geared, armed, stuck, shooting, canRotateIfStuck = true;
    private Vector3 stuckRotation;
    /// <summary>
    /// Handle of the running six-second pickup timer, or null when none is running, so Update
    /// starts at most one.
    /// </summary>
    private Coroutine cantGetThisItem;
    //BOOL

    /*================= BotController ==========================*/

    /*================= START ==========================*/
    private void Start()
    {
        controller = GetComponent<CharacterController>();
        bot = GetComponent<Bot>();

        if (GetComponent<Parachute>())
        {
            parachute = GetComponent<Parachute>();
        }

        currentSpeed = walkSpeed;
        currentGravity = gravity;
        
        // Integer Random.Range excludes the maximum, so skill is 1, 2 or 3, mapping to
        // lookingSpeed 2, 3 or 4.
        skill = Random.Range(1, 4);

        if (skill == 1)
        {
            lookingSpeed = 2;
        }
        else if (skill == 2)
        {
            lookingSpeed = 3;
        }
        else if (skill == 3)
        {
            lookingSpeed = 4;
        }
        
        InvokeRepeating("IsStuck", 1, 1);


    } //START
    /*================= START ==========================*/

    /*================= UPDATE ==========================*/
    private void Update()
    {
       
        //NOT LANDED/////////////////////////////////////////////

        if (!parachute.landed)
        {
            currentSpeed = parachuteSpeed;
            currentGravity = parachuteGravity;

            // The landing target is chosen once, when closestTown is still unset.
            if (closestTown == null)
            {
                closestTown = FindClosestTown();
                Vector3 position = closestTown.transform.position;
                // Offsets are integers from -50 to 49 on each horizontal axis around the town.
                position.x += Random.Range(-50, 50);
                position.z += Random.Range(-50, 50);
                // Snaps the target's height to the ground below it.
                position.y = GetLandingHeightPosition(position);

                targetPosition = position;
            }

        }
        else
        {
            currentGravity = gravity;
        }

        //NOT LANDED/////////////////////////////////////////////

        //SPEED///////////////////////////////////////////////////

        if (grounded)
        {
            if (state == State.Idle)
            {
                currentSpeed = 0.0f;
            }
            else if (state == State.Crouching)
            {
                currentSpeed = crouchSpeed;
            }
            else if (state == State.Walking)
            {
                currentSpeed = walkSpeed;
            }
            else if (state == State.Running)
            {
                currentSpeed = runSpeed;
            }

            if (state == State.Crouching) //CONTROLLER HEIGHT FOR CROUCHING
            {
                // Shrinks the collider toward height 1 while crouching and grows it back toward 2
                // otherwise, easing at a rate of 6 per second.
                controller.height = Mathf.Lerp(controller.height, 1.0f, Time.deltaTime * 6);
            }
            else
            {
                controller.height = Mathf.Lerp(controller.height, 2.0f, Time.deltaTime * 6);
            }
        }

        //SPEED///////////////////////////////////////////////////


        //MOVEMENT
        if (grounded)
        {
            if(shooting)
            {
                // A new strafe vector is drawn only when the RandomDirection gate is open, so the
                // bot keeps one direction for 1–2 s.
                if(canDirectionIfShooting)
                {
                    StartCoroutine(RandomDirection(Random.Range(1.0f, 2.0f)));
    
                    // The -1 y component presses the bot into the ground before scaling by speed.
                    randomMoveDirection = new Vector3(Random.Range(-1.0f, 1.0f), -1, Random.Range(-1.0f, 1.0f));
                }

                moveDirection = new Vector3(transform.forward.x, -1.0f, transform.forward.z);
             
                moveDirection = randomMoveDirection;

                moveDirection *= currentSpeed;
            }
            else
            {
                moveDirection = new Vector3(transform.forward.x, -1.0f, transform.forward.z);
                moveDirection *= currentSpeed;
            }

            // Firing forces walking. Otherwise the bot runs only when its movement and aim are
            // within 60 degrees of each other.
            if(armed && currentWeapon.shooting)
            {
                state = State.Walking;
            }
            else
            {
                if (mediumAngle < 60)
                {
                    state = State.Running;
                }
                else
                {
                    state = State.Walking;
                }
            }

            // The stuck flag stops new UnStuck coroutines from starting while one is already
            // running.
            if (IsStuck() && !stuck)
            {
                StartCoroutine(UnStuck(Random.Range(1.0f, 2.0f)));
            }
        }
        else
        {
            if (!parachute.landed)
            {
                
                // Horizontal distance only: within 2 units of the landing point the bot stops
                // drifting and only falls.
                if (new Vector2(targetPosition.x - transform.position.x, targetPosition.z - transform.position.z).magnitude > 2)
                {
                    moveDirection = new Vector3(transform.forward.x, moveDirection.y, transform.forward.z);
                    moveDirection.x *= currentSpeed;
                    moveDirection.z *= currentSpeed;
                }
                else
                {
                    moveDirection = new Vector3(0, moveDirection.y, 0);
                }

            }
            else
            {
                moveDirection = new Vector3(0, moveDirection.y, 0);

                
            }

        }
        
        //MOVEMENT


        //ROTATION 
        if (!stuck)
        {
            var relativePosition = targetPosition - transform.position;
            // Flattening the offset makes the body yaw only, leaving pitch to the spine.
            relativePosition.y = 0.0f;
            var rotation = Quaternion.LookRotation(relativePosition);
            transform.rotation = Quaternion.Lerp(transform.rotation, rotation, Time.deltaTime * lookingSpeed);

            Vector3 shootingRaycastDirection;

            if (armed)
            {
                if(!PlayerOnSight())
                {
                    shootingRaycastDirection = transform.forward;
                }
                else
                {
                    shootingRaycastDirection = targetPosition - transform.position;
                }
            }
            else
            {
                shootingRaycastDirection = targetPosition - transform.position;
            }



            if (currentWeapon != null)
            {
                // With a weapon, aim is measured from the muzzle so the spine lines the bullet
                // path up with the target.
                lookPosition = targetPosition - currentWeapon.bulletSpawn.position;
            }
            else
            {
                lookPosition = targetPosition - transform.position;
            }

            var spineRotation = Quaternion.LookRotation(lookPosition);
            spine.rotation = Quaternion.Lerp(spine.rotation, spineRotation, Time.deltaTime * lookingSpeed);
        }
        else if (stuck && !shooting)
        {
            // One random yaw between -180 and 179 is chosen per stuck episode and held until
            // UnStuck reopens the gate.
            if (canRotateIfStuck)
            {
                stuckRotation = new Vector3(0, Random.Range(-180, 180), 0);
                canRotateIfStuck = false;
            }


            var relativePosition = Quaternion.Euler(stuckRotation);
            transform.rotation = Quaternion.Lerp(transform.rotation, relativePosition, Time.deltaTime * lookingSpeed);

            var position = targetPosition - transform.position;
            var rotation = Quaternion.LookRotation(position);
            spine.rotation = Quaternion.Lerp(spine.rotation, rotation, Time.deltaTime * lookingSpeed);
        }


        //ROTATION 

        if(parachute.landed && !armed && !shooting)
        {
            // Re-targets the nearest item every frame while landed, unarmed and not shooting.
            FindClosestItem();
            targetPosition = closestItem.transform.position;

            // Coming within 6 units starts the six-second timer, and moving back out cancels it.
            if (Vector3.Distance(transform.position, closestItem.transform.position) < 6)
            {
                if (cantGetThisItem == null)
                {
                    cantGetThisItem = StartCoroutine(CantGetThisItem());
                }
            }
            else if (cantGetThisItem != null)
            {
                StopCoroutine(cantGetThisItem);
                cantGetThisItem = null;
            }

            // Within 3 units the item is taken at once.
            if (Vector3.Distance(transform.position, closestItem.transform.position) < 3)
            {
                StopCoroutine(cantGetThisItem);
                cantGetThisItem = null;

                Item item = closestItem.GetComponent<Item>();

                // Gear is equipped through PickupGear, and weapons go to the weapons manager with
                // their ammo counts. Any other item type is only destroyed. In each case the next
                // nearest item becomes the target.
                if (item.itemType == Item.ItemType.Gear)
                {
                    PickupGear(item.itemName);
                    Destroy(closestItem.gameObject);

                    FindClosestItem();
                    targetPosition = closestItem.transform.position;
                }
                else
                {
                    if (item.itemType == Item.ItemType.Weapon)
                    {
                        WeaponItem weaponItem = item.GetComponent<WeaponItem>();
                        weaponsManager.AddWeapon(item.itemName, weaponItem.currentMagazine, weaponItem.totalBullets);
                        Destroy(closestItem.gameObject);

                        FindClosestItem();
                        targetPosition = closestItem.transform.position;
                    }
                    else
                    {
                        Destroy(closestItem.gameObject);

                        FindClosestItem();
                        targetPosition = closestItem.transform.position;
                    }

                }
                

                
            }

        }

        //WEAPON MANAGER


        if (weaponsManager != null)
        {
            if (weaponsManager.currentWeapon != null)
            {
                // Mirrors the weapon onto Bot so Death can drop it.
                currentWeapon = weaponsManager.currentWeapon.GetComponent<BotWeapon>();
                bot.currentWeapon = currentWeapon;

                // Full weight on animator layer 1 while a weapon is held, zero otherwise.
                animator.SetLayerWeight(1, 1);

                if (currentWeapon.shooting && currentWeapon.currentMagazine > 0)
                {
                    animator.SetBool("Shot", true);
                }
                else
                {
                    animator.SetBool("Shot", false);
                }


                // Only the manager child whose name matches the current weapon stays active.
                foreach (Transform t in weaponsManager.transform)
                {
                    if (t.name == weaponsManager.currentWeapon.name)
                    {
                        t.gameObject.SetActive(true);
                    }
                    else
                    {
                        t.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                animator.SetLayerWeight(1, 0);
            }
        }
        else
        {
            animator.SetLayerWeight(1, 0);
        }


        //WEAPON MANAGER //

        //ARMED

        if (armed)
        {
            FindClosestPlayer();
            targetPosition = closestPlayer.transform.position;

            float distance = Vector3.Distance(transform.position, closestPlayer.transform.position);
            float range = currentWeapon.range;

            // Distance bands relative to weapon range. For example, with range 100, distance 60
            // (over 50) crouches and fires at 2–4× rateOfFire, 30 (over 25) walks at 1–2×, and 20
            // runs or walks at the base rate.
            if (distance < range && PlayerOnSight())
            {
                if (distance > range / 2)
                {
                    state = State.Crouching;
                    // currentRate is re-rolled every frame the bot stays in this band.
                    currentWeapon.currentRate = Random.Range(currentWeapon.rateOfFire * 2, currentWeapon.rateOfFire * 4);
                }
                else if (distance > range / 4)
                {
                    state = State.Walking;
                    currentWeapon.currentRate = Random.Range(currentWeapon.rateOfFire, currentWeapon.rateOfFire * 2);
                }
                else
                {
                    if (mediumAngle < 60)
                    {
                        state = State.Running;
                    }
                    else
                    {
                        state = State.Walking;
                    }

                    currentWeapon.currentRate = currentWeapon.rateOfFire;
                }

                currentWeapon.shooting = true;
                shooting = true;

                FindClosestPlayer();
                targetPosition = closestPlayer.transform.position;
            }
            else
            {
                currentWeapon.shooting = false;
                shooting = false;

                // With no target in sight, the bot heads for a random point within about 25 units
                // of the Gas-tagged object, if one exists.
                GameObject gas = GameObject.FindGameObjectWithTag("Gas");

                if (gas != null)
                {
                    Debug.Log("Going to safety!");
                    Vector3 position = gas.transform.position;
                    position.x += Random.Range(-25, 25);
                    position.z += Random.Range(-25, 25);
                    targetPosition = position;
                }

            }
        }

        //ARMED

        //EQUIPPED

        if (weaponsManager.currentWeapon != null)
        {
            // armed is refreshed after the combat block, so a newly picked-up weapon takes effect
            // on the next frame.
            armed = true;
        }
        else
        {
            armed = false;
        }

        if (bot.chestPlate.activeInHierarchy || bot.helmet.activeInHierarchy || bot.heavyChestPlate.activeInHierarchy || bot.heavyHelmet.activeInHierarchy)
        {
            geared = true;
        }
        else
        {
            geared = false;
        }


        //EQUIPPED


        //LIMITS
        Vector3 clampPosition = transform.position;
        // Keeps the bot inside the play area described by limit.
        clampPosition = new Vector3(Mathf.Clamp(clampPosition.x, -limit.x, limit.x), clampPosition.y, Mathf.Clamp(clampPosition.z, -limit.y, limit.y));
        transform.position = clampPosition;
        //LIMITS

        moveDirection.y -= currentGravity * Time.deltaTime;
        // The bot counts as grounded when this frame's move collided below.
        grounded = (controller.Move(moveDirection * Time.deltaTime) & CollisionFlags.Below) != 0;


        // Stored for the run-or-walk choice on the next frame.
        mediumAngle = Vector3.Angle(moveDirection, lookPosition);

        AnimationControl();
    } //Update
    /*================= Update ==========================*/

    /*================= FindClosestTown ==========================*/
    public GameObject FindClosestTown() //FIND CLOSEST TOWN FOR THE PARACHUTE
    {
        towns = GameObject.FindGameObjectsWithTag("Town");

        GameObject closestObj = null;

        float distance = Mathf.Infinity;
        Vector3 position = transform.position;

        foreach (GameObject location in towns)
        {
            Vector3 diff = (location.transform.position - position);
            // Comparing squared distances gives the same nearest object without a square root.
            float curDistance = diff.sqrMagnitude;
            if (curDistance < distance)
            {
                closestObj = location;
                distance = curDistance;
            }
        }

        // Null when no Town-tagged object exists.
        return closestObj;
    } //FindClosestTown  
    /*================= FindClosestTown ==========================*/

    /*=============== FIND CLOSEST ITEM TO PICK UP ====================*/
    public void FindClosestItem()
    {
        items = GameObject.FindGameObjectsWithTag("Item");

        GameObject closestObj = null;

        float distance = Mathf.Infinity;
        Vector3 position = transform.position;

        foreach (GameObject location in items)
        {
            Vector3 diff = (location.transform.position - position);
            float curDistance = diff.sqrMagnitude;
            if (curDistance < distance)
            {
                closestObj = location;
                distance = curDistance;
            }
        }

        // Left null when no Item-tagged object exists.
        closestItem = closestObj;
    } //FIND CLOSEST ITEM
    /*=============== FIND CLOSEST ITEM TO PICK UP ====================*/

    /*================ FIND CLOSEST PLAYER TO SHOOT ===================*/

    public void FindClosestPlayer()
    {
        players = GameObject.FindGameObjectsWithTag("Player");

        GameObject closestObj = null;


        float distance = Mathf.Infinity;
        Vector3 position = transform.position;

        foreach (GameObject location in players)
        {
            Vector3 diff = (location.transform.position - position);
            float curDistance = diff.sqrMagnitude;
            if (curDistance < distance)
            {
                // Skips this bot's own object, since bots are also tagged Player.
                if (location != gameObject)
                {
                    closestObj = location;
                    distance = curDistance;
                }
            }
        }

        closestPlayer = closestObj;
    } //FIND CLOSEST PLAYER
    /*================ FIND CLOSEST PLAYER TO SHOOT ===================*/

    /*================ PLAYER ON SIGHT ===================*/
    public bool PlayerOnSight()
    {
        RaycastHit raycastHit;
        Vector3 raycastDirection = targetPosition - transform.position;

        // Casts toward targetPosition using the current weapon's layer mask, so a weapon must be
        // held. The result is true only if the first hit's root is tagged Player.
        if (Physics.Raycast(transform.position, raycastDirection, out raycastHit, Mathf.Infinity, currentWeapon.layer))
        {
            if (raycastHit.transform.root.tag == "Player")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    } //PLAYER ON SIGHT
    /*================ PLAYER ON SIGHT ===================*/

    /*================ IS STUCK  ===================*/
    public bool IsStuck()
    {
        RaycastHit raycastHit;
        Vector3 raycastDirection = transform.forward;

        if (Physics.Raycast(transform.position, raycastDirection, out raycastHit, 0.8f, layerMask))
        {
            // Hits on Terrain, Ignore Stuck or anything under a Player root within 0.8 units do
            // not count as being stuck.
            if (raycastHit.transform.tag != "Terrain" && raycastHit.transform.tag != "Ignore Stuck" && raycastHit.transform.root.tag != "Player")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    } //IS STUCK
    /*================ IS STUCK  ===================*/

    /*================ UN STUCK  ===================*/
    private IEnumerator UnStuck(float duration)
    {
        // Rotation toward the target is suspended for the duration while Update turns the bot to a
        // random yaw.
        stuck = true;
        yield return new WaitForSeconds(duration);
        stuck = false;

        canRotateIfStuck = true;
    } //UN STUCK
    /*================ UN STUCK  ===================*/

    /*================ CANT GET THAT ITEM  ===================*/
    private IEnumerator CantGetThisItem()
    {
        yield return new WaitForSeconds(6.0f);
        // Cleared first so Update can start a fresh timer for the next item.
        cantGetThisItem = null;

        // After six seconds the current closest item is taken regardless of distance, using the
        // same branches as a normal pickup.
        if (closestItem != null)
        {
            Item item = closestItem.GetComponent<Item>();

            if (item.itemType == Item.ItemType.Gear)
            {
                PickupGear(item.itemName);
                Destroy(closestItem.gameObject);

                FindClosestItem();
                targetPosition = closestItem.transform.position;
            }
            else
            {
                if (item.itemType == Item.ItemType.Weapon)
                {
                    WeaponItem weaponItem = item.GetComponent<WeaponItem>();
                    weaponsManager.AddWeapon(item.itemName, weaponItem.currentMagazine, weaponItem.totalBullets);
                    Destroy(closestItem.gameObject);

                    FindClosestItem();
                    targetPosition = closestItem.transform.position;
                }
                else
                {
                    Destroy(closestItem.gameObject);

                    FindClosestItem();
                    targetPosition = closestItem.transform.position;
                }
            }

            
        }
    } //CANT GET THAT ITEM
   /*================ CANT GET THAT ITEM  ===================*/

    /*================ RANDOM DIRECTION IF SHOOT  ===================*/
    private IEnumerator RandomDirection(float duration)
    {
        canDirectionIfShooting = false;
        yield return new WaitForSeconds(duration);
        canDirectionIfShooting = true;
    } //RANDOM DIRECTION IF SHOOT
    /*================ RANDOM DIRECTION IF SHOOT  ===================*/

    /*================ GET LANDING HEIGHT POSITION (PARACHUTE) ===================*/
    public float GetLandingHeightPosition(Vector3 position)
    {
        RaycastHit raycastHit;

        // Casts straight down from y = 1000 and returns the hit height, or 0 if nothing is hit.
        if(Physics.Raycast(new Vector3(position.x, 1000, position.z), -Vector3.up, out raycastHit))
        {
            return raycastHit.point.y;
        }
        else
        {
            return 0;
        }
    } //GET LAND HEIGHT POSITION
    /*================ GET LANDER HEIGHT POSITION (PARACHUTE) ===================*/

    /*================ ANIMATION CONTROL  ===================*/
    public void AnimationControl()
    {
        if ( state != State.Crouching)
        {
            if (state == State.Idle)
            {
                animator.SetBool("Run", false);
                animator.SetBool("Crouch", false);
                animator.SetBool("Crouch Walk", false);
                animator.SetBool("Walk", false);
            }
            else if (state == State.Walking)
            {
                animator.SetBool("Run", false);
                animator.SetBool("Crouch", false);
                animator.SetBool("Crouch Walk", false);
                animator.SetBool("Walk", true);
            }
            else if (state == State.Running)
            {
                animator.SetBool("Run", true);
                animator.SetBool("Crouch", false);
                animator.SetBool("Crouch Walk", false);
                animator.SetBool("Walk", false);
            }

            // Below 0.5 units per second of actual velocity, run and walk are cleared so the bot
            // idles in place.
            if (controller.velocity.magnitude < 0.5 && state != State.Crouching)
            {
                animator.SetBool("Run", false);
                animator.SetBool("Walk", false);
            }
        }
        else
        {
            animator.SetBool("Run", false);
            animator.SetBool("Crouch", true);
            animator.SetBool("Walk", false);

            // Crouch Walk plays only while the bot is actually moving faster than 0.5.
            if (controller.velocity.magnitude > 0.5)
            {
                animator.SetBool("Crouch Walk", true);
            }
            else
            {
                animator.SetBool("Crouch Walk", false);
            }
        }

        if (state != State.Crouching)
        {
            if (grounded)
            {
                animator.SetBool("Grounded", true);
            }
            else
            {
                animator.SetBool("Grounded", false);
            }
        }
        else
        {
            // Crouching always reports Grounded to the animator.
            animator.SetBool("Grounded", true);
        }
    } //ANIMATION CONTROL  
    /*================ ANIMATION CONTROL  ===================*/

    /*================ PICKUP GRAR  ===================*/
    public void PickupGear(string itemName)
    {
        // Maps gear names to EquipGear indices 0–3; unmatched names equip nothing.
        if(itemName == "Chestplate")
        {
            bot.EquipGear(0);
        }
        else if(itemName == "Heavy Chestplate")
        {
            bot.EquipGear(1);
        }
        else if(itemName == "Helmet")
        {
            bot.EquipGear(2);
        }
        else if(itemName == "Heavy Helmet")
        {
            bot.EquipGear(3);
        }
    } //PICKUP GEAR  
    /*================ PICKUP GRAR  ===================*/

}
