/*
 * Shows the saved top-six table. Awake applies the saved mute flag to all audio. Start loads the
 * ranking and fills one score label and one distance label per rank, showing "--" for empty slots.
 * The quit button returns to the main menu scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class RankingMenu : MonoBehaviour 
{
    public Text[] scoreText;
    public Text[] disText;

    void Awake()
    {
        if (PlayerPrefs.GetInt("Mute", 0) == 1)
            AudioListener.pause = true;
        else
            AudioListener.pause = false;
    }

    public void Start()
    {
        Ranking.Load();

        for (int i = 0; i < Ranking.recordCount; i++)
        {
            if (Ranking.RecordScore(i) == 0)
                scoreText[i].text = "--";
            else
                scoreText[i].text = Ranking.RecordScore(i).ToString();

            if (Ranking.RecordDistance(i) <= 0)
                disText[i].text = "--";
            else
                disText[i].text = (Ranking.RecordDistance(i) / 1000.0).ToString("f2") + "<size=70>km</size>";
        }
    }

    public void OnClickQuit()
    {
        SoundController.instance.PlayButtonClick();
        SceneManager.LoadScene("MainMenuNew");
    }    
}
