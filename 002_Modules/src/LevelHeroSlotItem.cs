/*
 * Sets the text of a hero slot reward entry to the translated title term, choosing the upcoming or
 * the current term according to the flag.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class LevelHeroSlotItem : MonoBehaviour
{

    [SerializeField]
    private TextMeshProUGUI slotDescription;

    public void Init(bool upcoming = false)
    {
        string locIdTitle = upcoming ? "MapScreen/LevelProgression/Popup/HeroSlot_Upcoming_Reward_Title_ID" : "MapScreen/LevelProgression/Popup/HeroSlot_Reward_Title_ID";
        slotDescription.text = LocalizationManager.GetTermTranslation(locIdTitle);
    }
}
