using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// What a scene file holds, written as code: plain helpers that make objects, UI elements and
/// prefabs the way the Unity editor would.
/// </summary>
static class Build
{
    public static GameObject Node(string name, Transform parent = null, params Type[] types)
    {
        var go = new GameObject(name, types);
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go;
    }

    public static GameObject Node(string name, Transform parent, Vector3 localPosition, params Type[] types)
    {
        var go = Node(name, parent, types);
        go.transform.localPosition = localPosition;
        return go;
    }

    /// <summary>A prefab: built like a scene object, then kept outside the scene.</summary>
    public static GameObject Prefab(GameObject go)
    {
        return Engine.MakePrefab(go);
    }

    /// <summary>A plain prefab with a blank mesh and material (missing art).</summary>
    public static GameObject Prop(string name)
    {
        return Prefab(Node(name, null, typeof(MeshFilter), typeof(MeshRenderer)));
    }

    public static GameObject Particles(string name, Transform parent = null)
    {
        return Node(name, parent, typeof(ParticleSystem));
    }

    public static GameObject Panel(string name, Transform parent, bool active = true)
    {
        var go = Node(name, parent, typeof(RectTransform));
        go.SetActive(active);
        return go;
    }

    public static Text Text(string name, Transform parent, string text = "")
    {
        var t = Node(name, parent, typeof(RectTransform)).AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static Image Image(string name, Transform parent, float fill = 1f)
    {
        var image = Node(name, parent, typeof(RectTransform)).AddComponent<Image>();
        image.fillAmount = fill;
        return image;
    }

    public static Button Button(string name, Transform parent, UnityAction onClick)
    {
        var button = Node(name, parent, typeof(RectTransform)).AddComponent<Button>();
        if (onClick != null)
            button.onClick.AddListener(onClick);
        return button;
    }

    public static T Script<T>(string name, Transform parent = null) where T : Component
    {
        return Node(name, parent).AddComponent<T>();
    }

    /// <summary>The camera tagged MainCamera.</summary>
    public static Camera MainCamera(Vector3 position, float farClip)
    {
        var cam = Node("Main Camera", null, position).AddComponent<Camera>();
        cam.gameObject.tag = "MainCamera";
        cam.farClipPlane = farClip;
        return cam;
    }

    /// <summary>The SoundController with a silent AudioSource for each of its sounds.</summary>
    public static SoundController Sound()
    {
        var sc = Script<SoundController>("SoundController");
        foreach (var f in typeof(SoundController).GetFields())
            if (f.FieldType == typeof(AudioSource))
                f.SetValue(sc, Node(f.Name, sc.transform).AddComponent<AudioSource>());
        sc.BgSoundsObj = Node("BgSounds", sc.transform, typeof(AudioSource));
        return sc;
    }
}
