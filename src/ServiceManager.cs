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

    public readonly ScoreBoardService ScoreBoardService = new ScoreBoardService();

    private void Update()
    {
        ServiceCallbackManager.Update();
    }

    /// <summary>
    /// Runs the server call on the next frame and hands its result (null when the call failed)
    /// to the callback, with the caller's state on the task.
    /// </summary>
    public void Optimal(Func<object> call, Action<object, AsyncTask> callback, object state)
    {
        ServiceCallbackManager.AddTask(new AsyncTask { TaskMethod = call, Callback = callback, State = state });
    }

    /// <summary>
    /// The server grants the bonus once a day: the result is true when granted, and the profile
    /// then takes the reagents the server holds, announced as a received profile (the header shows them).
    /// </summary>
    public void AddBonusReagents(BonusType type, Action<object, AsyncTask> callback)
    {
        int userId = User.UserId;
        Optimal(() => UserService.AddBonusReagents(userId, type.ToString()), (result, task) =>
        {
            if (result is bool && (bool)result)
            {
                Optimal(() => UserService.GetUserProfile(userId), OnBonusProfileRecieve, null);
            }
            callback(result, task);
        }, null);
    }

    private void OnBonusProfileRecieve(object result, AsyncTask task)
    {
        UserProfile profile = result as UserProfile;
        if (profile != null)
        {
            OutGameUserProfile.Reagents = profile.Reagents;
            SetUserProfile(OutGameUserProfile);
        }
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
