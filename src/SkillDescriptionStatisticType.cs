/// <summary>What a value of a skill's description gives.</summary>
public enum SkillDescriptionStatisticType
{
    Damage,
    PowerBoost,
    MovementSpeedBonus,
    PotionFlask,
    Heal,
    DamageYenCage,
    Slow,
    DamageDecraseOnNextHit,
    WallLength,
    DamageRaven
}
