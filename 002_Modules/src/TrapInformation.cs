/*
 * Shows trap info in one of two layouts: Init with a damage value hides the complex group and
 * prints the damage, while Init without one hides the small group.
 */
using Core.Interface;
using TMPro;
using UnityEngine;

public class TrapInformation : MonoBehaviour
{
    [SerializeField]
    private GameObject smallGroup;
    [SerializeField]
    private GameObject complexGroup;

    [SerializeField]
    private TextMeshProUGUI smallDamage;
    

    public void Init(int damage)
    {
        complexGroup.SetActive(false);
        smallDamage.text = damage.ToString();
    }

    public void Init()
    {
        smallGroup.SetActive(false);
    }
}
