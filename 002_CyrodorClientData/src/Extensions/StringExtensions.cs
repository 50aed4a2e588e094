namespace Cyrodor.Client.Data.Extensions
{
  public static class StringExtensions
  {
    /// <summary>
    /// The text without its white space, e.g. "Shop Salt Loader" gives "ShopSaltLoader".
    /// </summary>
    public static string RemoveWhiteSpace(this string text)
    {
      return new string(text.Where(i => !char.IsWhiteSpace(i)).ToArray());
    }
  }
}
