using System.Text;

public static class StringUtilities
{
    private const string CODE_CHARACTERS = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

    /// <summary>
    /// A random code of letters and digits of the given length.
    /// </summary>
    public static string GenerateRandomCode(int length)
    {
        StringBuilder code = new StringBuilder(length);
        for (int i = 0; i < length; i++)
        {
            code.Append(CODE_CHARACTERS[UnityEngine.Random.Range(0, CODE_CHARACTERS.Length)]);
        }
        return code.ToString();
    }
}
