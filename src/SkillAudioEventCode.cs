/// <summary>
/// Names the skill audio events; GetAudioEvent appends the member's name after the skill's name.
/// </summary>
public enum SkillAudioEventCode
{
    ThornsAppear,
    TrollEarthquke,
    EyeOTSExplosion,
    HailstormColdExplosion
}
