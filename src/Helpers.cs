/*
 * Small shared helpers: a per-tool table of named codes, the sessions path and config reads, phone
 * formatting, inclusive random numbers, tree walking, and WebView2 lookups that return null
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using WebView2.DevTools.Dom;

namespace Obsalin
{
    public static class App
    {
        public static string PathSessions = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Obsalin", "Sessions") + Path.DirectorySeparatorChar;
        private static readonly Dictionary<string, string> Codes = new Dictionary<string, string>();

        // Registers the code of one of the tool's objects (selectors, scripts) under its name.
        public static void IsiListKode(int toolId, int objId, string code, string value)
        {
            // Keys join tool id and code, so objId plays no part and a repeated code overwrites
            // the earlier value.
            lock (Codes) Codes[toolId + "|" + code] = value;
        }

        public static string ProsesCode(int toolId, string code)
        {
            // An unknown code gives an empty string, never null.
            lock (Codes) return Codes.TryGetValue(toolId + "|" + code, out var value) ? value : "";
        }
    }

    public static class AppConfigHelper
    {
        public static string LastCategory() => ConfigurationManager.AppSettings["LastCategory"] ?? "";

        public static string LastTarget() => ConfigurationManager.AppSettings["LastTarget"] ?? "";
    }

    public static class StringHelper
    {
        /// <summary>
        /// Null becomes an empty string, which does not parse.
        /// </summary>
        public static bool IsNumber(object value) => long.TryParse(Convert.ToString(value), out _);

        // Keeps the digits; initials (comma separated) the number must start with; '#' in format takes one digit each.
        public static string FormatPhone(this string phone, string format, string initials)
        {
            var digits = new string((phone ?? "").Where(char.IsDigit).ToArray());
            var prefixes = (initials ?? "").Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Example: phone "(081) 234-567" with initials "08,62" keeps 081234567, which starts
            // with 08 and so passes; with no initials every non-empty number passes.
            if (digits == "" || (prefixes.Length > 0 && !prefixes.Any(digits.StartsWith)))
                return "";
            if (string.IsNullOrEmpty(format) || !format.Contains('#'))
                return digits;
            var i = 0;
            // Format "####-###" then yields 0812-345, and the two digits left over, 67, are
            // appended: 0812-34567; # marks with no digit left are dropped.
            var formatted = new string(format.Select(c => c == '#' && i < digits.Length ? digits[i++] : c).Where(c => c != '#').ToArray());
            return formatted + digits.Substring(i);
        }
    }

    public class RandomGenerator
    {
        private static readonly Random Random = new Random();

        public int RandomNumber(int min, int max)
        {
            // max + 1 makes both bounds reachable, so (3, 5) gives 3, 4 or 5; the shared Random is
            // locked because it is not thread-safe.
            lock (Random) return Random.Next(min, max + 1);
        }
    }

    public static class TreeviewHelper
    {
        /// <summary>
        /// Depth-first, each node before its children.
        /// </summary>
        public static IEnumerable<TreeNode> Descendants(TreeNodeCollection nodes) =>
            nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Descendants(n.Nodes)));
    }

    public static class WebView2Helper
    {
        public static async Task<WebView2.DevTools.Dom.HtmlElement> FindElementSafe(this WebView2DevToolsContext context, string xpath, bool first)
        {
            try
            {
                var found = await context.XPathAsync(xpath);
                // first picks the first match, otherwise the last; no match or an exception gives
                // null.
                return found.Length > 0 ? found[first ? 0 : found.Length - 1] : null;
            }
            catch
            {
                return null;
            }
        }

        public static async Task<string> ClearCache(Microsoft.Web.WebView2.WinForms.WebView2 webView)
        {
            // Reuses the view's context when it has one; the return value is the current address,
            // or null when there is none.
            var context = webView.DevToolsContext ?? await webView.CoreWebView2.CreateDevToolsContextAsync();
            await context.ClearBrowserCache();
            return webView.Source?.ToString();
        }
    }
}
