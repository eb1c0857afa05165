// Replacement for iTween: ScaleTo and FadeTo (alpha, time, delay) animate a GameObject over frames
// of scaled time; each call adds an iTween component that removes itself when done.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    private bool fade;
    private float time = 1f;
    private float delay;
    private float elapsed;
    private bool started;
    private bool done;

    private Vector3 scaleFrom;
    private Vector3 scaleTo;

    private float alphaTo;
    private SpriteRenderer[] renderers;
    private float[] alphaFrom;

    // Pairs of key, value into a table: Hash("alpha", 0, "time", 1f).
    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        // A trailing unpaired argument is silently dropped here, whereas iTween's own Hash logs an
        // error and returns null for an odd count.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.scaleTo = scale;
        tween.time = time;
    }

    // Fades the SpriteRenderers of target and its children to "alpha" over "time" after "delay".
    public static void FadeTo(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.fade = true;
        tween.alphaTo = Number(args, "alpha", 0f);
        tween.time = Number(args, "time", 1f);
        tween.delay = Number(args, "delay", 0f);
    }

    static float Number(Hashtable args, string key, float fallback)
    {
        return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : fallback;
    }

    void Update()
    {
        if (done)
        {
            return;
        }
        elapsed += Time.deltaTime;
        if (elapsed < delay)
        {
            return;
        }
        if (!started)
        {
            started = true;
            if (fade)
            {
                renderers = GetComponentsInChildren<SpriteRenderer>();
                alphaFrom = new float[renderers.Length];
                for (int i = 0; i < renderers.Length; i++)
                {
                    alphaFrom[i] = renderers[i].color.a;
                }
            }
            else
            {
                scaleFrom = transform.localScale;
            }
        }
        // Progress is linear in time here, whereas iTween eases ScaleTo and FadeTo with
        // easeOutExpo unless another easetype is given.
        float t = time > 0f ? Mathf.Clamp01((elapsed - delay) / time) : 1f;
        if (fade)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i] != null)
                {
                    Color c = renderers[i].color;
                    c.a = Mathf.Lerp(alphaFrom[i], alphaTo, t);
                    renderers[i].color = c;
                }
            }
        }
        else
        {
            transform.localScale = Vector3.Lerp(scaleFrom, scaleTo, t);
        }
        if (t >= 1f)
        {
            done = true;
            Destroy(this);
        }
    }
}
