using System.Text;

/// <summary>
/// Random helpers on top of UnityEngine.Random.
/// </summary>
public static class RandomUtils
{
    /// <summary>
    /// A string of the given length made of characters picked from _chars.
    /// </summary>
    public static string Random(string _chars, int _length)
    {
        StringBuilder builder = new StringBuilder(_length);
        for (int i = 0; i < _length; i++)
        {
            builder.Append(_chars[UnityEngine.Random.Range(0, _chars.Length)]);
        }

        return builder.ToString();
    }
}
