/*
 * Maps Unity's Application.systemLanguage to a two-letter language code string through a fixed
 * switch. Languages without a case keep the starting value.
 */
using UnityEngine;

public class LanguageHelper
{
    public static string Get2LetterISOCodeFromSystemLanguage()
    {
        SystemLanguage systemLn = Application.systemLanguage;
        // The fallback is upper-case "EN". The listed cases, English and Unknown among them,
        // return lower case, so callers comparing codes see two spellings for English.
        string iso2Letter = "EN";
        switch (systemLn)
        {
            case SystemLanguage.Afrikaans: iso2Letter = "af"; break;
            case SystemLanguage.Arabic: iso2Letter = "ar"; break;
            case SystemLanguage.Basque: iso2Letter = "eu"; break;
            case SystemLanguage.Belarusian: iso2Letter = "be"; break;
            case SystemLanguage.Bulgarian: iso2Letter = "bg"; break;
            case SystemLanguage.Catalan: iso2Letter = "ca"; break;
            case SystemLanguage.Chinese: iso2Letter = "zh"; break;
            case SystemLanguage.Czech: iso2Letter = "cs"; break;
            case SystemLanguage.Danish: iso2Letter = "da"; break;
            case SystemLanguage.Dutch: iso2Letter = "nl"; break;
            case SystemLanguage.English: iso2Letter = "en"; break;
            case SystemLanguage.Estonian: iso2Letter = "et"; break;
            case SystemLanguage.Faroese: iso2Letter = "fo"; break;
            case SystemLanguage.Finnish: iso2Letter = "fi"; break;
            case SystemLanguage.French: iso2Letter = "fr"; break;
            case SystemLanguage.German: iso2Letter = "de"; break;
            case SystemLanguage.Greek: iso2Letter = "el"; break;
            // Hebrew gives "iw" and Indonesian gives "in". Code that looks up resources by these
            // results has to use the same strings.
            case SystemLanguage.Hebrew: iso2Letter = "iw"; break;
            case SystemLanguage.Hungarian: iso2Letter = "hu"; break;
            case SystemLanguage.Icelandic: iso2Letter = "is"; break;
            case SystemLanguage.Indonesian: iso2Letter = "in"; break;
            case SystemLanguage.Italian: iso2Letter = "it"; break;
            case SystemLanguage.Japanese: iso2Letter = "ja"; break;
            case SystemLanguage.Korean: iso2Letter = "ko"; break;
            case SystemLanguage.Latvian: iso2Letter = "lv"; break;
            case SystemLanguage.Lithuanian: iso2Letter = "lt"; break;
            case SystemLanguage.Norwegian: iso2Letter = "no"; break;
            case SystemLanguage.Polish: iso2Letter = "pl"; break;
            case SystemLanguage.Portuguese: iso2Letter = "pt"; break;
            case SystemLanguage.Romanian: iso2Letter = "ro"; break;
            case SystemLanguage.Russian: iso2Letter = "ru"; break;
            // Serbo-Croatian gets the single code "sh", not separate codes for its languages.
            case SystemLanguage.SerboCroatian: iso2Letter = "sh"; break;
            case SystemLanguage.Slovak: iso2Letter = "sk"; break;
            case SystemLanguage.Slovenian: iso2Letter = "sl"; break;
            case SystemLanguage.Spanish: iso2Letter = "es"; break;
            case SystemLanguage.Swedish: iso2Letter = "sv"; break;
            case SystemLanguage.Thai: iso2Letter = "th"; break;
            case SystemLanguage.Turkish: iso2Letter = "tr"; break;
            case SystemLanguage.Ukrainian: iso2Letter = "uk"; break;
            // Unknown is mapped on purpose, so it returns lower-case "en" instead of the "EN"
            // fallback.
            case SystemLanguage.Unknown: iso2Letter = "en"; break;
            case SystemLanguage.Vietnamese: iso2Letter = "vi"; break;
        }
        
        return iso2Letter;
    }
}
