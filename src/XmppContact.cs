/// <summary>A friend on the player's chat roster.</summary>
public class XmppContact
{
    public string Name;
}
