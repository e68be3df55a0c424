/*
 * Drives the main menu scene. Awake restores or records the screen resolution and sets frame rate,
 * vsync, anti-aliasing and sleep settings. Start waits a short random delay and then swaps the
 * connection panel for the menu, loads saved settings and stats from PlayerPrefs and ZPlayerPrefs,
 * may show an ad every other session, and checks internet reachability every five seconds. Update
 * copies the connected and network flags into the UI each frame, refreshes slider labels and the
 * coin count, and writes the slider values back through SaveSettings. Button handlers switch
 * panels, play the click sound and show ads.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using ZP;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour
{
	public GameObject connection;
	public GameObject menu;
	public GameObject mainMenu;
	public GameObject settings;
	public GameObject loadout;
	public GameObject shop;
	public GameObject weaponCamera;
	public AudioClip buttonClickSound;
	public GameObject freeCoinsBanner;
	public InputField usernameField;
	public Slider graphicsQualitySlider;
	public Slider lookSensitivitySlider;
	public Slider renderingDistanceSlider;
	public Slider resolutionScaleSlider;
	public Text graphicsQualityValue;
	public Text lookSensitivityValue;
	public Text renderingDistanceValue;
	public Text resolutionScaleValue;
	public Text info;
	public Text networkStatusText;
	
	public Text matchesWonValue;
	public Text matchesLossValue;
	public Text playersKilledValue;
	public Text headshotsKilledValue;
	public Text bcCoins;
	
	/// <summary>
	/// Connect sets this and JoinGame clears it; Update uses it to choose between the connection
	/// panel and the menu.
	/// </summary>
	private bool connected;
	private bool networkAvaiable;
	/// <summary>
	/// A random delay of 1 to 2 seconds, picked once in Awake and used by both Connect and
	/// JoinGame.
	/// </summary>
	private float connectingTime;
	
	void Awake ()
	{
		// Runs in Awake so ZPlayerPrefs is ready before LoadStats in Start and the coin read in
		// Update.
		ZPlayerPrefs.Initialize("YOUR_PREFS_PASSWORD", "YOUR_PREFS_SALT");
		// On the first run the native resolution is stored with a 100 percent scale; on later runs
		// the saved resolution is applied again in full screen.
		if (PlayerPrefs.HasKey("Resolution Width") && PlayerPrefs.HasKey("Resolution Height"))
		{
			Screen.SetResolution(PlayerPrefs.GetInt("Resolution Width"), PlayerPrefs.GetInt("Resolution Height"), true);
		}
		else
		{
			PlayerPrefs.SetInt("Resolution Width", Screen.currentResolution.width);
			PlayerPrefs.SetInt("Resolution Height", Screen.currentResolution.height);
			PlayerPrefs.SetFloat("Resolution Scale", 100);
		}
		connectingTime = Random.Range(1.0f, 2.0f);
		Application.targetFrameRate = 60;
		QualitySettings.vSyncCount = 0;
		QualitySettings.antiAliasing = 0;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}
	
	void Start ()
	{
		StartCoroutine(Connect());
		if (PlayerPrefs.HasKey("NoAds"))
		{
			Debug.Log("VIP");
		}
		else
		{

			Debug.Log("NO VIP");
		}
		// An ad shows when the session count is even and NoAds is not set. A missing key reads as
		// 0, so the first session shows an ad, the second (1) does not, and the third (2) does.
		if (PlayerPrefs.GetInt("Sessions") % 2 == 0 && !PlayerPrefs.HasKey("NoAds"))
		{
			ShowAd();
		}
		PlayerPrefs.SetInt("Sessions", PlayerPrefs.GetInt("Sessions") + 1);
		// Must run before the first Update, because SaveSettings there would otherwise overwrite
		// the stored values with the sliders' defaults.
		LoadSettings();
		LoadStats();
		// About a 30 percent chance per menu load of showing the free coins banner.
		if (Random.value < 0.3f)
		{
			ShowFreeCoinsBanner();
		}
		// Checks reachability right away and then every 5 seconds; Update only reads the cached
		// flag.
		InvokeRepeating("InternetAvaiable", 0f, 5f);
	}
	
	void Update ()
	{
		if (connected)
		{
			connection.SetActive(false);
			menu.SetActive(true);
		}
		else
		{
			connection.SetActive(true);
			menu.SetActive(false);
		}
		if (networkAvaiable)
		{
			networkStatusText.text = "Connected";
			networkStatusText.color = Color.white;
		}
		else
		{
			networkStatusText.text = "Warning! No internet connection!";
			networkStatusText.color = Color.red;
		}
		// Look sensitivity is shown with one decimal place, and resolution scale gets a percent
		// sign.
		graphicsQualityValue.text = graphicsQualitySlider.value.ToString();
		lookSensitivityValue.text = lookSensitivitySlider.value.ToString("F1");
		renderingDistanceValue.text = renderingDistanceSlider.value.ToString();
		resolutionScaleValue.text = resolutionScaleSlider.value.ToString() + "%";
		bcCoins.text = ZPlayerPrefs.GetInt("BC Coins").ToString();
		// Runs every frame, so any slider or username change is stored and the quality level is
		// applied again at once.
		SaveSettings();
	}
	
	private void LoadSettings ()
	{
		// Any value other than "no", including a missing key, counts as the first play and seeds
		// defaults, such as a name like Player417.
		if (PlayerPrefs.GetString("First Play") != "no")
		{
			usernameField.text = "Player" + Random.Range(0, 999);
			graphicsQualitySlider.value = 3;
			lookSensitivitySlider.value = 0.5f;
			renderingDistanceSlider.value = 1000;
			resolutionScaleSlider.value = 100;
			PlayerPrefs.SetString("First Play", "no");
		}
		else
		{
			usernameField.text = PlayerPrefs.GetString("Username");
			graphicsQualitySlider.value = PlayerPrefs.GetFloat("Graphics Quality");
			lookSensitivitySlider.value = PlayerPrefs.GetFloat("Look Sensitivity");
			renderingDistanceSlider.value = PlayerPrefs.GetFloat("Rendering Distance");
			resolutionScaleSlider.value = PlayerPrefs.GetFloat("Resolution Scale");
		}
	}
	
	private void LoadStats ()
	{
		matchesWonValue.text = ZPlayerPrefs.GetInt("Matches Won").ToString();
		matchesLossValue.text = ZPlayerPrefs.GetInt("Matches Loss").ToString();
		playersKilledValue.text = ZPlayerPrefs.GetInt("Players Killed").ToString();
		headshotsKilledValue.text = ZPlayerPrefs.GetInt("Headshots").ToString();
	}
	
	private void SaveSettings ()
	{
		PlayerPrefs.SetString("Username", usernameField.text);
		PlayerPrefs.SetFloat("Graphics Quality", graphicsQualitySlider.value);
		PlayerPrefs.SetFloat("Look Sensitivity", lookSensitivitySlider.value);
		PlayerPrefs.SetFloat("Rendering Distance", renderingDistanceSlider.value);
		PlayerPrefs.SetFloat("Resolution Scale", resolutionScaleSlider.value);
		// The quality level is read back from the float just saved and truncated, so a slider
		// value of 3 selects quality level 3.
		QualitySettings.SetQualityLevel((int)PlayerPrefs.GetFloat("Graphics Quality"));
	}
	
	public void FindGame ()
	{
		StartCoroutine(JoinGame());
		ClickSound();
	}
	
	/// <summary>
	/// Only waits connectingTime seconds before setting connected to true.
	/// </summary>
	private IEnumerator Connect ()
	{
		connected = false;
		yield return new WaitForSeconds(connectingTime);
		connected = true;
	}
	
	private IEnumerator JoinGame ()
	{
		// Clearing connected brings the connection panel back while waiting for the World scene to
		// load.
		connected = false;
		yield return new WaitForSeconds(connectingTime);
		SceneManager.LoadScene("World");
	}
	
	/// <summary>
	/// The only handler here that hides settings, loadout, shop and the weapon camera together.
	/// </summary>
	public void OpenMainMenu ()
	{
		mainMenu.SetActive(true);
		settings.SetActive(false);
		loadout.SetActive(false);
		shop.SetActive(false);
		weaponCamera.SetActive(false);
		ClickSound();
	}
	
	public void OpenSettings ()
	{
		mainMenu.SetActive(false);
		settings.SetActive(true);
		ClickSound();
	}
	
	public void OpenLoadout ()
	{
		mainMenu.SetActive(false);
		loadout.SetActive(true);
		weaponCamera.SetActive(true);
		// Needs a LoadoutManager on the same GameObject.
		GetComponent<LoadoutManager>().ResetWeapons();
		ClickSound();
	}
	
	public void OpenShop ()
	{
		mainMenu.SetActive(false);
		shop.SetActive(true);
		ClickSound();
	}
	
	public void ShowAd ()
	{
		if (Advertisement.IsReady())
		{
			Advertisement.Show();
		}
		else
		{	
			Debug.Log("Ads not ready for default placement");
		}
	}
	
	public void ClickSound ()
	{
		// Needs an AudioSource on this GameObject; each click replaces its clip and restarts
		// playback.
		AudioSource audioSource = GetComponent<AudioSource>();
		audioSource.clip = buttonClickSound;
		audioSource.Play();
	}
	
	public void InternetAvaiable ()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			networkAvaiable = false;
		}
		else
		{
			networkAvaiable = true;
		}
	}
	
	public void OpenTwitterPage ()
	{
		Application.OpenURL("https://twitter.com/example_studio");
	}
	
	public void ShowFreeCoinsBanner ()
	{
		freeCoinsBanner.SetActive(true);
	}
	
	public void CloseFreeCoinsBanner ()
	{
		freeCoinsBanner.SetActive(false);
	}
	
	public void FreeCoinsAd ()
	{
		// Does nothing if the rewarded placement is not ready; any reward is given only in
		// HandleShowResult.
		if (Advertisement.IsReady("rewardedVideo"))
		{
			var options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show("rewardedVideo", options);
		}
	}
	
	private void HandleShowResult (ShowResult result)
	{
		switch (result)
		{
			case ShowResult.Finished:
				Debug.Log("The ad was successfully shown.");
				// A finished rewarded video adds 500 coins to the ZPlayerPrefs balance, which
				// Update then shows; a skipped or failed ad gives nothing.
				ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") + 500);
				break;
			case ShowResult.Skipped:
				Debug.Log("The ad was skipped before reaching the end.");
				break;
			case ShowResult.Failed:
				Debug.LogError("The ad failed to be shown.");
				break;
		}
	}
}
