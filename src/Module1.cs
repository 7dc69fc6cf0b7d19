/*
 * Turns a string into another by XOR-ing each character with an integer key, but only when the
 * caller is in this same assembly; otherwise it returns null.
 */
using System.Text;
using System.Reflection;

internal class Module1
{
    public static string SERT(string e, int n)
    {
        if (Assembly.GetExecutingAssembly().FullName == Assembly.GetCallingAssembly().FullName)
        {
            StringBuilder builder = new StringBuilder();
            for (int index = 0; index < e.Length; index++)
            {
                // The char cast keeps the low 16 bits of the XOR, so applying the same key twice
                // gives back the input.
                builder.Append((char)(e[index] ^ n));
            }
            return builder.ToString();
        }
        return null;
    }
}
