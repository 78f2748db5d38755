/*
 * Names the GUI and announcer sounds and takes play requests for them and for special events at a
 * position or following a transform. Every method body is empty; IsGUIPlaying always reports that
 * nothing is playing.
 */
using Assets._Controllable.BasicEntity;
using UnityEngine;

public enum GUIAudioEventCode
{
    HERO_LEVELUP,
    HERO_RESURRECT
}

public enum AnnouncerAudioEventCode
{
    VICTORY,
    DEFEAT
}

/// <summary>The game's sound: plays nothing here.</summary>
public class AudioManager : Singleton<AudioManager>
{
    public void PlayGUI(GUIAudioEventCode code)
    {
    }

    public bool IsGUIPlaying(GUIAudioEventCode code)
    {
        // Always false, whatever the code.
        return false;
    }

    public void PlayAnnouncer(AnnouncerAudioEventCode code)
    {
    }

    public void PlaySpecialEvent(IEntityControllable owner, AudioEvent audioEvent, Vector3 position, float duration)
    {
    }

    public void PlaySpecialEvent(IEntityControllable owner, AudioEvent audioEvent, Transform follow, float duration)
    {
    }
}
