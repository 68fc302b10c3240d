/*
 * Screen states numbered in declaration order, with None as the zero value.
 */
namespace Core.Enum
{
    public enum EScreenState
    {
        None,

        MainMenu,
        GameLoading,
        Hud,
        No_Screen,
        CharacterSelection,
        Result,
        Map,
        Armory,
        Option
    }
}
