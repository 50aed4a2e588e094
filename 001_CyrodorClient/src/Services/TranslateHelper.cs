/*
 * Looks up localized text by key through the shared localization resource manager and lets callers
 * switch its culture; blank keys return an empty string.
 */
using System.Globalization;

namespace Cyrodor.Client.Services;

public static class TranslateHelper
{
    public static string Translate(string key)
    {
        if (string.IsNullOrWhiteSpace(key))
            return string.Empty;

        // If the lookup gives null or a non-string value, the key is returned in brackets, e.g.
        // "Save" becomes "[Save]".
        return LocalizationResourceManager.Instance[key] as string ?? $"[{key}]";
    }

    public static string Translate(string key, params object[] args)
    {
        var template = Translate(key);
        return string.Format(template, args);
    }

    public static void SetCulture(CultureInfo culture)
    {
        LocalizationResourceManager.Instance.SetCulture(culture);
    }
}
