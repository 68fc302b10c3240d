/*
 * Lets the player pick one power to recharge on a living BaseHero, drawn from the hero's
 * rechargeable powers of each configured type. The collected spells are shown in the effect
 * selection popup, and the effect waits for the popup's callback. It then adds a charge to the
 * picked spell, unloads the popup and, when the source is a hero, tells the inventory module that
 * the source's inventory changed. With no rechargeable power the popup is never shown.
 */
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.AttackSpell;
using Modules.Character;
using Modules.Inventory;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Modules.GamePhases;

namespace Modules.Effect
{
    public class RechargePowerOfType : BaseEffect
    {
        [LocId][SerializeField] string choseEffectTitle;
        [LocId][SerializeField] string choseEffectDescription;
        [SerializeField] [IdFromDatabase(typeof(IconId))] IconId icon;

        [SerializeField] EBaseEffectTarget entity;
        [SerializeField] List<EPowerType> powerTypes;

        #region Base Effect
        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {
            IEntity target = entity == EBaseEffectTarget.Source ? args.Source : args.Target;
            BaseHero hero = target as BaseHero;
            if (hero != null && !hero.IsDead()) {
                List<UsableHeroAttackSpell> spells = new List<UsableHeroAttackSpell>();
                foreach(var type in powerTypes) {
                    spells.AddRange(hero.GetRechargeablePowers(type));
                }
                if (spells.Count > 0) {
                    yield return SelectPowerToRecharge(spells, args);
                }
            }
            yield return null;
        }

        private IEnumerator SelectPowerToRecharge (List<UsableHeroAttackSpell> spells, BaseEffectArgs args)
        {
			Debug.Log ("SelectPowerToRecharge call");
            IScreenModule screenModule = GameEngine.Module<IScreenModule>();
            // Hides then loads the popup, waiting for the load to finish, before it is shown with
            // the spell list.
            screenModule.HideScreen(EScreen.SelectEffectPopup);
            yield return screenModule.LoadScreen(EScreen.SelectEffectPopup);

            // -2 marks that no answer has come yet; the callback writes the picked index, and the
            // loop below waits for any value of -1 or higher. Cancelling is turned off in this
            // popup, and the index is used directly on spells.
            int choice = -2;
            EffectSelectionInfos info = new EffectSelectionInfos(spells.Select(s => (object)s.AttackSpell).ToList(), args.Source, choseEffectTitle, choseEffectDescription, false,
                index => { choice = index; },
                icon);
            
            yield return screenModule.ShowScreen(EScreen.SelectEffectPopup, info);
            while(choice < -1) {
                yield return null;
            }

            spells[choice].AddCharge();
            screenModule.UnloadScreen(EScreen.SelectEffectPopup);
			if (args.Source is BaseHero) {
				IInventoryModule inventoryModule = GameEngine.Module<IInventoryModule>();
				inventoryModule.CallOnInventoryChange((args.Source as BaseHero).InventoryId);
			}
        }
        #endregion
    }
}
