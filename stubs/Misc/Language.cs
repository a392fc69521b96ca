// Replacement for the localization helper: KEY=Text lines read from Resources/Language.txt beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public static class Language
{
    private static Dictionary<string, string> dTexts;

    /// <summary>The text of the key, or the key itself when it is missing.</summary>
    public static string Get(string _sKey)
    {
        if (dTexts == null)
        {
            string sPath = Path.Combine(AppContext.BaseDirectory, "Resources", "Language.txt");
            dTexts = File.Exists(sPath)
                ? File.ReadAllLines(sPath).Where(l => l.Contains('=')).ToDictionary(l => l.Substring(0, l.IndexOf('=')).Trim(), l => l.Substring(l.IndexOf('=') + 1))
                : new Dictionary<string, string>();
        }
        return dTexts.TryGetValue(_sKey, out string sText) ? sText : _sKey;
    }
}
