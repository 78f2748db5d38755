using System;
using Galmetec.ServerEngine.Client;
using Galmetec.ServerEngine.Client.Model;
using Galmetec.ServerEngine.Client.Threading;

/// <summary>
/// The game's link to its server: the logged-in user and profile, the services, and the queue
/// that runs their calls.
/// </summary>
public class ServiceManager : PersistentSingleton<ServiceManager>
{
    public static User User;

    public static UserProfile OutGameUserProfile;

    public event Action<UserProfile> onUserProfileRecieve;

    public readonly UserService UserService = new UserService();

    public readonly ServiceCallbackManager ServiceCallbackManager = new ServiceCallbackManager();

    private void Update()
    {
        ServiceCallbackManager.Update();
    }

    public void SetUserProfile(UserProfile profile)
    {
        OutGameUserProfile = profile;
        if (onUserProfileRecieve != null)
        {
            onUserProfileRecieve(profile);
        }
    }

    /// <summary>Asks the server to salvage the item; the callback gets the reagents it gave (null when refused).</summary>
    public void SalvageItem(Action<object, AsyncTask> callback, string itemId)
    {
        int userId = OutGameUserProfile.UserId;
        ServiceCallbackManager.AddTask(new AsyncTask { TaskMethod = () => UserService.SalvageItem(userId, itemId), Callback = callback });
    }

    protected override void OnDestroy()
    {
        if (instance == this)
        {
            User = null;
            OutGameUserProfile = null;
        }
        base.OnDestroy();
    }
}
