// The social manager as far as the match summary calls it, until the social login issue brings
// src/SocialManager.cs into the build (then this file goes).
public enum SharingPlatform
{
    Facebook,
    Twitter
}

public enum SharingSubject
{
    Scores
}

public class SocialManager : PersistentSingleton<SocialManager>
{
    public void ShowRateAppPopup()
    {
    }

    public void Share(SharingPlatform platform, SharingSubject subject)
    {
    }
}
