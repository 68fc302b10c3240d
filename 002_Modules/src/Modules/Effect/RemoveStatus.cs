/*
 * Removes a status from an entity, either a fixed configured status or one the player picks from
 * the source hero's dispellable statuses in the effect selection popup. The player path can cancel
 * the hero's current spell, either when no status is available and cancelling is allowed, or when
 * the player cancels. On a real choice it can run a follow-up effect with the same arguments.
 * Nothing happens when the chosen entity is null or dead.
 */
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.AttackSpell;
using Modules.Character;
using Modules.AlbeTiaStatus;
using Modules.Effect;
using Modules.GamePhases;
using Modules.Inventory;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace Modules.Effect
{
public class RemoveStatus : BaseEffect
{
    public enum EStatusRemovalType
    {
        RemoveSpecific,
        UserChoice,
    }

    [SerializeField] [LocId] private string removeStatusTitle;
    [SerializeField] [LocId] private string removeStatusDescription;
    [SerializeField] [IdFromDatabase(typeof(StatusDataId))] StatusDataId statusDataId;
    [SerializeField] EBaseEffectTarget entity;
    [SerializeField] EStatusRemovalType removalType;
    [SerializeField] BaseEffect effect;
    [SerializeField] bool allowCancel;
    [SerializeField] [IdFromDatabase(typeof(IconId))] IconId icon;

    #region Base Effect

    public override IEnumerator PerformEffect(BaseEffectArgs args)
    {
        IEntity target = entity == EBaseEffectTarget.Source ? args.Source : args.Target;
        if (target != null && !target.IsDead()) {
            switch (removalType) {
                case EStatusRemovalType.RemoveSpecific:
                    target.RemoveStatus(statusDataId);
                    break;
                case EStatusRemovalType.UserChoice:
                    // The target only gates this branch; the selection below reads and removes
                    // statuses on args.Source, which must be a BaseHero.
                    yield return SelectStatusToDispell(args);
                    break;
            }
        }
    }

    private IEnumerator SelectStatusToDispell(BaseEffectArgs args)
    {
        if (!(args.Source is BaseHero))
            yield break;
        BaseHero hero = (BaseHero)args.Source;

        ReadOnlyCollection<StatusInfo> status = hero.GetDispellableStatus();
        // With no dispellable status, the effect waits one frame and then cancels when allowCancel
        // is set; otherwise it just ends without touching the spell.
        if (status.Count <= 0) {
            if (allowCancel) {
                yield return null;
                CancelSpell();
            }
            yield break;
        }
        
        IScreenModule screenModule = GameEngine.Module<IScreenModule>();
        screenModule.HideScreen(EScreen.SelectEffectPopup);
        yield return screenModule.LoadScreen(EScreen.SelectEffectPopup);

        int choice = -2;
        EffectSelectionInfos info = new EffectSelectionInfos(status.Select(s => (object)s).ToList(), args.Source, removeStatusTitle, removeStatusDescription, allowCancel,
            index => { choice = index; }, icon);
        
        yield return screenModule.ShowScreen(EScreen.SelectEffectPopup, info);
        while (choice < -1) {
            yield return null;
        }

        screenModule.UnloadScreen(EScreen.SelectEffectPopup);
        // -1 leads to cancelling the spell; any other index picks from status, in the same order
        // as the list given to the popup.
        if(choice == -1) {
            CancelSpell();
        } else {
            args.Source.RemoveStatus(status[choice].Id);
            if (effect != null) {
                yield return effect.PerformEffect (args);
            }
        }
    }

    /// <summary>
    /// Only acts while the current phase is a HeroPhase; in any other phase the call does nothing.
    /// </summary>
    private void CancelSpell()
    {
        IPhase currentHeroPhase = GameEngine.Module<IGamePhasesModule>().CurrentPhase;
        if (currentHeroPhase is HeroPhase) {
            HeroPhase currentHeroPhaseData = (HeroPhase)currentHeroPhase;
            currentHeroPhaseData.CancelCurrentHeroSpell();
        }
    }
    #endregion
}
}
