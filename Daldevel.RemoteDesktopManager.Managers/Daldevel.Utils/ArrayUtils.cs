namespace Daldevel.Utils;

public static class ArrayUtils
{
    /// <summary>
    /// Null and zero length both count as empty, so callers need no separate null check.
    /// </summary>
    public static bool IsNullOrEmpty<T>(T[] array)
    {
        return array == null || array.Length == 0;
    }
}
