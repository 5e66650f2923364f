/*
 * Runs on-screen messages without being a MonoBehaviour. Create copies a text prefab onto GameUI's
 * message line and queues it. OnUpdate, driven each frame by GameUI, moves every queued text by
 * its own timer through the in, hold and out phases, then destroys it. CheckPoint texts use the
 * first set of points, and Perfect and Good share the second.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The CheckPoint, Perfect and Good texts: each slides in from its start point to its show point,
/// stays a moment, slides out to its end point and is removed. GameUI calls OnUpdate every frame.
/// </summary>
public class MsgManager
{
    /// <summary>
    /// The three phases together last 1.4 seconds, after which the text is destroyed.
    /// </summary>
    private const float moveInTime = 0.3f;
    private const float holdTime = 0.8f;
    private const float moveOutTime = 0.3f;

    private class Msg
    {
        public GameObject go;
        public Transform start, show, end;
        public float timer;
    }

    private List<Msg> msgs = new List<Msg>();

    public void Create(GameUI.MsgType type)
    {
        GameUI ui = GameUI.instance;
        Msg msg = new Msg();
        GameObject prefab;
        if (type == GameUI.MsgType.CheckPoint)
        {
            prefab = ui.checkPoingTextType;
            msg.start = ui.textStartPoint;
            msg.show = ui.textShowPoint;
            msg.end = ui.textEndPoint;
        }
        else
        {
            prefab = type == GameUI.MsgType.Perfect ? ui.perfectTextType : ui.goodTextType;
            msg.start = ui.textStartPoint2;
            msg.show = ui.textShowPoint2;
            msg.end = ui.textEndPoint2;
        }

        msg.go = Object.Instantiate<GameObject>(prefab);
        msg.go.transform.SetParent(ui.msgLine);
        msg.go.transform.position = msg.start.position;
        msgs.Add(msg);
    }

    public void OnUpdate()
    {
        // Walking backwards lets RemoveAt drop a finished message without skipping the next one.
        for (int i = msgs.Count - 1; i >= 0; i--)
        {
            Msg msg = msgs[i];

            msg.timer += Time.deltaTime;
            float t = msg.timer;
            if (t < moveInTime)
            {
                // The points are read every frame, so the slide follows them if they move; at 0.15
                // s the text is halfway from start to show.
                msg.go.transform.position = Vector3.Lerp(msg.start.position, msg.show.position, t / moveInTime);
            }
            else if (t < moveInTime + holdTime)
            {
                msg.go.transform.position = msg.show.position;
            }
            else if (t < moveInTime + holdTime + moveOutTime)
            {
                float k = (t - moveInTime - holdTime) / moveOutTime;
                msg.go.transform.position = Vector3.Lerp(msg.show.position, msg.end.position, k);
            }
            else
            {
                Object.Destroy(msg.go);
                msgs.RemoveAt(i);
            }
        }
    }
}
