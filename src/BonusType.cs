/// <summary>What a bonus of reagents is granted for.</summary>
public enum BonusType
{
    Ad
}
