/*
 * Looks up localised strings and sprites by entry name from a single ScriptableObject asset loaded
 * from Resources on first use. Each serialized entry stores one text and one sprite per supported
 * language; both lookups scan the list for a case-insensitive name match and then pick the field
 * for the requested language.
 */
using System.Linq;
using UnityEngine;

public class StringLanguageLibrary : ScriptableObject
{
    [SerializeField]
    private Font japaneseFont;

    #region Singleton
    private static StringLanguageLibrary _instance;
    public static StringLanguageLibrary Instance
    {
        get
        {
            // Resources.Load returns null when no asset named stringlibrary exists, so in that
            // case the load is retried on every access.
            if (_instance == null)
                _instance = Resources.Load<StringLanguageLibrary>("stringlibrary");

            return _instance;
        }
    }
    #endregion

    [SerializeField]
    private System.Collections.Generic.List<StringEntry> stringEntires = new System.Collections.Generic.List<StringEntry>();

    public Font JapaneseFont
    {
        get { return japaneseFont; }
    }

    public string GetString(string name, Language language)
    {
        // Names are compared after ToUpper, so "play" matches an entry named "Play"; with
        // duplicate names the first entry in the list wins. An unknown name yields an empty
        // string.
        var entry = stringEntires.FirstOrDefault(e => e.Name.ToUpper() == name.ToUpper());
        if (entry == null)
            return string.Empty;

        switch (language)
        {
            case Language.English: return entry.English;
            case Language.Japanese: return entry.Japanese;
            case Language.German: return entry.German;
            case Language.French: return entry.French;
            case Language.Chinese: return entry.Chinese;
            case Language.Spanish: return entry.Spanish;
            case Language.Italian: return entry.Italian;
        }

        // Language values not listed in the switch fall back to the English text.
        return entry.English;
    }

    public Sprite GetImage(string name, Language language)
    {
        var entry = stringEntires.FirstOrDefault(e => e.Name.ToUpper() == name.ToUpper());
        // An unknown name yields a null sprite, which LanguageText assigns as is to any Image or
        // SpriteRenderer.
        if (entry == null)
            return null;

        switch (language)
        {
            case Language.English: return entry.EnglishImage;
            case Language.Japanese: return entry.JapaneseImage;
            case Language.German: return entry.GermanImage;
            case Language.French: return entry.FrenchImage;
            case Language.Chinese: return entry.Chineseimage;
            case Language.Spanish: return entry.Spanishimage;
            case Language.Italian: return entry.Italianimage;
        }

        return entry.EnglishImage;
    }

    [System.Serializable]
    private class StringEntry
    {
        public string Name;
        public string English;
        public string Japanese;
        public string German;
        public string French;
        public string Chinese;
        public string Spanish;
        public string Italian;

        public Sprite EnglishImage;
        public Sprite JapaneseImage;
        public Sprite GermanImage;
        public Sprite FrenchImage;
        public Sprite Chineseimage;
        public Sprite Spanishimage;
        public Sprite Italianimage;
    }
}
