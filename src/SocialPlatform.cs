/// <summary>The social service the device signs in with (None: no social sign-in).</summary>
public enum SocialPlatform
{
    None,
    GameCenter,
    GooglePlayGameServices
}

public enum LeaderboardType
{
    ExperienceEarned,
    MatchesWon,
    TotalKills
}

public enum SharingPlatform
{
    Facebook,
    Twitter
}

public enum SharingSubject
{
    Rewards,
    Scores,
    Profile
}
