// Stand-in for the Daikon Forge GUI library (DFGUI): dfControl, the base of every control, with
// its event delegates and event arguments. Controls hold their state and raise their events;
// layout and drawing are not rebuilt. Child controls are the controls on the child transforms,
// ordered by zindex. The host clicks with DoClick() (and presses with DoMouseDown()/DoMouseUp()).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public delegate void MouseEventHandler(dfControl control, dfMouseEventArgs mouseEvent);
public delegate void PropertyChangedEventHandler<T>(dfControl control, T value);

public enum dfMouseButtons
{
    None = 0,
    Left = 1,
    Right = 2,
    Middle = 4
}

public class dfMouseEventArgs
{
    public dfMouseEventArgs(dfControl source)
        : this(source, dfMouseButtons.Left, 1, new Ray(), Vector2.zero, 0f)
    {
    }

    public dfMouseEventArgs(dfControl source, dfMouseButtons buttons, int clicks, Ray ray, Vector2 position, float wheelDelta)
    {
        Source = source;
        Buttons = buttons;
        Clicks = clicks;
        Ray = ray;
        Position = position;
        WheelDelta = wheelDelta;
    }

    public dfControl Source { get; private set; }
    public dfMouseButtons Buttons { get; private set; }
    public int Clicks { get; private set; }
    public Ray Ray { get; private set; }
    public Vector2 Position { get; private set; }
    public float WheelDelta { get; private set; }
    public bool Used { get; private set; }

    public void Use()
    {
        Used = true;
    }
}

public class dfControl : MonoBehaviour
{
    // The game's copy made this field public (stock DFGUI keeps it protected).
    public int zindex;

    private bool _isVisible = true;
    private bool _isEnabled = true;
    private bool _isInteractive = true;
    private Vector3 _relativePosition;
    private Vector2 _size;
    private Color32 _color = new Color32(255, 255, 255, 255);
    private dfLanguageManager _languageManager;

    public event MouseEventHandler Click;
    public event MouseEventHandler MouseDown;
    public event MouseEventHandler MouseUp;
    public event PropertyChangedEventHandler<Vector2> SizeChanged;
    public event PropertyChangedEventHandler<bool> IsVisibleChanged;
    public event PropertyChangedEventHandler<bool> ControlShown;
    public event PropertyChangedEventHandler<bool> ControlHidden;

    // The game reads this publicly; found on first use among the live language managers.
    public dfLanguageManager languageManager
    {
        get
        {
            if (_languageManager == null)
            {
                _languageManager = FindObjectOfType<dfLanguageManager>();
            }
            return _languageManager;
        }
        set { _languageManager = value; }
    }

    // A control inside a hidden parent is hidden too; setting it changes the control's own flag.
    public bool IsVisible
    {
        get { return _isVisible && (Parent == null || Parent.IsVisible); }
        set
        {
            if (_isVisible == value)
            {
                return;
            }
            _isVisible = value;
            IsVisibleChanged?.Invoke(this, value);
            (value ? ControlShown : ControlHidden)?.Invoke(this, value);
        }
    }

    // "new": the engine stand-in in this assembly has an internal Component.IsEnabled of its own.
    public new bool IsEnabled
    {
        get { return _isEnabled; }
        set { _isEnabled = value; }
    }

    public bool IsInteractive
    {
        get { return _isInteractive; }
        set { _isInteractive = value; }
    }

    public bool HasFocus
    {
        get { return dfGUIManager.ActiveControl == this; }
    }

    // Relative to the parent's top-left corner, y down.
    public Vector3 RelativePosition
    {
        get { return _relativePosition; }
        set { _relativePosition = value; }
    }

    // Relative to the parent's top-left corner, y up (the pivot is taken as top-left).
    public Vector3 Position
    {
        get { return new Vector3(_relativePosition.x, -_relativePosition.y, _relativePosition.z); }
        set { _relativePosition = new Vector3(value.x, -value.y, value.z); }
    }

