// Stand-in for NGUI controls (EventDelegate, UIInput, UIToggle, UISlider, UIScrollBar, UIButton, UIButtonScale): keep values, raise their EventDelegates.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
    public delegate void Callback();

    public MonoBehaviour target;
    public string methodName;
    Callback mCall;

    public EventDelegate(Callback call) { mCall = call; }
    public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

    public void Execute()
    {
        if (mCall != null) { mCall(); return; }
        if (target == null || string.IsNullOrEmpty(methodName)) return;
        var m = target.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
        if (m != null) m.Invoke(target, null);
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate d in list.ToArray()) if (d != null) d.Execute();
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback call)
    {
        var d = new EventDelegate(call);
        list.Add(d);
        return d;
    }
}

public class UIInput : MonoBehaviour
{
    public UILabel label;
    [SerializeField] string mDefaultText = "";
    [SerializeField] string mValue = "";

    public string defaultText
    {
        get { return mDefaultText; }
        set { mDefaultText = value; if (string.IsNullOrEmpty(mValue) && label != null) label.text = value; }
    }

    public string value
    {
        get { return mValue; }
        set { mValue = value ?? ""; if (label != null) label.text = mValue.Length == 0 ? mDefaultText : mValue; }
    }
}

public class UIToggle : MonoBehaviour
{
    public static UIToggle current;

    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] bool mIsActive = false;

    public bool value
    {
        get { return mIsActive; }
        set
        {
            if (mIsActive == value) return;
            mIsActive = value;
            UIToggle before = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = before;
        }
    }
}

public class UISlider : MonoBehaviour
{
    [SerializeField] protected float mValue = 1f;

    /// <summary>
    /// Setting the value only clamps it to 0..1 and stores it; NGUI's slider also redraws its
    /// foreground and runs its onChange delegates when the value changes.
    /// </summary>
    public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

public class UIScrollBar : UISlider
{
}

public class UIButton : MonoBehaviour
{
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    public string normalSprite;
    public Color defaultColor = Color.white;

    void OnClick()
    {
        if (!enabled) return;
        UIButton before = current;
        current = this;
        EventDelegate.Execute(onClick);
        current = before;
    }
}

/// <summary>
/// The empty body does no scaling on hover or press, unlike NGUI's UIButtonScale, which tweens the
/// target's scale.
/// </summary>
public class UIButtonScale : MonoBehaviour
{
}
