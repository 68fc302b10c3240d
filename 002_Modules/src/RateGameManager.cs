using Core.Interface;
using Steamworks;
using System.Collections;
using UnityEngine;
using Core.Enum;

public class RateGameManager
{
    /// <summary>
    /// These counts are static and are not saved, so they start again at zero each session.
    /// </summary>
    private static int consecutiveCompletedQuestCount = 0;
    private static int craftingCount = 0;

    private static int NB_CONSECUTIVE_QUEST_NEEDED = 3;
    private static int NB_TOTAL_CRAFTING_NEEDED = 2;


    public static void ResetConsecutiveQuestCount()
    {
        consecutiveCompletedQuestCount = 0;
    }

    public static void ResetCraftingCount()
    {
        craftingCount = 0;
    }

    public static void IncrementConsecutiveQuestCount()
    {
        consecutiveCompletedQuestCount++;
    }

    public static void IncrementCraftingCount()
    {
        craftingCount++;
    }

    public static IEnumerator CheckForRatingPopup()
    {
        //do not display popup if player doesnt log-in using Steam hosting platform
        if (SteamManager.Initialized)
        {
            //check if the popup needs to appear
            if (CanDisplayPopup())
            {
                //display the popup
                yield return DisplayRateGamePopup();
            }
        }
    }

    private static bool CanDisplayPopup()
    {
        //get save module
        ISaveModule saveModule = GameEngine.Module<ISaveModule>();

        //if flag <rateGameDone> is already true, do not display popup
        bool rateGameDone = saveModule.GameSave.RateGameDone;
        // The popup is shown at most once, because the flag is set before the popup appears.
        if (rateGameDone) return false;

        //check if number of completed consecutive quests reach the threshold
        bool consecutiveCompletedQuestEach = (consecutiveCompletedQuestCount >= NB_CONSECUTIVE_QUEST_NEEDED);

        //check if user has already done at least one crafting
        bool craftingDone = (craftingCount > 0);

        //check if user is not a new user by retrieving the number of equipment in his collection
        IArmoryModule armoryModule = GameEngine.Module<IArmoryModule>();
        int craftedEquipmentCount = armoryModule.GetCraftEquipmentCount(false);
        bool enoughTotalCrafting = (craftedEquipmentCount >= NB_TOTAL_CRAFTING_NEEDED);

        //if all conditions are valid, return true
        bool conditionsSpecialForRating = (craftingDone && enoughTotalCrafting);
        // The popup shows after 3 consecutive quests, or after at least one crafting this session
        // together with at least 2 crafted pieces of equipment.
        return consecutiveCompletedQuestEach || conditionsSpecialForRating;
    }

    private static IEnumerator DisplayRateGamePopup()
    {
        ISaveModule saveModule = GameEngine.Module<ISaveModule>();

        // The flag is set before the choice, so closing the game during the popup still stops it
        // from coming back.
        saveModule.GameSave.RateGameDone = true;

        int choice =
         -1;
        IScreenModule screenModule =
         GameEngine.Module<IScreenModule>();

        RateGamePopupInfo info =
         new RateGamePopupInfo
         ( ( c ) =>
         {
             choice = c;
         });
        yield
         return screenModule.LoadScreen( Core.Enum.EScreen.RateGameScreen );

        screenModule.ShowScreen( Core.Enum.EScreen.RateGameScreen, new
         object[]
         { info } );
        AnalyticsManager.RateThisAppPopup();
        // The choice starts at -1, and the popup callback must set 0 or more for this wait to end.
        while ( choice < 0)
        {
            yield
             return null;
        }

        RateGameScreen rateGameScreen =
         screenModule.GetScreen<RateGameScreen
         >(Core.Enum.EScreen.RateGameScreen);

        rateGameScreen.AnimateOut( () =>
        {
            screenModule.UnloadScreen(Core.Enum.EScreen.RateGameScreen);
        });

        // Only choice 0 counts as yes; any other value counts as no.
        if (choice ==
         0
         )
        {
            RatePositive();
        }

        else
        {
            RateNegative();
        }
    }

    private static void RatePositive()
    {
        Debug.Log
         ( "Mapscreen.ProposeReviewGamePopup [Choice is YES]: Opening the Steam review popup." );

        ISaveModule saveModule = GameEngine.Module<ISaveModule>();

        var rateAppUrl = saveModule.GetRateGameConfig().RateAppUrl;
        // An empty URL skips the overlay, but the yes choice is still reported to analytics.
        if (!string.IsNullOrEmpty(rateAppUrl))
        {
            SteamFriends.ActivateGameOverlayToWebPage(rateAppUrl);
        }
        else
        {
            Debug.Log("Mapscreen.ProposeReviewGamePopup [Choice is YES]: Url is null or empty");
        }

        AnalyticsManager.RateThisAppPopupYes();
    }

    private static void RateNegative()
    {
        Debug.Log ("Mapscreen.ProposeReviewGamePopup [Choice is NO].");
        AnalyticsManager.RateThisAppPopupNo();
    }
}