    public Vector2 Size
    {
        get { return _size; }
        set
        {
            if (_size == value)
            {
                return;
            }
            _size = value;
            SizeChanged?.Invoke(this, value);
        }
    }

    public float Width
    {
        get { return _size.x; }
        set { Size = new Vector2(value, _size.y); }
    }

    public float Height
    {
        get { return _size.y; }
        set { Size = new Vector2(_size.x, value); }
    }

    public Color32 Color
    {
        get { return _color; }
        set { _color = value; }
    }

    public dfControl Parent
    {
        get
        {
            Transform parent = transform.parent;
            return parent == null ? null : parent.GetComponent<dfControl>();
        }
    }

    public dfList<dfControl> Controls
    {
        get
        {
            List<dfControl> children = new List<dfControl>();
            for (int i = 0; i < transform.childCount; i++)
            {
                dfControl control = transform.GetChild(i).GetComponent<dfControl>();
                if (control != null)
                {
                    children.Add(control);
                }
            }
            // OrderBy is stable: by zindex, then by place in the hierarchy.
            dfList<dfControl> list = new dfList<dfControl>();
            list.AddRange(children.OrderBy(c => c.zindex));
            return list;
        }
    }

    public void Show()
    {
        IsVisible = true;
    }

    public void Hide()
    {
        IsVisible = false;
    }

    public void Enable()
    {
        IsEnabled = true;
    }

    public void Disable()
    {
        IsEnabled = false;
    }

    public void Focus()
    {
        dfGUIManager.SetFocus(this);
    }

    public void PerformLayout()
    {
    }

    // The game's copy adds a bool overload (dfButton.Invalidate(true)); nothing is drawn here.
    public void Invalidate(bool force = false)
    {
    }

    // Absolute rectangle: the relative positions summed up the parent chain, y down.
    public Rect GetScreenRect()
    {
        Vector3 position = Vector3.zero;
        for (dfControl c = this; c != null; c = c.Parent)
        {
            position += c._relativePosition;
        }
        return new Rect(position.x, position.y, _size.x, _size.y);
    }

    public T AddControl<T>() where T : dfControl
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.transform.parent = transform;
        T control = go.AddComponent<T>();
        control.zindex = Controls.Count - 1;
        return control;
    }

    public dfControl AddControl(dfControl child)
    {
        int count = Controls.Count;
        child.transform.parent = transform;
        child.zindex = count;
        return child;
    }

    public dfControl AddPrefab(GameObject prefab)
    {
        GameObject go = (GameObject)Instantiate(prefab);
        dfControl control = go.GetComponent<dfControl>();
        if (control == null)
        {
            Destroy(go);
            throw new System.InvalidCastException("The prefab " + prefab.name + " has no dfControl");
        }
        go.name = prefab.name;
        return AddControl(control);
    }

    public void RemoveControl(dfControl child)
    {
        RemoveControl(child, false);
    }

    // The game's copy: removes the child and, when destroy is true, destroys its GameObject.
    public void RemoveControl(dfControl child, bool destroy)
    {
        if (child == null || child.transform.parent != transform)
        {
            return;
        }
        child.transform.parent = null;
        if (destroy)
        {
            Destroy(child.gameObject);
        }
    }

    // The game's copy: removes and destroys every child control.
    public void Clear()
    {
        foreach (dfControl child in Controls)
        {
            RemoveControl(child, true);
        }
    }

    // Host input. Delivered only to a visible, enabled, interactive control; returns whether it was.
    public bool DoClick()
    {
        return Deliver(OnClick);
    }

    public bool DoMouseDown()
    {
        return Deliver(args => MouseDown?.Invoke(this, args));
    }

    public bool DoMouseUp()
    {
        return Deliver(args => MouseUp?.Invoke(this, args));
    }

    protected virtual void OnClick(dfMouseEventArgs args)
    {
        Click?.Invoke(this, args);
    }

    private bool Deliver(System.Action<dfMouseEventArgs> raise)
    {
        if (!_isVisible || !_isEnabled || !_isInteractive)
        {
            return false;
        }
        raise(new dfMouseEventArgs(this));
        return true;
    }
}
