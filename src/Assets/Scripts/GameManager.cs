/*
 * Runs a single offline match. Awake applies display and power settings. Start spawns the local
 * player and the bots and sets terrain grass density. Each frame, Update grows the gas zone, swaps
 * between the standby camera and the player, detects the start and the win, and refreshes the HUD
 * from the player's Player component. UI buttons and other scripts call the public methods to
 * switch panels, show feedback and end the match. Death and Win share the gameEnded flag, so stats
 * and coins are saved once per match.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public GameObject player;
    public GameObject bot;
    public int botCount = 20;
    public Transform[] spawnPoints;
    public GameObject standbyCamera;
    public GameObject localPlayer;
    public GameObject gas;
    public GameObject localGas;
    public bool matchEnded = false;
    public AudioClip hitPlayerSound;
    public AudioClip hitPlayerHeadshotSound;
    public AudioClip painSound;
    public GameObject hud;
    public GameObject pause;
    public GameObject pickUp;
    public Text pickUpText;
    public GameObject endMatch;
    public GameObject map;
    public Slider healthBar;
    public Image healthBarFill;
    public Text weaponNameText;
    public Text weaponAmmoText;
    public Image painImage;
    public Text playersAliveCount;
    public Text playersKilledCount;
    public Text killFeed;
    public Text medkitCountText;
    public GameObject crosshair;
    public GameObject hitMarker;
    public RectTransform damageIndicator;
    public GameObject attachments;
    public GameObject attachmentsMenu;
    public GameObject equipment;
    public GameObject[] attachmentsButtons;
    public GameObject saveHudButton, resetHudButton;
    public GameObject[] customizableHudButtons;
    public Text endMatchText;
    public Text endMatchPlayersKilledText;
    public Text endMatchCoinsText;
    public int playersKilled = 0;
    public bool paused = false;
    public bool hudCustomization = false;
    /// <summary>
    /// gameStarted latches when the full roster is present, gasStarted keeps the gas coroutine from
    /// starting twice, and gameEnded guards the one-time reward in Death and Win.
    /// </summary>
    bool gameStarted = false, gasStarted = false, gameEnded = false;
    /// <summary>
    /// Handle to the running HideKillFeed coroutine, kept so a new kill can cancel the old timer.
    /// </summary>
    Coroutine hideKillFeed;

    void Awake()
    {
        // ZPlayerPrefs is set up in Awake, which Unity runs before Start, so it is ready before
        // Death and Win read and write stats through it.
        ZPlayerPrefs.Initialize("YOUR_PREFS_PASSWORD", "YOUR_PREFS_SALT");

        Application.targetFrameRate = 60;
        // vSyncCount is set to 0 so that the targetFrameRate of 60 is used rather than the display
        // refresh rate.
        QualitySettings.vSyncCount = 0;
        QualitySettings.antiAliasing = 0;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    void Start()
    {
        // This overrides the Inspector value before SpawnBots reads it. Update's start check also
        // compares against botCount + 1, so both use 19.
        botCount = 19;
        SpawnPlayer();
        SpawnBots();

        Terrain terrain = Terrain.activeTerrain;
        // A missing key reads as 0, so grass stays off unless the saved quality is 3 or higher.
        if (PlayerPrefs.GetFloat("Graphics Quality") >= 3f)
            terrain.detailObjectDensity = 0.6f;
        else
            terrain.detailObjectDensity = 0f;
    }

    // Update is called once per frame
    void Update()
    {
        GasManagement();

        // The standby camera and its AudioListener are on only while there is no local player, for
        // example before spawning or after the player object is destroyed.
        if (localPlayer == null)
        {
            standbyCamera.SetActive(true);
            standbyCamera.GetComponent<AudioListener>().enabled = true;
        }
        else
        {
            standbyCamera.SetActive(false);
            standbyCamera.GetComponent<AudioListener>().enabled = false;
        }

        // The count includes every object tagged Player. It drives the start check, the win check
        // and the alive counter.
        GameObject[] currentAlivePlayers = GameObject.FindGameObjectsWithTag("Player");

        if (gameStarted)
        {
            // A win needs the match to have started, exactly one tagged object left, the local
            // player still present, and no earlier end.
            if (currentAlivePlayers.Length == 1 && localPlayer != null && !gameEnded)
            {
                Win();
            }
        }
        else if (currentAlivePlayers != null && currentAlivePlayers.Length == botCount + 1)
        {
            gameStarted = true;
        }

        if (localPlayer != null)
        {
            healthBar.value = localPlayer.GetComponent<Player>().health;
            // Color.Lerp clamps its factor, so health 100 gives white, 50 gives a colour halfway
            // between red and white, and 0 or less gives red.
            healthBarFill.color = Color.Lerp(Color.red, Color.white, healthBar.value / 100f);
            medkitCountText.text = localPlayer.GetComponent<Player>().medkitCount.ToString();

            Weapon weapon = localPlayer.GetComponent<Player>().currentWeapon;
            if (weapon != null)
            {
                // These display names must match the ones in ShowPickupButton, so the HUD and the
                // pickup prompt agree.
                if (weapon.name == "M-16")
                    weaponNameText.text = "Mr-16";
                else if (weapon.name == "Ump-45")
                    weaponNameText.text = "Pmu-45";
                else if (weapon.name == "M1911")
                    weaponNameText.text = "1911";
                else
                    weaponNameText.text = weapon.name;

                weaponAmmoText.text = weapon.currentMagazine.ToString() + "/" + weapon.totalBullets.ToString();

                // The crosshair is shown only when the ControlManager on this object reports no
                // aiming. While aiming, it keeps whatever state it had.
                if (!GetComponent<ControlManager>().aiming)
                {
                    ShowCrosshair();
                }
            }
            else
            {
                weaponNameText.text = "-";
                weaponAmmoText.text = "-/-";

                HideCrosshair();
            }
            
            // Each frame the red flash set by DamagePain and the damage arrow fade toward
            // transparent. The arrow fades six times faster.
            painImage.color = Color.Lerp(painImage.color, new Color(0, 0, 0, 0), Time.deltaTime);
            damageIndicator.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(damageIndicator.GetComponent<CanvasGroup>().alpha, 0, 6f * Time.deltaTime);
        }

        if (pickUp.activeInHierarchy)
        {
            // The crosshair's CanvasGroup is hidden whenever the pickup button is visible, so the
            // two never overlap.
            crosshair.GetComponent<CanvasGroup>().alpha = 0;
        }
        else
        {
            crosshair.GetComponent<CanvasGroup>().alpha = 1;
        }

        if (endMatch.activeInHierarchy)
        {
            // The end panel fades in gradually, about one deltaTime fraction of the remaining
            // distance per frame, once Death or Win activates it.
            endMatch.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(endMatch.GetComponent<CanvasGroup>().alpha, 1, Time.deltaTime);
        }
        else
        {
            endMatch.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(endMatch.GetComponent<CanvasGroup>().alpha, 0, Time.deltaTime);
        }

        playersAliveCount.text = currentAlivePlayers.Length.ToString();
    }

    void GasManagement()
    {
        // The gas is found by its tag each frame rather than trusted from localGas.
        localGas = GameObject.FindGameObjectWithTag("Gas");

        // If no gas exists yet, SpawnGas is started only once. gasStarted stops a new coroutine on
        // every frame of its 60-second wait.
        if (localGas == null && !gasStarted)
        {
            gasStarted = true;
            StartCoroutine(SpawnGas());
        }

        if (localGas != null)
        {
            gasStarted = true;
            Vector3 localScale = localGas.transform.localScale;
            // The gas scale eases toward (200, 500, 200) by a fraction of 0.008 × deltaTime per
            // frame. At 60 fps that is about 0.00013 of the remaining distance each frame, so the
            // change is very slow.
            localScale = Vector3.Lerp(localScale, new Vector3(200f, 500f, 200f), 0.008f * Time.deltaTime);
            localGas.transform.localScale = localScale;
        }
    }

    // Player ------------------------------------------------------------------- //

    public void ResetHud()
    {
        // Restores the normal panels after spawning. It differs only in capitalisation from
        // ResetHUD, which resets button positions.
        hud.SetActive(true);
        pause.SetActive(false);
        endMatch.SetActive(false);
        painImage.color = new Color(0, 0, 0, 0);
        paused = false;
    }

    public void SpawnPlayer()
    {
        // The integer Random.Range excludes its maximum, so x and z fall in -350..349 and y in
        // 300..319.
        Vector3 spawnPosition = new Vector3(Random.Range(-350, 350), Random.Range(300, 320), Random.Range(-350, 350));
        localPlayer = Instantiate(player, spawnPosition, Quaternion.identity);
        ResetHud();
    }

    // Bots -------------------------------------------------------------------- //

    public void SpawnBots()
    {
        for (int i = 0; i < botCount; i++)
        {
            // Bots use a tighter square than the player: x and z in -300..299, y in 280..319.
            Vector3 spawnPosition = new Vector3(Random.Range(-300, 300), Random.Range(280, 320), Random.Range(-300, 300));
            Instantiate(bot, spawnPosition, Quaternion.identity);
        }
    }

    // Gas -------------------------------------------------------------------- //

    public IEnumerator SpawnGas()
    {
        // Callers must run this with StartCoroutine. After 60 seconds it places the gas at ground
        // height (y 0), with x and z in -200..199.
        yield return new WaitForSeconds(60f);
        Vector3 spawnPosition = new Vector3(Random.Range(-200, 200), 0, Random.Range(-200, 200));
        localGas = Instantiate(gas, spawnPosition, Quaternion.identity);
    }

    // HUD -------------------------------------------------------------------- //

    public void Pause()
    {
        hud.SetActive(false);
        pause.SetActive(true);
        // paused is set by every panel that covers the HUD: pause, map, attachments, equipment and
        // HUD customization. Each matching hide or resume call clears it.
        paused = true;
    }

    public void Resume()
    {
        hud.SetActive(true);
        pause.SetActive(false);
        paused = false;
    }

    public void Disconnect()
    {
        SceneManager.LoadScene("Menu");
    }

    public void ShowMap()
    {
        hud.SetActive(false);
        map.SetActive(true);
        paused = true;
    }

    public void HideMap()
    {
        hud.SetActive(true);
        map.SetActive(false);
        paused = false;
    }

    public void Death(string username, int place)
    {
        hud.SetActive(false);
        pause.SetActive(false);
        endMatch.SetActive(true);
        // The panels and texts are refreshed on every call. The gameEnded block below still keeps
        // stats and coins from being counted twice.
        endMatchText.text = "YOU HAS BEEN KILLED BY " + username + ", YOU PLACED " + place.ToString();
        endMatchPlayersKilledText.text = "YOU KILLED " + playersKilled.ToString() + " PLAYERS";
        // The ControlManager on this object is reset so input held at the moment of death does not
        // carry over to the end screen.
        GetComponent<ControlManager>().Reset();

        if (!gameEnded)
        {
            // Loss stats and coins go through ZPlayerPrefs. The NoAds flag is read from plain
            // PlayerPrefs, where IAPManager writes it.
            ZPlayerPrefs.SetInt("Matches Loss", ZPlayerPrefs.GetInt("Matches Loss") + 1);
            //REWARDED ADS
            if (!PlayerPrefs.HasKey("NoAds"))
            {
                ShowRewardedAd();
            }
            //REWARD COINS
            int coin = playersKilled * 100 + 100;
            ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") + coin);
            ZPlayerPrefs.Save();
            endMatchCoinsText.text = "+" + coin.ToString();
            //CLOSE
            gameEnded = true;
        }

        if (localPlayer != null)
        {
            // The Unable method on the Player component runs only while the player object still
            // exists.
            localPlayer.GetComponent<Player>().Unable();
        }
    }

    public void Win()
    {
        hud.SetActive(false);
        pause.SetActive(false);
        endMatch.SetActive(true);
        endMatchText.text = "CONGRATULATIONS, YOU ARE THE LONE SURVIVOR!";
        endMatchPlayersKilledText.text = "YOU KILLED " + playersKilled.ToString() + " PLAYERS";
        GetComponent<ControlManager>().Reset();

        if (!gameEnded)
        {
            ZPlayerPrefs.SetInt("Matches Won", ZPlayerPrefs.GetInt("Matches Won") + 1);
            //REWARDED ADS
            if (!PlayerPrefs.HasKey("NoAds"))
            {
                ShowRewardedAd();
            }
            //REWARD COINS
            int coin = playersKilled * 100 + 600;
            ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") + coin);
            ZPlayerPrefs.Save();
            endMatchCoinsText.text = "+" + coin.ToString();
            //CLOSE
            gameEnded = true;
        }

        if (localPlayer != null)
        {
            localPlayer.GetComponent<Player>().Unable();
        }
    }

    public void ShowKillFeed(string killed)
    {
        killFeed.gameObject.SetActive(true);
        killFeed.text = "KILLED " + killed;
        playersKilledCount.gameObject.SetActive(true);
        playersKilledCount.text = playersKilled.ToString() + " KILLS";
        // The previous hide timer is stopped, so each new kill shows the feed for a full 5 seconds
        // from that kill.
        if (hideKillFeed != null)
            StopCoroutine(hideKillFeed);
        hideKillFeed = StartCoroutine(HideKillFeed());
    }

    IEnumerator HideKillFeed()
    {
        yield return new WaitForSeconds(5f);
        killFeed.text = string.Empty;
        killFeed.gameObject.SetActive(false);
        playersKilledCount.text = string.Empty;
        playersKilledCount.gameObject.SetActive(false);
    }

    // Pickup --------------------------------------------------------------------//

    public void ShowPickupButton(string itemName)
    {
        pickUp.SetActive(true);

        // This name mapping mirrors the weapon label in Update.
        if (itemName == "M-16")
            pickUpText.text = "Mr-16";
        else if (itemName == "Ump-45")
            pickUpText.text = "Pmu-45";
        else if (itemName == "M1911")
            pickUpText.text = "1911";
        else
            pickUpText.text = itemName;
    }

    public void HidePickupButton()
    {
        pickUp.SetActive(false);
    }

    // Crosshair -------------------------------------------------------------------//

    public void ShowCrosshair()
    {
        crosshair.SetActive(true);
    }

    public void HideCrosshair()
    {
        crosshair.SetActive(false);
    }

    // Attachment -------------------------------------------------------------------//

    public void ShowAttachmentsButton()
    {
        attachments.SetActive(true);
    }

    public void HideAttachmentsButton()
    {
        attachments.SetActive(false);
    }

    public void ShowAttachmentsMenu()
    {
        hud.SetActive(false);
        attachmentsMenu.SetActive(true);
        paused = true;
    }

    public void HideAttachmentsMenu()
    {
        hud.SetActive(true);
        attachmentsMenu.SetActive(false);
        paused = false;
    }

    public void ShowEquipment()
    {
        hud.SetActive(false);
        equipment.SetActive(true);
        paused = true;
    }

    public void HideEquipment()
    {
        hud.SetActive(true);
        equipment.SetActive(false);
        paused = false;
    }

    public void EquipAcogSight()
    {
        // These equip methods dereference the local player and its current weapon without checks.
        // They need a live player holding a weapon.
        localPlayer.GetComponent<Player>().currentWeapon.Attachment("Acog");
    }

    public void EquipRedDot()
    {
        localPlayer.GetComponent<Player>().currentWeapon.Attachment("Red Dot");
    }

    public void EquipScope()
    {
        localPlayer.GetComponent<Player>().currentWeapon.Attachment("Scope");
    }

    public void EquipSilencer()
    {
        localPlayer.GetComponent<Player>().currentWeapon.Attachment("Silencer");
    }

    public void AddAttachment(string attachmentName)
    {
        // Only the first button whose GameObject name equals attachmentName is enabled. Names with
        // no match change nothing.
        foreach (GameObject attachmentsButton in attachmentsButtons)
        {
            if (attachmentName == attachmentsButton.name)
            {
                attachmentsButton.SetActive(true);
                break;
            }
        }
    }

    // Hit Marker -------------------------------------------------------------------//

    public IEnumerator ShowHitMarker()
    {
        // Callers must run this with StartCoroutine. The marker appears 0.2 s after the hit and is
        // hidden 0.2 s later by HideHitMarker.
        yield return new WaitForSeconds(0.2f);
        hitMarker.SetActive(true);
        StartCoroutine(HideHitMarker());
    }

    public IEnumerator HideHitMarker()
    {
        yield return new WaitForSeconds(0.2f);
        hitMarker.SetActive(false);
    }

    // Damage Indicator -------------------------------------------------------------------//

    public void ShowDamageIndicator(Vector3 direction)
    {
        damageIndicator.GetComponent<CanvasGroup>().alpha = 1;

        Quaternion quatRot = Quaternion.LookRotation(direction);
        // The world yaw of the damage direction becomes a screen rotation of 180 − yaw. A
        // direction along +z (yaw 0) gives 180°, and one along +x (yaw 90) gives 90°.
        Vector3 eulerRot = new Vector3(0, 0, -quatRot.eulerAngles.y + 180);
        damageIndicator.rotation = Quaternion.Euler(eulerRot);
    }

    // HUD Customization -------------------------------------------------------------------//

    public void HideHUD()
    {
        hud.SetActive(false);
    }

    public void CustomizeHUD()
    {
        hud.SetActive(true);
        pause.SetActive(false);
        saveHudButton.SetActive(true);
        resetHudButton.SetActive(true);

        foreach (GameObject button in customizableHudButtons)
        {
            // Turning off interactable stops the buttons from firing their actions while the
            // layout is being edited. SaveHUD turns it back on.
            button.GetComponent<Button>().interactable = false;
        }

        paused = true;
        hudCustomization = true;
    }

    public void ResetHUD()
    {
        foreach(GameObject button in customizableHudButtons)
        {
            // Each button's own CustomizableButton component restores its default position. The
            // save and reset buttons stay visible until SaveHUD.
            button.GetComponent<CustomizableButton>().ResetPosition();
        }
    }

    public void SaveHUD()
    {
        saveHudButton.SetActive(false);
        resetHudButton.SetActive(false);

        foreach (GameObject button in customizableHudButtons)
        {
            button.GetComponent<Button>().interactable = true;
        }

        paused = false;
        hudCustomization = false;
    }

    // Sounds -------------------------------------------------------------------//

    public IEnumerator HitPlayerSound()
    {
        yield return new WaitForSeconds(0.2f);
        // All three sound methods share this object's single AudioSource. A new clip replaces one
        // still playing, and the pitch set by PainSound stays on the source.
        AudioSource source = GetComponent<AudioSource>();
        source.clip = hitPlayerSound;
        source.Play();
    }

    public IEnumerator HitPlayerHeadshotSound()
    {
        yield return new WaitForSeconds(0.2f);
        AudioSource source = GetComponent<AudioSource>();
        source.clip = hitPlayerHeadshotSound;
        source.Play();
    }

    public void PainSound()
    {
        AudioSource source = GetComponent<AudioSource>();
        source.clip = painSound;
        source.pitch = Random.Range(0.8f, 1f);
        source.Play();
    }

    public void DamagePain()
    {
        // This sets the pain overlay to full alpha. Update then fades it back to transparent.
        painImage.color = new Color(0.25f, 0, 0, 1);
        // Recoil gets a random value in -1..1, with its second argument 0 or 1 chosen with equal
        // odds.
        if (Random.value > 0.5f)
        {
            localPlayer.GetComponent<Look>().Recoil(Random.Range(-1f, 1f), 0);
        }
        else
        {
            localPlayer.GetComponent<Look>().Recoil(Random.Range(-1f, 1f), 1);
        }
        PainSound();
    }

    //Network ----------------------------------------------------------------------//

    public void OnLeftRoom()
    {
        SceneManager.LoadScene("Menu");
    }

    // Ads ------------------------------------------------------------------------- //

    public void ShowRewardedAd()
    {
        // The ad shows only if the placement is ready. Otherwise the call just logs, and the coin
        // reward in Death or Win is unaffected.
        if (UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideo"))
        {
            var options = new UnityEngine.Advertisements.ShowOptions { resultCallback = HandleShowResult };
            UnityEngine.Advertisements.Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            Debug.Log(System.String.Format("Ads not ready for placement '{0}'", "rewardedVideo"));
        }
    }

    private void HandleShowResult(UnityEngine.Advertisements.ShowResult result)
    {
        // The result is only logged. Nothing is granted or withheld based on it.
        switch (result)
        {
            case UnityEngine.Advertisements.ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                break;
            case UnityEngine.Advertisements.ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case UnityEngine.Advertisements.ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }
}
