/*
 * Fills a title and description label with the translations of the given localization terms.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class EnemyDetailItem : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI titleTxt;
    [SerializeField]
    private TextMeshProUGUI dexcTxt;

    public void UpdateItem(string title, string desc)
    {
        titleTxt.text = LocalizationManager.GetTermTranslation(title);
        dexcTxt.text = LocalizationManager.GetTermTranslation(desc);
    }
}
