// The account stats rows name the quality enum GameQuality, the skills QualityManager.Quality.
global using GameQuality = QualityManager.Quality;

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

    /// <summary>The screen's size when the game started, before a quality setting lowers it.</summary>
    public static int StartScreenWidth = UnityEngine.Screen.width;

    public static int StartScreenHeight = UnityEngine.Screen.height;
}
