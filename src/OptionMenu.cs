/*
 * Keeps the mute setting. The stored "Mute" value (1 muted, 0 not) pauses all audio on Awake, and
 * every toggle change stores it, applies it and plays a click.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class OptionMenu : MonoBehaviour 
{
    public Toggle muteToggle;

    void Awake()
    {
        AudioListener.pause = PlayerPrefs.GetInt("Mute", 0) == 1;
    }

    public void Start()
    {
        // The toggle shows the stored value before it listens, so opening the screen stores nothing.
        muteToggle.isOn = PlayerPrefs.GetInt("Mute", 0) == 1;
        muteToggle.onValueChanged.AddListener(OnMuteChanged);
    }

    public void OnMuteChanged(bool mute)
    {
        PlayerPrefs.SetInt("Mute", mute ? 1 : 0);
        AudioListener.pause = mute;
        SoundController.instance.PlayButtonClick();
    }

    /// <summary>
    /// Quit plays the click before loading the main menu scene.
    /// </summary>
    public void OnClickQuit()
    {
        SoundController.instance.PlayButtonClick();
        SceneManager.LoadScene("MainMenuNew");
    }    
}
