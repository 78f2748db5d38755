/*
 * Tracks the player's chosen avatar. The Initialize coroutine waits until InitDataManager has
 * loaded its data, then takes the avatar list and default id from it, preloads textures and picks
 * the profile's avatar. Each change made through the CurrentAvatar setter raises onAvatarChange
 * and restarts a timer that later sends the choice to the server. A failed send falls back to the
 * profile's avatar. A received user profile resets the avatar through the same setter. AvatarModel
 * loads its texture from TextureManager on demand, and AvatarData is the shape in which the avatar
 * list arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Galmetec.ServerEngine.Client;
using Galmetec.ServerEngine.Client.Model;

public class AvatarManager : Singleton<AvatarManager>
{
    public static Action onAvatarChange;

    [SerializeField]
    public List<AvatarModel> AvailableAvatars;
    public string DefaultAvatarId;
    private AvatarModel _current;
    private AvatarModel _defaultAvatar;
    public float syncAvatarChangeDelay = 5f;

    public AvatarModel CurrentAvatar
    {
        get
        {
            // List.Find returns null when no avatar has DefaultAvatarId, so the getter can still
            // return null.
            if (_current == null)
                _current = AvailableAvatars.Find(obj => obj.AvatarId == DefaultAvatarId);

            return _current;
        }

        set
        {
            // reset the default image if needed
            if (value == null)
            {
                // A null value stands for the default, so setting null while the default is current
                // changes nothing.
                value = AvailableAvatars.Find(obj => obj.AvatarId == DefaultAvatarId);
            }

            // Only a different instance counts as a change; assigning the current instance again
            // raises no event and schedules no sync.
            if (!ReferenceEquals(_current, value))
            {
                _current = value;

                if (onAvatarChange != null)
                    onAvatarChange();

                ScheduleSyncAvatarChange();
            }
        }
    }

    public bool IsCurrentDefault()
    {
        return CurrentAvatar.AvatarId == DefaultAvatarId;
    }

    public bool IsDefault(string avatarId)
    {
        return avatarId == DefaultAvatarId;
    }

    /// <summary>
    /// Assigned only in Initialize, so it stays null until the data has loaded, and the lookups
    /// below can return null before then.
    /// </summary>
    public AvatarModel DefaultAvatar { get { return _defaultAvatar; } private set { _defaultAvatar = value; } }

    public AvatarModel GetAvatarByRank(int rank)
    {
        AvatarModel item = null;
        // Because of short-circuiting, the list is searched only when rank lies between MaxRank
        // and MinRank inclusive; a rank outside that range or with no matching avatar yields
        // DefaultAvatar.
        if (rank > UserProfile.MinRank || rank < UserProfile.MaxRank || (item = AvailableAvatars.FirstOrDefault(avatar => avatar.requiredRank == rank)) == null)
        {
            return DefaultAvatar;
        }
        return item;
    }

    public AvatarModel GetAvatarByName(string avatarId)
    {
        AvatarModel item = null;
        if ((item = AvailableAvatars.FirstOrDefault(avatar => avatar.AvatarId == avatarId)) == null)
        {
            return DefaultAvatar;
        }
        return item;
    }

    void Start()
    {
        // The matching removal in OnDestroy keeps the event from calling into a destroyed manager.
        PersistentSingleton<ServiceManager>.instance.onUserProfileRecieve += UserProfileReceived;
        StartCoroutine(Initialize());
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (PersistentSingleton<ServiceManager>.instance != null)
            PersistentSingleton<ServiceManager>.instance.onUserProfileRecieve -= UserProfileReceived;
    }

    void UserProfileReceived(UserProfile obj)
    {
        // change the avatar if needed
        CurrentAvatar = GetProfileAvatar();
    }

    IEnumerator Initialize()
    {
        // wait for data
        while (PersistentSingleton<InitDataManager>.instance == null || !PersistentSingleton<InitDataManager>.instance.DataLoaded)
            yield return new WaitForEndOfFrame();

        AvatarData data = PersistentSingleton<InitDataManager>.instance.AvatarData;

        if (data != null)
        {
            AvailableAvatars = data.AvaiableAvatars;
            DefaultAvatarId = data.DefaultAvatarId;

            // preload textures
            foreach (AvatarModel avatar in AvailableAvatars)
                avatar.Load();

            // try to change the avatar based on the current profile	
            _current = GetProfileAvatar();
            DefaultAvatar = AvailableAvatars.Find(item => item.AvatarId == DefaultAvatarId);
        }
    }

    AvatarModel GetProfileAvatar()
    {
        UserProfile profile = ServiceManager.OutGameUserProfile;
        if (profile != null && !string.IsNullOrEmpty(profile.Avatar))
        {
            return AvailableAvatars.Find(obj => obj.AvatarId == profile.Avatar);
        }

        return null;
    }

    void ScheduleSyncAvatarChange()
    {
        // Restarting the timer batches changes: three changes within syncAvatarChangeDelay send a
        // single sync, timed from the last change.
        CancelInvoke("SyncAvatarChange");
        Invoke("SyncAvatarChange", syncAvatarChangeDelay);
    }

    void SyncAvatarChange()
    {
        // server avatar is a string where default is "" so we dont need to account for that
        if (CurrentAvatar.AvatarId != ServiceManager.OutGameUserProfile.Avatar)
        {
            ServiceManager.OutGameUserProfile.SyncAvatarChange(CurrentAvatar.AvatarId, success =>
                {
                    // Reverting through the setter schedules another sync, but the profile's
                    // avatar then matches, so nothing is sent.
                    if (!success)
                        CurrentAvatar = GetProfileAvatar();
                });
        }
    }
}

[System.Serializable]
public class AvatarModel
{
    public string AvatarId;
    [Pathfinding.Serialization.JsonFx.JsonIgnore]
    private Texture2D _Texture;
    public Texture2D Texture
    {
        get
        {
            // If preloading has not run yet, or returned no texture, the texture is requested
            // again on each access.
            if (_Texture == null)
                Load();

            return _Texture;
        }
    }

    /// <summary>
    /// 0,-1 for default, otherwise the rank required
    /// </summary>
    public int requiredRank = -1;

    public void Load()
    {
        _Texture = Singleton<TextureManager>.instance.GetTexture(AvatarId);
    }
}

[System.Serializable]
public class AvatarData
{
    /// <summary>
    /// Replaces the inspector-assigned list once Initialize reads the data.
    /// </summary>
    public List<AvatarModel> AvaiableAvatars;
    public string DefaultAvatarId;
}
