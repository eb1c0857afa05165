// The start (does Unity's part): small helpers that the scene and prefab builders share.
using System;
using UnityEngine;

static class Build
{
    // A new object under parent (a root when parent is null), active or not.
    public static GameObject Node(string name, GameObject parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
        }
        go.SetActive(active);
        return go;
    }

    public static T Add<T>(GameObject go) where T : Component
    {
        return go.AddComponent<T>();
    }

    public static UILabel Label(string name, GameObject parent, string text = "")
    {
        UILabel label = Node(name, parent).AddComponent<UILabel>();
        label.text = text;
        return label;
    }

    public static UISprite Sprite(string name, GameObject parent, string spriteName = "")
    {
        UISprite sprite = Node(name, parent).AddComponent<UISprite>();
        sprite.spriteName = spriteName;
        return sprite;
    }

    // A button as the scene wires it: a sprite, a UIButton whose onClick calls target.method, and the
    // UIEventTrigger that scripts read as UIEventTrigger.current.
    public static UIButton Button(string name, GameObject parent, MonoBehaviour target = null, string method = null, bool active = true)
    {
        GameObject go = Node(name, parent, active);
        go.AddComponent<UISprite>().spriteName = name;
        UIButton button = go.AddComponent<UIButton>();
        go.AddComponent<UIEventTrigger>();
        if (target != null)
        {
            button.onClick.Add(new EventDelegate(target, method));
        }
        return button;
    }

    // A world sprite: a SpriteRenderer showing a blank placeholder named for what it shows.
    public static SpriteRenderer WorldSprite(string name, GameObject parent, string spriteName)
    {
        SpriteRenderer renderer = Node(name, parent).AddComponent<SpriteRenderer>();
        renderer.sprite = spriteName == null ? null : Art(spriteName);
        return renderer;
    }

    public static Sprite Art(string name)
    {
        return new Sprite(name);
    }

    public static AudioClip Clip(string name)
    {
        return new AudioClip(name);
    }
}
