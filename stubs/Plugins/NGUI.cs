// Replacement for the NGUI plug-in (not NGUI itself): the widgets, layout, button message,
// tweens and helpers the game's scripts call, written from those callers. Nothing is drawn;
// raising OnClick/OnPress/OnDrag is the host's part, as UICamera does it in a player.
using System;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;

    public float alpha
    {
        get { return color.a; }
        set { Color c = color; c.a = value; color = c; }
    }

    public virtual void MakePixelPerfect() { }

    public void MarkAsChanged() { }
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UISprite : UIWidget
{
    public string spriteName = string.Empty;

    /// <summary>The sprite's natural size in pixels, which the atlas gives; set by the scene, art
    /// being a blank placeholder.</summary>
    public Vector2 pixelSize = Vector2.one;

    /// <summary>Sets the transform's scale to the sprite's natural size.</summary>
    public override void MakePixelPerfect()
    {
        transform.localScale = new Vector3(pixelSize.x, pixelSize.y, 1f);
    }
}

public class UITexture : UIWidget
{
    public Material material;
}

public class UIPanel : MonoBehaviour
{
    public float alpha = 1f;
}

/// <summary>Lays the active children out in a column, each as tall as its tallest widget plus padding.</summary>
public class UITable : MonoBehaviour
{
    public Vector2 padding = Vector2.zero;

    public void Reposition()
    {
        float y = 0f;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf) continue;
            child.localPosition = new Vector3(padding.x, y - padding.y, child.localPosition.z);
            float height = 0f;
            foreach (UIWidget w in child.GetComponentsInChildren<UIWidget>()) height = Math.Max(height, Math.Abs(w.transform.localScale.y));
            y -= height + 2f * padding.y;
        }
    }
}

/// <summary>Lays the active children out in rows of cells, in order, when asked.</summary>
public class UIGrid : MonoBehaviour
{
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool repositionNow;

    void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    public void Reposition()
    {
        int x = 0, y = 0;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf) continue;
            child.localPosition = new Vector3(cellWidth * x, -cellHeight * y, child.localPosition.z);
            if (++x >= maxPerLine && maxPerLine > 0) { x = 0; y++; }
        }
    }
}

/// <summary>A scrollable panel: ResetPosition goes back to where it started, MoveRelative moves it.</summary>
public class UIDraggablePanel : MonoBehaviour
{
    private Vector3 _startPosition;
    private bool _started;

    void Awake() { Remember(); }

    private void Remember()
    {
        if (_started) return;
        _started = true;
        _startPosition = transform.localPosition;
    }

    public void ResetPosition()
    {
        Remember();
        transform.localPosition = _startPosition;
    }

    public void MoveRelative(Vector3 relative)
    {
        Remember();
        transform.localPosition += relative;
    }
}

/// <summary>Moves its target by the drag while enabled.</summary>
public class UIDragObject : MonoBehaviour
{
    public Transform target;

    void OnDrag(Vector2 delta)
    {
        if (enabled && target != null) target.localPosition += new Vector3(delta.x, delta.y, 0f);
    }
}

/// <summary>On OnClick, sends functionName (with this button's object) to the target, or to its own object when none.</summary>
public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName = string.Empty;

    void OnClick()
    {
        if (!enabled || string.IsNullOrEmpty(functionName)) return;
        GameObject receiver = target != null ? target : gameObject;
        receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

public class UICamera : MonoBehaviour
{
    public enum ClickNotification { None, Always, BasedOnDelta }

    public class MouseOrTouch
    {
        public ClickNotification clickNotification = ClickNotification.Always;
    }

    /// <summary>The touch being handled; a drag handler may cancel its click.</summary>
    public static MouseOrTouch currentTouch = new MouseOrTouch();
}

/// <summary>Advances every frame after its delay; a Once tween that ends sends callWhenFinished to eventReceiver.</summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
    public enum Style { Once, Loop, PingPong }

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float delay;
    public float duration = 1f;
    public GameObject eventReceiver;
    public string callWhenFinished = string.Empty;

    private bool _started;
    private float _startTime;
    private float _factor;
    private float _direction = 1f;

    private float AmountPerDelta { get { return (duration > 0f ? 1f / duration : 1000f) * _direction; } }

    void Update()
    {
        if (!_started)
        {
            _started = true;
            _startTime = Time.time + delay;
        }
        if (Time.time < _startTime) return;
        _factor += AmountPerDelta * Time.deltaTime;
        if (style == Style.Loop)
        {
            if (_factor > 1f) _factor -= (float)Math.Floor(_factor);
        }
        else if (style == Style.PingPong)
        {
            if (_factor > 1f) { _factor = 1f - (_factor - (float)Math.Floor(_factor)); _direction = -_direction; }
            else if (_factor < 0f) { _factor = -_factor; _factor -= (float)Math.Floor(_factor); _direction = -_direction; }
        }
        if (style == Style.Once && (_factor > 1f || _factor < 0f))
        {
            _factor = Mathf.Clamp01(_factor);
            Sample(_factor);
            enabled = false;
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
            {
                eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
            }
        }
        else Sample(_factor);
    }

    private void Sample(float factor)
    {
        float val = Mathf.Clamp01(factor);
        if (method == Method.EaseIn) val = 1f - (float)Math.Sin(0.5 * Math.PI * (1f - val));
        else if (method == Method.EaseOut) val = (float)Math.Sin(0.5 * Math.PI * val);
        else if (method == Method.EaseInOut) val = val - (float)(Math.Sin(2.0 * Math.PI * val) / (2.0 * Math.PI));
        OnUpdate(val);
    }

    protected abstract void OnUpdate(float factor);

    public void Play(bool forward)
    {
        _direction = forward ? 1f : -1f;
        enabled = true;
    }

    /// <summary>Back to the start of the current direction; the delay counts again.</summary>
    public void Reset()
    {
        _started = false;
        _factor = _direction < 0f ? 1f : 0f;
        Sample(_factor);
    }
}

/// <summary>Tweens the alpha of the panel on its object, else of the widget on it or below it.</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float factor)
    {
        float value = Mathf.Lerp(from, to, factor);
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null) { panel.alpha = value; return; }
        UIWidget widget = GetComponentInChildren<UIWidget>();
        if (widget != null) widget.alpha = value;
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void OnUpdate(float factor)
    {
        UIWidget widget = GetComponentInChildren<UIWidget>();
        if (widget != null) widget.color = Color.Lerp(from, to, factor);
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor) { transform.localScale = Vector3.Lerp(from, to, factor); }
}

/// <summary>From and to are Euler angles of the local rotation.</summary>
public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor) { transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, factor)); }
}

public static class NGUITools
{
    /// <summary>Both ends included.</summary>
    public static int RandomRange(int min, int max)
    {
        if (min == max) return min;
        return UnityEngine.Random.Range(min, max + 1);
    }
}
