// Stand-in for Z.ExtensionMethods, which no registry here serves: its namespace and the one extension the plug-in calls.
namespace Z.ExtensionMethods
{
}

public static class Extensions
{
    public static bool IsNullOrEmpty(this string text)
    {
        return string.IsNullOrEmpty(text);
    }
}
