// Stand-in for the Daikon Forge GUI library (DFGUI): the controls the game uses (label, rich text
// label, button, textbox, panel, scroll panel, checkbox, tab strip, progress bar). Each holds its
// state and raises its events; nothing is drawn.
using UnityEngine;

public class dfLabel : dfControl
{
    private string _text = "";

    public event PropertyChangedEventHandler<string> TextChanged;

    public string Text
    {
        get { return _text; }
        set
        {
            value = value ?? "";
            if (_text == value)
            {
                return;
            }
            _text = value;
            TextChanged?.Invoke(this, value);
        }
    }

    // The game's copy: the language key of the text; a loaded language re-localizes the label.
    public string LocalizationKey { get; set; }

    public dfFontBase Font { get; set; }
    public dfAtlas Atlas { get; set; }
    public Color32 BottomColor { get; set; } = new Color32(255, 255, 255, 255);
    public float TextScale { get; set; } = 1f;

    internal void Localize()
    {
        if (!string.IsNullOrEmpty(LocalizationKey))
        {
            string value = dfLanguageManager.GetValue(LocalizationKey);
            if (!string.IsNullOrEmpty(value))
            {
                Text = value;
            }
        }
    }
}

public class dfRichTextLabel : dfControl
{
    public string Text { get; set; } = "";
    public int FontSize { get; set; } = 16;
}

public class dfButton : dfControl
{
    public string Text { get; set; } = "";
}

public class dfTextbox : dfControl
{
    private string _text = "";

    public event PropertyChangedEventHandler<string> TextChanged;

    public string Text
    {
        get { return _text; }
        set
        {
            value = value ?? "";
            if (_text == value)
            {
                return;
            }
            _text = value;
            TextChanged?.Invoke(this, value);
        }
    }

    public Color32 SelectionBackgroundColor { get; set; }
}

public class dfPanel : dfControl
{
    public Vector2 MaximumSize { get; set; }
}

public class dfScrollPanel : dfControl
{
    public Vector2 ScrollPosition { get; set; }
}

public class dfCheckbox : dfControl
{
    private bool _isChecked;

    public event PropertyChangedEventHandler<bool> CheckChanged;

    // Checkboxes sharing a GroupContainer act as radio buttons: checking one unchecks the others.
    public dfControl GroupContainer { get; set; }

    public bool IsChecked
    {
        get { return _isChecked; }
        set
        {
            if (_isChecked == value)
            {
                return;
            }
            _isChecked = value;
            if (value && GroupContainer != null)
            {
                foreach (dfCheckbox other in GroupContainer.GetComponentsInChildren<dfCheckbox>())
                {
                    if (other != this && other.GroupContainer == GroupContainer)
                    {
                        other.IsChecked = false;
                    }
                }
            }
            CheckChanged?.Invoke(this, value);
        }
    }

    // A click toggles the box; in a group it only checks it.
    protected override void OnClick(dfMouseEventArgs args)
    {
        IsChecked = GroupContainer != null || !_isChecked;
        base.OnClick(args);
    }
}

public class dfTabstrip : dfControl
{
    private int _selectedIndex;

    public event PropertyChangedEventHandler<int> SelectedIndexChanged;

    public int SelectedIndex
    {
        get { return _selectedIndex; }
        set
        {
            if (_selectedIndex == value)
            {
                return;
            }
            _selectedIndex = value;
            SelectedIndexChanged?.Invoke(this, value);
        }
    }
}

public class dfProgressBar : dfControl
{
    private float _value;

    public float MinValue { get; set; }
    public float MaxValue { get; set; } = 1f;
    public Color32 ProgressColor { get; set; } = new Color32(255, 255, 255, 255);

    // Kept between MinValue and MaxValue.
    public float Value
    {
        get { return _value; }
        set { _value = Mathf.Clamp(value, MinValue, MaxValue); }
    }
}
