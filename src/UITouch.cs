/*
 * Publishes virtual button state through static arrays shared by every instance and indexed by the
 * id cast to int, so ids must stay within 0–4.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UITouch : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler {
    public UITouchID id;
    /// <summary>
    /// pressed holds while the pointer is down over the button; down is set on the press and
    /// cleared in LateUpdate.
    /// </summary>
    public static bool[] pressed  = new bool[5];
    public static bool[] down     = new bool[5];

    public void OnPointerUp(PointerEventData data) {
        pressed[(int)id] = false;
        data.Use();
    }

    public void OnPointerDown(PointerEventData data) {
        down[(int)id] = true;
        pressed[(int)id] = true;
        data.Use();
    }

    public void OnPointerExit(PointerEventData data) {
        pressed[(int)id] = false;
        data.Use();
    }

    private void LateUpdate() {
        down[(int)id] = false;
    }
}
