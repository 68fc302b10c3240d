using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Inventory;
using UnityEngine;

/// <summary>
/// The prefab list holds one template per rarity. Templates are hidden on Awake, and each shown
/// item is a clone of one.
/// </summary>
public class YourLootPanel : MonoBehaviour
{
    [SerializeField] private List<YourLootItem>                     yourLootItemPrefab;
    [SerializeField] private GameObject                             content;
    public void Awake()
    {
        foreach (YourLootItem yourLootItem in yourLootItemPrefab)
        {
            yourLootItem.gameObject.SetActive(false);
        }
    }

    public void ShowLootItem(ItemData itemData, int quantity)
    {
        GameEngine.Module<ISoundModule>().PlaySound(new SoundId("SFX_Menu_MaterialLoot"));
        
        // Instancier l'item
        GameObject objectToSpawn = GetItem(itemData.Rarity);
        objectToSpawn.transform.SetParent(content.transform);
        objectToSpawn.transform.localScale = Vector3.one;
        objectToSpawn.transform.localPosition = Vector3.zero;
        // Putting each new item first reverses the order of arrival in the list.
        objectToSpawn.transform.SetAsFirstSibling();
        objectToSpawn.GetComponent<YourLootItem>().Init(itemData, quantity);
        
        objectToSpawn.SetActive(true);
    }
    
    private GameObject GetItem(ERarity rarity)
    {
        // A rarity with no template makes lootItem null, and Instantiate then throws.
        YourLootItem lootItem = yourLootItemPrefab.Find(x => x.Rarity == rarity);
        return Instantiate(lootItem.gameObject);
    }    
    
    public void ClearItems()
    {
        foreach (Transform child in content.transform)
        {
            //We need to check if the child is not null, because after we destroy the child object, we cannot access the child object attribute anymore but there is still a reference so we need to check if there is a reference
            if (child != null && child.gameObject.activeSelf) {
                Destroy(child.gameObject);
            }
        }
    }
}
