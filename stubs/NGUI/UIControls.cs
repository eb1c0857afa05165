// Replacement for NGUI: the controls (UIButton, UIImageButton, UIToggle, UIEventTrigger, UIInput,
// UIProgressBar, UISlider). Clicks and typing come from the host, which runs their delegate lists.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    [SerializeField] private bool mIsEnabled = true;
    public List<EventDelegate> onClick = new List<EventDelegate>();

    public bool isEnabled
    {
        get { return mIsEnabled; }
        set { mIsEnabled = value; }
    }
}

public class UIImageButton : MonoBehaviour
{
    [SerializeField] private bool mIsEnabled = true;

    public bool isEnabled
    {
        get { return mIsEnabled; }
        set { mIsEnabled = value; }
    }
}

public class UIToggle : MonoBehaviour
{
}

public class UIEventTrigger : MonoBehaviour
{
    // The trigger whose onClick is running (the host sets it when it clicks).
    public static UIEventTrigger current;

    public List<EventDelegate> onClick = new List<EventDelegate>();
}

public class UIInput : MonoBehaviour
{
    public static UIInput current;

    [SerializeField] private string mValue = "";
    public string defaultText = "";
    public List<EventDelegate> onSubmit = new List<EventDelegate>();

    public string value
    {
        get { return mValue; }
        set { mValue = value ?? ""; }
    }

    // Runs onSubmit with current set to this input.
    public void Submit()
    {
        UIInput previous = current;
        current = this;
        try
        {
            EventDelegate.Execute(onSubmit);
        }
        finally
        {
            current = previous;
        }
    }
}

public class UIProgressBar : MonoBehaviour
{
    public static UIProgressBar current;

    [SerializeField] private float mValue = 1f;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    // Clamped to 0..1; a change runs onChange with current set to this bar.
    public float value
    {
        get { return mValue; }
        set
        {
            float clamped = Mathf.Clamp01(value);
            if (clamped == mValue)
            {
                return;
            }
            mValue = clamped;
            UIProgressBar previous = current;
            current = this;
            try
            {
                EventDelegate.Execute(onChange);
            }
            finally
            {
                current = previous;
            }
        }
    }
}

public class UISlider : UIProgressBar
{
}
