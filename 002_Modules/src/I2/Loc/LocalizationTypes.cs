/*
 * Localization contracts: a parameter lookup by name, a bundle loader limited to
 * UnityEngine.Object, a translation request record, and enums for term types, spreadsheet update
 * modes and input or plural tags.
 */
namespace I2.Loc
{
    public interface ILocalizationParamsManager
    {
        string GetParameterValue(string Param);
    }

    public interface IResourceManager_Bundles
    {
        T LoadFromBundle<T>(string path) where T : UnityEngine.Object;
    }

    /// <summary>
    /// Backed by byte; AutoTranslated_All is 255, every bit set, so masking with it keeps both the
    /// 1 and 2 flags.
    /// </summary>
    public enum TranslationFlag : byte
    {
        AutoTranslated_Normal = 1,
        AutoTranslated_Touch = 2,
        AutoTranslated_All = 255
    }

    public struct TranslationRequest
    {
        public string Term;
        public string Text;
        public string LanguageCode;
        public string[] TargetLanguagesCode;
        public string[] Results;
    }

    public enum eLanguageDataFlags
    {
        /// <summary>
        /// No member has value 0, so a default or cleared value of this enum matches no named flag.
        /// </summary>
        DISABLED = 1
    }

    public enum eSpreadsheetUpdateMode
    {
        None,
        Replace,
        Merge,
        AddNewTerms
    }

    public enum eTermType
    {
        Text,
        Font,
        Texture,
        AudioClip,
        GameObject,
        Sprite,
        Material,
        TextMeshPFont,
        Object
    }

    public enum eTransTag_Input
    {
        Any,
        PC,
        Touch
    }

    public enum eTransTag_Plural
    {
        Any,
        Zero,
        One,
        Many
    }
}
