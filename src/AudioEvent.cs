/// <summary>A sound of a skill, named by the skill and its event.</summary>
public class AudioEvent
{
    public AudioEvent(string name)
    {
        Name = name;
    }

    public string Name { get; private set; }
}
