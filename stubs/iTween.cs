// Stand-in for the iTween tweening library: MoveTo, RotateTo, ScaleTo, ValueTo and ShakePosition
// run over the given time on the target's frames (as a component on it), and ValueTo calls its
// "onupdate" method by name with each value. The library itself is not on these machines.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeOutBounce }

    enum Kind { Move, Rotate, Scale, Value, Shake }

    Kind kind;
    Hashtable args;
    float duration = 1f;
    float elapsed;
    bool isLocal;
    EaseType ease = EaseType.linear;
    Vector3 from, to;
    float fromValue, toValue;

    /// <summary>
    /// An odd last argument is silently dropped here, whereas iTween logs an error for an odd count
    /// and returns null.
    /// </summary>
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, args); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, Kind.Rotate, args); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.Scale, args); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, Kind.Value, args); }

    public static void ShakePosition(GameObject target, Vector3 amount, float time)
    {
        Launch(target, Kind.Shake, Hash("amount", amount, "time", time));
    }

    static void Launch(GameObject target, Kind kind, Hashtable args)
    {
        var tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = args;
        tween.Begin();
    }

    static float Number(object o) { return System.Convert.ToSingle(o); }

    /// <summary>
    /// Only time, islocal, easetype and the values each kind needs are read here; other keys such
    /// as delay are ignored, unlike in iTween.
    /// </summary>
    void Begin()
    {
        if (args.Contains("time"))
            duration = Number(args["time"]);
        if (args.Contains("islocal") || args.Contains("isLocal"))
            isLocal = (bool)(args["isLocal"] ?? args["islocal"]);
        if (args.Contains("easetype"))
            ease = (EaseType)args["easetype"];
        switch (kind)
        {
            case Kind.Move:
                from = isLocal ? transform.localPosition : transform.position;
                to = (Vector3)args["position"];
                break;
            case Kind.Rotate:
                from = isLocal ? transform.localEulerAngles : transform.eulerAngles;
                to = (Vector3)args["rotation"];
                for (int k = 0; k < 3; k++)
                {
                    // The shortest way round, as the library turns.
                    float d = (to[k] - from[k]) % 360f;
                    if (d > 180f) d -= 360f;
                    if (d < -180f) d += 360f;
                    to[k] = from[k] + d;
                }
                break;
            case Kind.Scale:
                from = transform.localScale;
                to = args.Contains("scale") ? (Vector3)args["scale"] : from;
                if (args.Contains("x")) to.x = Number(args["x"]);
                if (args.Contains("y")) to.y = Number(args["y"]);
                if (args.Contains("z")) to.z = Number(args["z"]);
                break;
            case Kind.Value:
                fromValue = Number(args["from"]);
                toValue = Number(args["to"]);
                break;
            case Kind.Shake:
                from = transform.localPosition;
                to = (Vector3)args["amount"];
                break;
        }
    }

    /// <summary>
    /// Every ease but easeOutBounce falls back to linear here, and linear is also the default set
    /// on the field, whereas iTween knows many more curves and defaults to easeOutExpo.
    /// </summary>
    static float Ease(EaseType type, float t)
    {
        if (type != EaseType.easeOutBounce)
            return t;
        if (t < 1f / 2.75f) return 7.5625f * t * t;
        if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + .75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + .9375f; }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + .984375f;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
        float e = Ease(ease, t);
        Vector3 v = from + (to - from) * e;
        switch (kind)
        {
            case Kind.Move:
                if (isLocal) transform.localPosition = v; else transform.position = v;
                break;
            case Kind.Rotate:
                if (isLocal) transform.localEulerAngles = v; else transform.eulerAngles = v;
                break;
            case Kind.Scale:
                transform.localScale = v;
                break;
            case Kind.Value:
                gameObject.SendMessage((string)args["onupdate"], fromValue + (toValue - fromValue) * e);
                break;
            case Kind.Shake:
                float a = 1f - t;
                transform.localPosition = t < 1f
                    ? from + new Vector3(Random.Range(-to.x, to.x) * a, Random.Range(-to.y, to.y) * a, Random.Range(-to.z, to.z) * a)
                    : from;
                break;
        }
        if (t >= 1f)
            Destroy(this);
    }
}
