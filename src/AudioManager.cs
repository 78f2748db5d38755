using Assets._Controllable.BasicEntity;
using UnityEngine;

/// <summary>The game's sound: plays nothing here.</summary>
public class AudioManager : Singleton<AudioManager>
{
    public void PlaySpecialEvent(IEntityControllable owner, AudioEvent audioEvent, Vector3 position, float duration)
    {
    }

    public void PlaySpecialEvent(IEntityControllable owner, AudioEvent audioEvent, Transform follow, float duration)
    {
    }
}
