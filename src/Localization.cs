/*
 * Per-language selector strings, filled in the static constructor for English and Chinese.
 * CurrentText picks the game's current language and falls back to English.
 */
using System.Collections.Generic;
using BepInEx.Configuration;

namespace AnotherClassMod;

public static class Localization
{
    public static Dictionary<LocalizedText.Language, PluginText> LocalizationTexts= new Dictionary<LocalizedText.Language, PluginText>();
    public static LocalizedText.Language[] InnerLanguage = new[] { LocalizedText.Language.ENGLISH, LocalizedText.Language.SimplifiedChinese };
    
    public static PluginText CurrentText
    {
        get
        {
            if (LocalizationTexts.ContainsKey(LocalizedText.CURRENT_LANGUAGE))
                return LocalizationTexts[LocalizedText.CURRENT_LANGUAGE];
            // Any language without an entry uses InnerLanguage[0], which is English, so this
            // lookup never misses.
            return LocalizationTexts[InnerLanguage[0]];
        }
    }
    
    static Localization()
    {
        LocalizationTexts.Add(LocalizedText.Language.ENGLISH, new PluginText()
        {
            Selector_CurrentClass = "Current Class",
            Selector_ChangeClass = "Change Class",
            Selector_CancelCD = "Cancel Cool Down"
        });
        LocalizationTexts.Add(LocalizedText.Language.SimplifiedChinese , new PluginText()
        {
            Selector_CurrentClass = "当前职业",
            Selector_ChangeClass = "变更职业",
            Selector_CancelCD = "取消主动技能CD"
        });
    }
}

/// <summary>
/// The defaults are the English text, so a PluginText created without initializers still reads
/// sensibly.
/// </summary>
public class PluginText
{
    public string Selector_CurrentClass { get; set; } = "Current Class";
    public string Selector_ChangeClass { get; set; } = "Change Class";
    public string Selector_CancelCD { get; set; } = "Cancel Cool Down";
}
