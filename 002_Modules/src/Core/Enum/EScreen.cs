/*
 * Screens and popups, numbered in declaration order from None = 0. Inserting a member shifts every
 * later value, which changes any number that has been stored or serialized.
 */
namespace Core.Enum
{
    public enum EScreen
    {
        None,
        MainMenu,
        GameLoading,
        Hud,
        CharacterSelection,
        Result,
        Map,
        Armory,
        Option,
        
        SelectItemPopup,
        SelectEffectPopup,
        PauseMenu,
        Narrative,
        ItsQuietPopup,
        TutorialHint,
        TutorialPopup,
        TutorialFocus,
        TwoButtonPopup,
        FullInventoryPopup,
        OpenChestScreen,
        LevelUpScreen,
        SaveSpinner,
        ScrapLootScreen,
        NoScreen,
        IntroductionScreen,
        OutroScreen,
        RateGameScreen,
        HeroPackUnlockPopup
    }
}
