/*
 * Wraps Mgl.I18n's locale and translation calls behind a singleton set in Awake. Translate treats
 * a result equal to its key as untranslated, and HasTranslation builds on that test. The
 * UpdateText overloads replace a label's current text with its translation, so the label must
 * still hold the key when they run. SetFont picks DialogueManager's current native font when
 * either flag is true, and its latin font otherwise.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's access to the locale files through Mgl.I18n; a key without a translation comes back
/// as it is.
/// </summary>
public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager instance;
    public List<string> officialLanguages = new List<string>();

    void Awake()
    {
        instance = this;
    }

    public void SetLanguage(string lang)
    {
        Mgl.I18n.SetLocale(lang);
    }

    public string GetLanguage()
    {
        return Mgl.I18n.GetLocale();
    }

    public string Translate(string key, bool logMissing = false)
    {
        string text = Mgl.I18n.Instance.__(key);
        // A translation spelled exactly like its key also counts as missing here, and
        // HasTranslation then reports false for it.
        if (logMissing && text == key)
        {
            Debug.Log("missing translation in " + GetLanguage() + ": " + key);
        }
        return text;
    }

    public bool HasTranslation(string key, bool logMissing = false)
    {
        return Translate(key, logMissing) != key;
    }

    public void UpdateText(Text text)
    {
        // Calling this a second time translates the already translated text, which changes it
        // again only if that text is itself a key.
        text.text = Translate(text.text);
    }

    public void UpdateText(TextMeshProUGUI text)
    {
        text.text = Translate(text.text);
    }

    public void SetFont(TextMeshProUGUI text, bool nativeScript, bool nativeLanguage)
    {
        text.font = nativeScript || nativeLanguage ? DialogueManager.instance.currentNativeFont : DialogueManager.instance.latinFont;
    }
}
