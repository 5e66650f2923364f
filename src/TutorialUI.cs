/*
 * Shows a tutorial overlay that pauses the game and mutes background sound until tapped, unless
 * the saved Tutorial preference is 0; its toggle saves whether to skip the overlay next time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TutorialUI : MonoBehaviour, IPointerDownHandler {
    public Toggle off;
    private void Awake() {
        off.onValueChanged.AddListener(OnValueChanged);
    }

    private void Start() {
        if (PlayerPrefs.GetInt("Tutorial", 1) == 0) {
            this.gameObject.SetActive(false);
            SoundController.instance.BgSoundsObj.SetActive(true);
            Time.timeScale = 1.0f;
        }
        else {
            SoundController.instance.BgSoundsObj.SetActive(false);
            Time.timeScale = 0.0f;
        }
        // Setting isOn fires the listener added in Awake whenever the value changes, which plays a
        // click and saves 0.
        off.isOn = true;
    }

    public void OnPointerDown(PointerEventData data) {
        this.gameObject.SetActive(false);
        Time.timeScale = 1.0f;
        SoundController.instance.PlayButtonClick();
        SoundController.instance.BgSoundsObj.SetActive(true);
    }

    public void OnValueChanged(bool check) {
        SoundController.instance.PlayButtonClick();
        // Checked stores 0 (skip) and unchecked stores 1; the default of 1 in Start shows the
        // tutorial when nothing is saved yet.
        PlayerPrefs.SetInt("Tutorial", check ? 0 : 1);
    }
}
