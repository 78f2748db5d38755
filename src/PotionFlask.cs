/// <summary>The size of a potion; a Mini flask works at half strength.</summary>
public enum PotionFlask
{
    Mini,
    Normal
}
