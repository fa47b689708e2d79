public static class StringExtensions
{
	/// <summary>
	/// The string cut to maxLength characters; a shorter one, or null, is left as it is.
	/// </summary>
	public static string Truncate(this string value, int maxLength)
	{
		return value == null || value.Length <= maxLength ? value : value.Substring(0, maxLength);
	}
}
