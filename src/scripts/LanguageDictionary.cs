/*
 * Maps UI keys to Portuguese text when the saved language setting is 1; any other setting, or a
 * key missing from the table, returns the key itself unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanguageDictionary {
    static Dictionary<string, string> portuguese = new Dictionary<string, string>
    {
        {"Level", "Nível"},
        {"Station", "Estação"},
        {"Bank", "Banco"},
        {"DUEL", "DUELO"}
    };

    //idioma salvo: 0 inglês, 1 português
    public static string GetTranslation(string key) {
        string text;
        if (PlayerPrefs.GetInt("language") == 1 && portuguese.TryGetValue(key, out text))
        {
            return text;
        }
        return key;
    }
}
