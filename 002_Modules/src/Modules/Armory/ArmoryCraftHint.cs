/*
 * Shows or hides this object depending on whether the armory reports any craftable equipment for
 * the selected hero. The check reruns on every inventory change and whenever SwitchHero is called.
 * The inventory subscription lasts from Awake to OnDestroy.
 */
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Inventory;
using UnityEngine;

namespace Modules.Armory
{
    public class ArmoryCraftHint : MonoBehaviour
    {
        [SerializeField] private EHintType hintType;

        [SerializeField] private EEquipmentType equipmentType;

        private EHero hero;

        private void Awake()
        {
            GameEngine.Module<IInventoryModule>().OnInventoryChange += OnInventoryUpdate;
        }

        public void SwitchHero(EHero heroToDisplay)
        {
            hero = heroToDisplay;
            UpdateHint();
        }

        private void UpdateHint()
        {
            // Hero-specific hints pass EEquipmentType.NONE instead of the serialized category.
            var equipments =
                GameEngine.Module<IArmoryModule>().GetHighestCraftable(hero, hintType == EHintType.HeroSpecific ? EEquipmentType.NONE : equipmentType);

            // Deactivating the object does not unsubscribe it, so a later inventory change can
            // show it again.
            gameObject.SetActive(equipments.Count != 0);
        }

        private void OnInventoryUpdate(InventoryId id)
        {
            UpdateHint();
        }

        private void OnDestroy()
        {
            GameEngine.Module<IInventoryModule>().OnInventoryChange -= OnInventoryUpdate;
        }

        private enum EHintType
        {
            HeroSpecific,
            CategorySpecific
        }
    }
}
