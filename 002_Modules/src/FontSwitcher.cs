/*
 * Swaps a TextMeshPro label's font and material to a per-language override, and restores the
 * originals when no override applies. Awake records the starting font and material and hashes
 * their names as the lookup key. It applies the override once, then reruns UpdateFont on every
 * language change until OnDestroy unsubscribes.
 */
using I2.Loc;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FontSwitcher : MonoBehaviour
{
    [SerializeField] private bool isActive = true;

    private const string MaterialEndingName = " (Instance)";

    private TextMeshProUGUI text;
    private int initialFontHash;
    private int initialMaterialHash;

    private TMP_FontAsset defaultFont;
    private Material defaultMaterial;

    private void Awake()
    {
        if (!isActive)
            return;
        text = GetComponent<TextMeshProUGUI>();
        // The defaults are captured before the first UpdateFont so the else branch can restore
        // them after an override has replaced them.
        defaultFont = text.font;
        defaultMaterial = text.fontMaterial;
        initialFontHash = text.font.name.GetHashCode();
        string materialName = text.fontMaterial.name;

        // Unity names a per-renderer material copy with an " (Instance)" suffix, so stripping it
        // makes the hash match the shared asset name: "Outline (Instance)" becomes "Outline".
        if (materialName.EndsWith(MaterialEndingName))
            materialName = materialName.Remove(materialName.Length - MaterialEndingName.Length);

        initialMaterialHash = materialName.GetHashCode();

        UpdateFont();
        GameEngine.Module<Core.Interface.IScreenModule>().OnLanguageChanged += UpdateFont;
    }

    private void UpdateFont()
    {
        Modules.Screen.FontSwitchingSystem.FontOverride fontOverride = 
            GameEngine.Module<Core.Interface.IScreenModule>().FontSwitchingSystem.GetOverrideFont(initialFontHash, initialMaterialHash);
        if (fontOverride != null)
        {
            text.font = fontOverride.Font;
            // A null override material keeps whatever material the label has now, which may be one
            // set by an earlier override rather than the default.
            if (fontOverride.Material != null)
                text.fontMaterial = fontOverride.Material;
        }
        else
        {
            text.font = defaultFont;
            text.fontMaterial = defaultMaterial;
        }
    }

    private void OnDestroy()
    {
        GameEngine.Module<Core.Interface.IScreenModule>().OnLanguageChanged -= UpdateFont;
    }
}
