/*
 * Fills a saved game slot's summary when it starts: the last quest name with its date, the overall
 * progression percentage and the player level, all taken from the inspector-set slot. Start is a
 * coroutine so that it can wait for the quest data to load. If the slot has no save, the texts are
 * left unchanged.
 */
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using System.Collections;
using System.Globalization;
using TMPro;
using UnityEngine;

public class UsedGameSlot : MonoBehaviour
{
    //No dispose here

    [SerializeField]
    private ESlots slot;
    [SerializeField]
    private TextMeshProUGUI lastQuestNameTxt;
    [SerializeField]
    private TextMeshProUGUI progressionTxt;
    [SerializeField]
    private TextMeshProUGUI playerLvlTxt;

    IEnumerator Start()
    {
        ISaveModule saveModule = GameEngine.Module<ISaveModule>();
        SlotSave save = saveModule.GetSlotSave(slot);
        if (save == null)
        {
            yield break;
        }

        QuestId lastQuestId = save.QuestProgressionSave.LastQuest;
        System.DateTime lastQuestDate = save.QuestProgressionSave.LastQuestDate;
        if (lastQuestId.IsValid)
        {
            //Quest name
            IDatabasesHolder dbHolder = GameEngine.Module<IDatabasesHolder>();

            IQuestRequest questRequest = dbHolder.GetQuestRequest(lastQuestId);

            string questDisplay = string.Empty;
            // Without a quest request the quest text is set empty. Otherwise it shows the
            // localized title followed by the date in month/day/year form inside parentheses, and
            // the request is released once it has been used.
            if (questRequest != null)
            {
                yield return questRequest;
                string nameLocId = questRequest.questData.TitleLocId;
                string questName = I2.Loc.LocalizationManager.GetTermTranslation(nameLocId);
                string formattedDate = lastQuestDate.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                questDisplay = questName + "(" + formattedDate + ")";

                questRequest.Dispose();
            }
            lastQuestNameTxt.text = questDisplay;


        }
        else
        {
            lastQuestNameTxt.text = string.Empty;
        }


        //Progression %
        IProgressionModule progressionModule = GameEngine.Module<IProgressionModule>();
        float overallProgression = progressionModule.GetOverallProgression(slot);

        //Should work until the player is above intmax *100 lol
        int overallProgressionInt = Mathf.FloorToInt(overallProgression * 100f);
        
        string progressionLoc = I2.Loc.LocalizationManager.GetTermTranslation("MainMenuScreen/Slot/Progress_Title_ID");

        progressionLoc = progressionLoc.Replace("{progression_value}", overallProgressionInt.ToString());
        progressionTxt.text = progressionLoc;

        //Player Level
        string playerLvlLoc = I2.Loc.LocalizationManager.GetTermTranslation("MainMenuScreen/Slot/Level_Title_ID");
        // The level is read from the slot's save, not from the progression module.
        playerLvlLoc = playerLvlLoc.Replace("{player_level}", save.PlayerProgressionSave.Level.ToString());
        playerLvlTxt.text = playerLvlLoc;
    }
}
