/*
 * Phase contract: entry, exit and forced cancel are coroutines, and the remaining members route
 * board, power, item and turn input to the active phase.
 */
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Modules.AttackSpell;
using Core.Interface;
using Modules.GamePhases;

public interface IPhase
{
    IEnumerator EnterPhase();
    IEnumerator ExitPhase();
    IEnumerator ForceCancelPhase();

    bool HeroCanMove { get; }
    bool HeroCanDoAction { get; }

    /// <summary>
    /// update defaults to false when the caller omits it.
    /// </summary>
    void OnSquareSelected( SquareId squareId, bool update = false );
    void SquareClick(SquareId squareId);
    void AddMonsters(List<IEntity> monsters);
    void OnDefaultPowerClick();
    void OnPowerClick(AttackSpellId spellId);
    void OnItemClick(ItemId itemId);
    void CancelActionSpell();
    void OnEndTurnClick();
    void AddActions(int amount, ActionTokenType type);

    void InvalidSquareClick();
}
