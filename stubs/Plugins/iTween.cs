// Replacement for the iTween plug-in (not iTween itself): the tweens the game's scripts call,
// written from those callers. Each tween is a component on its target that animates over frames
// and removes itself when done.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// iTween proper has many more ease types; this stub offers only these five.
    /// </summary>
    public enum EaseType { linear, easeOutCubic, easeOutExpo, easeInOutExpo, easeInOutBack }
    public enum LoopType { none, loop, pingPong }

    private enum Kind { MoveBy, RotateBy, ValueTo, Color }

    private Kind _kind;
    private float _time = 1f, _delay, _elapsed;
    private EaseType _ease = EaseType.easeOutExpo;
    private LoopType _loop = LoopType.none;
    private bool _reverse;
    private Vector3 _amount, _startPosition;
    private Quaternion _startRotation;
    private object _from, _to;
    private string _onUpdate;
    private GameObject _onUpdateTarget;
    private Color _colorFrom, _colorTo;

    /// <summary>Name/value pairs as a Hashtable.</summary>
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        // An odd trailing argument is dropped here, whereas iTween logs an error and returns null
        // when the count is odd.
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>Moves by x/y/z in the object's own axes.</summary>
    public static void MoveBy(GameObject target, Hashtable args)
    {
        iTween tween = Launch(target, Kind.MoveBy, args);
        tween._amount = Amount(args);
        tween._startPosition = target.transform.position;
        tween._startRotation = target.transform.rotation;
    }

    /// <summary>Rotates by x/y/z whole turns.</summary>
    public static void RotateBy(GameObject target, Hashtable args)
    {
        iTween tween = Launch(target, Kind.RotateBy, args);
        tween._amount = Amount(args) * 360f;
        tween._startRotation = target.transform.localRotation;
    }

    /// <summary>Sends the value between from and to, of from's type, to onUpdate every frame; the last is exactly to.</summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        iTween tween = Launch(target, Kind.ValueTo, args);
        tween._from = Get(args, "from");
        tween._to = Get(args, "to");
        tween._onUpdate = Get(args, "onupdate") as string;
        tween._onUpdateTarget = Get(args, "onupdatetarget") as GameObject ?? target;
    }

    /// <summary>Sets the GUITexture's (or renderer's) colour to color and tweens back to the colour it had.</summary>
    public static void ColorFrom(GameObject target, Color color, float time)
    {
        iTween tween = Launch(target, Kind.Color, Hash("time", time));
        tween._colorTo = ReadColor(target);
        tween._colorFrom = color;
        WriteColor(target, color);
    }

    /// <summary>
    /// Sums straight segments, so (0,0,0), (3,4,0), (3,4,5) gives 5 + 5 = 10; iTween measures the
    /// smoothed curve through the points instead.
    /// </summary>
    public static float PathLength(Vector3[] path)
    {
        float length = 0f;
        for (int i = 1; i < path.Length; i++) length += Vector3.Distance(path[i - 1], path[i]);
        return length;
    }

    /// <summary>An editor gizmo: draws nothing.</summary>
    public static void DrawLine(Vector3[] line, Color color) { }

    /// <summary>
    /// Only time, delay, easetype and looptype are read here; callbacks such as oncomplete and
    /// settings such as space, which iTween honours, are ignored.
    /// </summary>
    private static iTween Launch(GameObject target, Kind kind, Hashtable args)
    {
        foreach (iTween running in target.GetComponents<iTween>())
        {
            if (running._kind == kind) Destroy(running);
        }
        iTween tween = target.AddComponent<iTween>();
        tween._kind = kind;
        if (Get(args, "time") != null) tween._time = Convert.ToSingle(Get(args, "time"));
        if (Get(args, "delay") != null) tween._delay = Convert.ToSingle(Get(args, "delay"));
        object ease = Get(args, "easetype");
        if (ease is EaseType e) tween._ease = e;
        else if (ease is string s) Enum.TryParse(s, true, out tween._ease);
        object loop = Get(args, "looptype");
        if (loop is LoopType l) tween._loop = l;
        else if (loop is string ls) Enum.TryParse(ls, true, out tween._loop);
        return tween;
    }

    private static object Get(Hashtable args, string key)
    {
        foreach (DictionaryEntry entry in args)
        {
            if (string.Equals(entry.Key as string, key, StringComparison.OrdinalIgnoreCase)) return entry.Value;
        }
        return null;
    }

    private static Vector3 Amount(Hashtable args)
    {
        Func<string, float> axis = k => Get(args, k) != null ? Convert.ToSingle(Get(args, k)) : 0f;
        return new Vector3(axis("x"), axis("y"), axis("z"));
    }

    private static Color ReadColor(GameObject target)
    {
        if (target.GetComponent<GUITexture>() != null) return target.GetComponent<GUITexture>().color;
        return target.GetComponent<Renderer>() != null ? target.GetComponent<Renderer>().material.color : Color.white;
    }

    private static void WriteColor(GameObject target, Color color)
    {
        if (target.GetComponent<GUITexture>() != null) target.GetComponent<GUITexture>().color = color;
        else if (target.GetComponent<Renderer>() != null) target.GetComponent<Renderer>().material.color = color;
    }

    private float Ease(float t)
    {
        switch (_ease)
        {
            case EaseType.linear: return t;
            case EaseType.easeOutCubic: return (t - 1f) * (t - 1f) * (t - 1f) + 1f;
            case EaseType.easeInOutExpo:
                if (t <= 0f || t >= 1f) return t;
                return t < 0.5f ? 0.5f * (float)Math.Pow(2, 10 * (2 * t - 1)) : 0.5f * (2f - (float)Math.Pow(2, -10 * (2 * t - 1)));
            case EaseType.easeInOutBack:
                const float s = 1.70158f * 1.525f;
                float u = t * 2f;
                if (u < 1f) return 0.5f * (u * u * ((s + 1f) * u - s));
                u -= 2f;
                return 0.5f * (u * u * ((s + 1f) * u + s) + 2f);
            default: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
        }
    }

    void Update()
    {
        _elapsed += Time.deltaTime;
        if (_elapsed < _delay) return;
        float raw = _time > 0f ? (_elapsed - _delay) / _time : 1f;
        float percent = Mathf.Clamp01(raw);
        Apply(Ease(_reverse ? 1f - percent : percent), raw >= 1f && _loop == LoopType.none);
        if (raw < 1f) return;
        if (_loop == LoopType.none) Destroy(this);
        else
        {
            if (_loop == LoopType.pingPong) _reverse = !_reverse;
            _elapsed = _delay;
        }
    }

    private void Apply(float eased, bool last)
    {
        switch (_kind)
        {
            case Kind.MoveBy:
                transform.position = _startPosition + _startRotation * (_amount * eased);
                break;
            case Kind.RotateBy:
                transform.localRotation = _startRotation * Quaternion.Euler(_amount * eased);
                break;
            case Kind.Color:
                WriteColor(gameObject, last ? _colorTo : Color.Lerp(_colorFrom, _colorTo, eased));
                break;
            case Kind.ValueTo:
                if (string.IsNullOrEmpty(_onUpdate)) return;
                _onUpdateTarget.SendMessage(_onUpdate, last ? _to : Lerp(eased), SendMessageOptions.DontRequireReceiver);
                break;
        }
    }

    private object Lerp(float t)
    {
        if (_from is int fi) return (int)Math.Round(fi + (Convert.ToInt32(_to) - fi) * t);
        if (_from is Vector3 fv) return fv + ((Vector3)_to - fv) * t;
        if (_from is Color fc) return Color.Lerp(fc, (Color)_to, t);
        float f = Convert.ToSingle(_from);
        return f + (Convert.ToSingle(_to) - f) * t;
    }
}
