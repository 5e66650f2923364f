/*
 * Runs the turbo button through Ready, Casting and Recovery. A press while the vehicle holds its
 * max speed switches it to turbo acceleration, and Update shows the turbo timer until the vehicle
 * leaves turbo mode. After that, a cooldown of cd seconds plays out as a fill and a percentage.
 * Init must supply the vehicle before Update does anything.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TurboButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    private Vehicle vehicle;
    float cd = 3.0f;
    public Image processImage;
    public GameObject ready;
    public GameObject active;
    public Text processText;

    float cdTimer;
    SkillState state;

    public void Awake() {
        state = SkillState.Ready;
    }

    public void Init(Vehicle v) {
        vehicle = v;
    }

    public void OnPointerUp(PointerEventData data) {
    }

    public void OnPointerDown(PointerEventData data) {
        // Accepted only when Ready, with curSpeed within 0.01 of maxSpeed yet below turboSpeed,
        // and with turbo enabled; the vehicle decides when turbo ends.
        if (state == SkillState.Ready && vehicle.curSpeed > vehicle.maxSpeed - 0.01f && vehicle.curSpeed < vehicle.turboSpeed && vehicle.turboEnable) {
            ready.SetActive(false);
            active.SetActive(true);
            state = SkillState.Casting;
            processImage.fillAmount = 0.0f;
            vehicle.SetAccel(Vehicle.AccelMode.Turbo);
        }
    }

    private void Update() {
        if (vehicle == null) {
            return;
        }
        if (state == SkillState.Recovery) {
            cdTimer -= Time.deltaTime;
            // The fill rises from 0 to 1 over the cooldown; 1.5 s left of 3 gives 0.5, shown as
            // 50%.
            processImage.fillAmount = (cd - cdTimer) / cd;
            processText.text = (processImage.fillAmount * 100.0f).ToString("f0") + "%";

            if (cdTimer < 0.0f) {
                active.SetActive(false);
                cdTimer = 0.0f;
                state = SkillState.Ready;
            }
        }
        else if (state == SkillState.Casting) {
            processText.text = vehicle.turboTimer.ToString("f1");
            // Polls the vehicle's mode each frame, starting the cooldown once the mode is no
            // longer Turbo.
            if (vehicle.accelMode != Vehicle.AccelMode.Turbo) {
                state = SkillState.Recovery;
                active.SetActive(false);
                cdTimer = cd;
            }
        }
        else if (state == SkillState.Ready) {
            // Matches the speed test in OnPointerDown; the turboSpeed and turboEnable checks are
            // not reflected in this display.
            if (vehicle.curSpeed > vehicle.maxSpeed - 0.01f) {
                ready.SetActive(true);
                processText.text = "Sprint";
                processImage.fillAmount = 0.0f;
            }
            else {
                processText.text = "Not\nReady";
                ready.SetActive(false);
                processImage.fillAmount = 1.0f;
            }
        }
    }
}
