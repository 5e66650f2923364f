/*
 * Drives the in-game HUD each frame from GamePlayController.instance: it eases the fuel bar toward
 * the real fuel, fills the checkpoint bar, prints distance and speed, steps the shown score, fades
 * a timed text message and calls msgMgr.OnUpdate. Awake sets the static instance and applies the
 * saved mute flag. Update does nothing while there is no player vehicle or after the game has
 * ended. OnClickPause saves the time scale and sets it to 0, and OnClickResume puts the saved
 * value back, so a resume must follow a pause.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameUI : MonoBehaviour
{

    /// <summary>
    /// CheckPoint is pinned to 0, so Perfect is 1 and Good is 2; these values reach msgMgr only
    /// through ShowMsg(MsgType).
    /// </summary>
    public enum MsgType { CheckPoint = 0, Perfect, Good }

    private MsgManager msgMgr = new MsgManager();

    /// <summary>
    /// Update picks the bar tint from these: normal at rest, a pulse toward low under 0.2 fill,
    /// grow while the fill rises.
    /// </summary>
    public Image gasoilneBar;
    public Color gasoilneBarColorNormal;
    public Color gasoilneBarColorLow;
    public Color gasoilneBarColorGrow;

    public Image checkPointBar;
    public Text scoreText;
    public Text msgText;

    public Text speedText;
    public Text DisText;
    
    public GameObject gameMain;
    public GameObject pauseMenu;
    public GameObject endMenu;

    public GameObject checkPoingTextType;
    public GameObject perfectTextType;
    public GameObject goodTextType;

    public Transform msgLine;
    public RectTransform textStartPoint, textEndPoint, textShowPoint;
    public RectTransform textStartPoint2, textEndPoint2, textShowPoint2;

    public GameObject speedOuterFire;
    
    public SkillButton skillButton;

    public TurboButton turboButton;

    /// <summary>
    /// Update steps this shown score by one toward the real score, and scoreShowTicker (0 to 2)
    /// lets it step only every third frame.
    /// </summary>
    private ulong scoreShow = 0;
    private int scoreShowTicker = 0;
    /// <summary>
    /// Seconds left for the text set by ShowMsg(string, Color); Update fades the text during the
    /// last second and clears it when the time runs out.
    /// </summary>
    private float msgTimer = 0f;
    private float orginTimeScale;

    // static instance
    public static GameUI instance;
	// Use this for initialization
	void Awake () 
    {
        instance = this;
        gasoilneBar.fillAmount = 1f;
        if (PlayerPrefs.GetInt("Mute", 0) == 1)
        {
            AudioListener.pause = true;
        }
        else
        {
            AudioListener.pause = false;
        }
	}

    public void ShowMsg(MsgType type)
    {
        msgMgr.Create(type);
    }

    /// <summary>
    /// The 1.5 s keeps the given color for 0.5 s; Update then sets alpha to the time left, fading
    /// from 1 to 0 over the last second.
    /// </summary>
    public void ShowMsg(string msg, Color color)
    {
        msgText.text = msg;
        msgTimer = 1.5f;
        msgText.color = color;
    }
    
    void GasColorUpdate(bool low)
    {
        if (low)
        {
            // PingPong(Time.time, .2f) runs 0 to 0.2 and back; times 5 it spans 0 to 1, so the
            // tint swings from normal to low and back every 0.4 s.
            gasoilneBar.color = Color.Lerp(gasoilneBarColorNormal, gasoilneBarColorLow, Mathf.PingPong(Time.time, .2f) * 5f);
        }
        else
        {
            gasoilneBar.color = gasoilneBarColorNormal;
        }
    }

	// Update is called once per frame
	void Update () {
        GamePlayController GPC = GamePlayController.instance;
        if (GPC.playerVehicle == null)
            return;
        if (GPC.isGameEnded)
            return;
        
        // The bar shows the displayed fill, not the real fuel. The MoveTowards below eases it toward
        // the real value at 0.5 per second, so a refill from 0.2 to 1.0 takes 1.6 s.
        float amountC = gasoilneBar.fillAmount;
        float amountT = GPC.playerCtrl.curGasoline / GPC.playerVehicle.maxGasoline;
        
        // 加油条
        if (amountC < 0.2f)
        {
            gasoilneBar.color = gasoilneBarColorLow;
            SoundController.instance.PlayLowGas();
            GasColorUpdate(true);
        }
        else
        {
            GasColorUpdate(false);
            SoundController.instance.StopLowGas();
        }
        // Set after the low or normal tint so a rising bar shows the grow color, even below 0.2.
        if (amountC < amountT)
        {
            gasoilneBar.color = gasoilneBarColorGrow;
        }
        amountC = Mathf.MoveTowards(amountC, amountT, Time.deltaTime * .5f);
        gasoilneBar.fillAmount = amountC;

        // Checkpoints are checkPointDis apart along z. For example, 250 units left gives 0.75.
        float checkPointProcessing = 1.0f - (GPC.nextCheckPoint - GPC.playerVehicle.transform.position.z) / GamePlayController.checkPointDis;
        checkPointBar.fillAmount = checkPointProcessing;

        double dis = GamePlayController.instance.GetDistance();
        float speed = GamePlayController.instance.playerVehicle.curSpeedInKm;
        // Distance is divided by 1000 and shown with one decimal, e.g. 12345 gives 12.3 km.
        DisText.text = string.Empty + (dis / 1000.0f).ToString("f1") + " km";
        // Over 99.99 km/h the number turns large and red and the fire starts; Play and Stop run
        // only on a state change, so the effect is not restarted every frame.
        if (speed > 99.99f)
        {
            speedText.text = "<color=red><size=80>" + speed.ToString("f0") + "</size></color> km/h";
            if (speedOuterFire.GetComponent<ParticleSystem>().isPlaying == false)
            {
                speedOuterFire.GetComponent<ParticleSystem>().Play();
            }
        }
        else
        {
            speedText.text = string.Empty + speed.ToString("f0") + " km/h";
            if (speedOuterFire.GetComponent<ParticleSystem>().isStopped == false)
            {
                speedOuterFire.GetComponent<ParticleSystem>().Stop();
            }
        }
        
        // 刷新分数文本
        if (scoreShow != GamePlayController.instance.score)
        {
            // Example: a shown score 30 below the real one takes 90 frames to catch up, 1.5 s at
            // 60 fps. The ticker advances only while the values differ.
            if (scoreShowTicker == 0)
            {
                ulong scoreSpan = 1;
                if (GamePlayController.instance.score > scoreShow)
                {
                    scoreShow += scoreSpan;
                }
                else
                {
                    scoreShow -= scoreSpan;
                }
                scoreText.text =  "" + scoreShow;
            }
            scoreShowTicker = (scoreShowTicker + 1) % 3;
        }

        // 自动隐藏 文本
        if (msgTimer > 0f)
        {
            msgTimer -= Time.deltaTime;
            if (msgTimer < 1.0f)
            {
                msgText.color = new Color(msgText.color.r, msgText.color.g, msgText.color.b, msgTimer);
            }
        }
        else
        {
            msgText.text = "";
        }

        msgMgr.OnUpdate();

        // 测试 提示
        if (Input.GetKeyUp(KeyCode.B))
        {
            ShowMsg(MsgType.CheckPoint);
        }
        if (Input.GetKeyUp(KeyCode.N))
        {
            ShowMsg(MsgType.Good);
        }
        if (Input.GetKeyUp(KeyCode.M))
        {
            ShowMsg(MsgType.Perfect);
        }
        
        // 暂停菜单
        if (gameMain.activeSelf)
        {
            if (Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Home))
            {
                OnClickPause();
            }
        }
    }

    public void OnClickPause()
    {
        SoundController.instance.PlayButtonClick();
        // Resume restores this exact value, so the game returns at the rate it had before the
        // pause.
        orginTimeScale = Time.timeScale;
        Time.timeScale = 0;
        pauseMenu.SetActive(true);
        gameMain.SetActive(false);
    }

    public void OnClickResume()
    {
        SoundController.instance.PlayButtonClick();
        Time.timeScale = orginTimeScale;
        pauseMenu.SetActive(false);
        gameMain.SetActive(true);
    }

    public void OnClickQuit()
    {
        SoundController.instance.PlayButtonClick();
        SceneManager.LoadScene("MainMenuNew");
        Ads.Instance().HideBannerAds();
    }

    public void OnClickAgain()
    {
        SoundController.instance.PlayButtonClick();
        SceneManager.LoadScene("GamePlay");
        Ads.Instance().HideBannerAds();
    }

    public void OnClickSkill()
    {
    }
}
