using System.Collections;
using Core.Interface;
using Core.DataTypes;
using UnityEngine;
using System.Collections.Generic;
using Modules.Database;
using Modules.AttackSpell;
using System.Linq;
using Core.Enum;

namespace Modules.AlbeTiaStatus
{
    /// <summary>
    /// Shows a popup of spells, waits for the player's pick, casts it on the owner, then consumes
    /// one stack.
    /// </summary>
    public class SelectEffectStatusEffect : BaseStatusEffect
    {
        private enum EActivationType
        {
            OnActivation,
            OnPostActivation
        }

        [SerializeField]
        private EActivationType activationType;

        [SerializeField]
        private CompositeStatus.EEffectSource effectSource;

        [SerializeField]
        private List<HeroAttackSpellWrapper> choices;

        [SerializeField]
        [LocId]
        private string choseEffectTitle;

        [SerializeField]
        [LocId]
        private string choseEffectDescription;

        [SerializeField]
        [IdFromDatabase(typeof(IconId))]
        private IconId icon;

        private IEntity owner;
        private ICompositeStatus status;

        public override void Init(StatusId id, IEntity owner, ICompositeStatus status)
        {
            this.status = status;
            this.owner = owner;
        }

        /// <summary>
        /// Only the hook that matches activationType opens the popup, so each activation opens it
        /// at most once.
        /// </summary>
        public override IEnumerator OnOwnerActivation()
        {
            if (this.activationType != EActivationType.OnActivation)
            {
                yield break;
            }

            yield return this.SelectEffect();
        }

        public override IEnumerator OnOwnerPostActivation()
        {
            if (this.activationType != EActivationType.OnPostActivation)
            {
                yield break;
            }

            yield return this.SelectEffect();
        }

        private IEnumerator SelectEffect()
        {
            Debug.Log("OnOwnerActivation call");
            // -2 means no answer yet; the loop waits while the value is below -1, so any index
            // from -1 up ends the wait.
            int choice = -2;
            var spellChoices = new List<IAttackSpellRequest>(this.choices.Count);
            // All choices are loaded before the popup, so the list order matches the choices and
            // the popup's indexes.
            yield return this.LoadSpells(spellChoices);
            IScreenModule screenModule = GameEngine.Module<IScreenModule>();
            yield return screenModule.LoadScreen(EScreen.SelectEffectPopup);
            // The caster shown in the popup is the status source when effectSource is
            // StatusCaster, otherwise the owner.
            var info = new EffectSelectionInfos(spellChoices.Select<IAttackSpellRequest, object>(s => s.attackSpell).ToList(), effectSource == CompositeStatus.EEffectSource.StatusCaster ? status.Source : owner, this.choseEffectTitle, this.choseEffectDescription, false, index => choice = index, iconId : this.icon);
            yield return screenModule.ShowScreen(EScreen.SelectEffectPopup, info);

            while (choice < -1)
            {
                yield return null;
            }

            // The picked index is used to index the list directly, so it must lie within the
            // loaded choices.
            yield return this.OnBaseEffectChosen(choice, spellChoices);

            // The popup is unloaded and the requests released only after the chosen spell
            // finishes.
            screenModule.UnloadScreen(EScreen.SelectEffectPopup);
            this.DisposeSpellRequests(spellChoices);
            this.status.ModifyStack(-1);
        }

        private IEnumerator OnBaseEffectChosen(int choiceIndex, List<IAttackSpellRequest> spellChoices)
        {
            IEntity source = this.effectSource == CompositeStatus.EEffectSource.StatusCaster ? this.status.Source : this.owner;
            yield return spellChoices[choiceIndex].attackSpell.UseAttackSpell(source, new List<IEntity> { this.owner });
        }

        private void DisposeSpellRequests(List<IAttackSpellRequest> requests)
        {
            foreach (IAttackSpellRequest request in requests)
            {
                request.Dispose();
            }

            requests.Clear();
        }

        /// <summary>
        /// Requests are loaded one after another, each awaited before the next starts.
        /// </summary>
        private IEnumerator LoadSpells(List<IAttackSpellRequest> spells)
        {
            foreach (HeroAttackSpellWrapper choice in this.choices)
            {
                IAttackSpellRequest request = GameEngine.Module<IDatabasesHolder>().GetAttackSpellRequest(choice.Spell);
                yield return request;
                spells.Add(request);
            }
        }

        public override void Dispose() { }
    }
}
