/// <summary>
/// The extension form of string.IsNullOrEmpty: it returns true for null or empty text.
/// </summary>
public static class StringExtensions
{
    public static bool IsEmptyOrNull(this string text)
    {
        return string.IsNullOrEmpty(text);
    }
}
