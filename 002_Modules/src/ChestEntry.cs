/*
 * Shows the chest count for one rarity: Init writes "x" plus the quantity when it is positive, or
 * "-" for zero or less (3 gives "x3"), then activates the row. Rarity lets OpenChestScreen find
 * the row for each rarity.
 */
using Core.Enum;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChestEntry : MonoBehaviour
{
    [SerializeField] private ERarity                rarity;
    [SerializeField] private TextMeshProUGUI        quantityTxt;
    [SerializeField] private TextMeshProUGUI        rarityTxt;

    public ERarity Rarity
    {
        get { return rarity; }
    }

    public void Init(int quantity)
    {
        if (quantity > 0)
        {
            quantityTxt.text = "x" + quantity;
        }
        else
        {
            quantityTxt.text = "-";
        }
        
        gameObject.SetActive(true);
    }
}
