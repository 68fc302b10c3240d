/*
 * Holds the result screen's loot area. SetGoldReward writes the amount after a plus sign, so 150
 * becomes "+150", and AddChest reparents a chest tile into the loot container.
 */
using TMPro;
using UnityEngine;

public class ResultSummaryLoot : MonoBehaviour {

    [SerializeField]
    private TextMeshProUGUI goldCount;

    [SerializeField]
    private TextMeshProUGUI noHealingSurgeBonus;

    [SerializeField]
    private GameObject noHealingSurge;

    [SerializeField]
    private GameObject lootItem;

    [SerializeField]
    private Transform lootContainer;

    public void SetGoldReward(int goldReward) {
        goldCount.text = "+" + goldReward;
    }

    public void AddChest(GameObject chest)
    {
        chest.transform.SetParent(lootContainer);
    }
}
