/*
 * Runs the main menu scene: Awake resets the time scale and applies the saved mute flag; Start
 * loads the selection models, shows the main panel and the coin balance kept under "Coin" in
 * PlayerPrefs, and starts analytics. Buttons switch to the selection panel, load other scenes, add
 * coins, open a store page or quit, and Update handles keys.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.SceneManagement;

public class MainMenuUI : MonoBehaviour
{
    public GameObject mainMenu;
    public GameObject playerSelection;

    public static MainMenuUI instance;

    public Text coinText;
    public GameObject bgm;

    void Awake()
    {
        instance = this;

        // GameUI's pause sets the time scale to 0 and its quit button loads this scene without
        // resuming, so it is reset here.
        Time.timeScale = 1;
        if (PlayerPrefs.GetInt("Mute", 0) == 1)
        {
            AudioListener.pause = true;
        }
        else
        {
            AudioListener.pause = false;
        }
    }

    void Start()
    {
        // Models load while the selection panel is still active; it is hidden right after.
        playerSelection.GetComponent<PlayerSelection>().LoadModels();
        mainMenu.SetActive(true);
        playerSelection.SetActive(false);

        // A first start gets 999999999 coins; a saved balance is kept.
        PlayerPrefs.SetInt("Coin", PlayerPrefs.GetInt("Coin", 999999999));
        coinText.text = PlayerPrefs.GetInt("Coin", 0).ToString();
        
        Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", "AppStore");
        Umeng.Analytics.SetLogEnabled(true);
        Umeng.GA.StartLevel("GameRun");
    }

    public void OnClickPlay()
    {
        playerSelection.SetActive(true);
        mainMenu.SetActive(false);
        if (Camera.main.GetComponent<MenuCamera>())
        {
            Camera.main.GetComponent<MenuCamera>().MoveDown();
        }

        SoundController.instance.PlayButtonClick();
    }

    public void OnClickRanking()
    {
	SoundController.instance.PlayButtonClick();
	SceneManager.LoadScene("Ranking");
    }

    public void OnClickOption()
    {
	SoundController.instance.PlayButtonClick();
	SceneManager.LoadScene("Option");
    }

    public void OnClickQuit()
    {
        SoundController.instance.PlayButtonClick();
        Ads.Instance().DestroyInterstitialAds();
        Ads.Instance().DestroyBannerAds();
        Application.Quit();
    }

    public void OnClickMoney()
    {
        SoundController.instance.PlayButtonClick();
        // GetInt without a default returns 0 for a missing key, so the sum starts from 0 once the
        // prefs are deleted.
        PlayerPrefs.SetInt("Coin", PlayerPrefs.GetInt("Coin") + 5000);
        coinText.text = PlayerPrefs.GetInt("Coin").ToString();
    }

    public void OnLikeUs()
    {
        SoundController.instance.PlayButtonClick();
        string url = "https://play.google.com/store/apps/details?id=com.IxsaRel.TrafficJam";
        Application.OpenURL(url);
    }

    public void Update()
    {
        // Escape or Home quits, Delete erases every PlayerPrefs key including coins and mute, and
        // M adds 1000 coins.
        if (Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.Home))
        {
            Ads.Instance().DestroyInterstitialAds();
            Ads.Instance().DestroyBannerAds();
            Application.Quit();
        }

        if (Input.GetKeyUp(KeyCode.Delete))
        {
            PlayerPrefs.DeleteAll();
        }

        if (Input.GetKeyUp(KeyCode.M))
        {
            PlayerPrefs.SetInt("Coin", PlayerPrefs.GetInt("Coin") + 1000);
            coinText.text = PlayerPrefs.GetInt("Coin").ToString();
        }
    }
}
