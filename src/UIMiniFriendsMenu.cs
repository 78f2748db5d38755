using _GUI._Daikon.Core;

/// <summary>
/// The friends panel beside the menus: the header shows and hides it with itself and disables it
/// while matchmaking; its container holds the open list.
/// </summary>
public class UIMiniFriendsMenu : UIElement
{
    public static UIMiniFriendsMenu instance;

    public dfControl MiniFriendsMenuContainer;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    /// <summary>The list starts closed.</summary>
    public void Init()
    {
        MiniFriendsMenuContainer.Hide();
    }

    public void Enable()
    {
        Control.Enable();
    }

    public void Disable()
    {
        Control.Disable();
    }
}
