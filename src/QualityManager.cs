/// <summary>The graphics quality the game runs at.</summary>
public class QualityManager : Singleton<QualityManager>
{
    public enum Quality
    {
        Low,
        Medium,
        High
    }

    public Quality GameQuality = Quality.Medium;
}
