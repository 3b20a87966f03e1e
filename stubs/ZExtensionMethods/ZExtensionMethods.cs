// Stand-in for Z.ExtensionMethods, which is not served here: the two extensions the project calls,
// declared like the library's own in the global namespace.
using System.Linq;

namespace Z.ExtensionMethods { }

public static class ZExtensionMethods
{
    public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);

    public static bool In<T>(this T value, params T[] values) => values.Contains(value);
}
