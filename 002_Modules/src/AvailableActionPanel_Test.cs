/*
 * Each frame, shows a hint of what the player can do in the current game phase, and titles the
 * panel with the phase's type name. It reads all flags from the game phases module, which Awake
 * caches.
 */
using TMPro;
using UnityEngine;

public class AvailableActionPanel_Test : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI titleTxt;

    [SerializeField]
    private GameObject actionGo;
    [SerializeField]
    private TextMeshProUGUI actionTxt;

    private IGamePhasesModule gamePhasesModule;

    private System.Type phaseType;

    void Awake()
    {
        gamePhasesModule = GameEngine.Module<IGamePhasesModule>();
    }

    void Update()
    {
        // The positioning phase is checked before CanEndTurn, so its hint shows even when ending
        // the turn is not allowed.
        if (gamePhasesModule.CurrentPhase is Modules.GamePhases.HeroPositioningPhase)
        {
            if (gamePhasesModule.CanConfirm)
                ShowAvailableAction("Click on hero to replace, or Confirm (Space)");
            else ShowAvailableAction("Place the Hero(es)");
        }
        else if (!gamePhasesModule.CanEndTurn)
            HideAvailableAction();
        else if (gamePhasesModule.CurrentPhase is Modules.GamePhases.HeroPhase)
        {
            // The action and move flags give four hints; with neither left, only ending the turn
            // is offered.
            if (gamePhasesModule.HeroCanDoAction)
            {
                if (gamePhasesModule.HeroCanMove)
                    ShowAvailableAction("Move, Do An Action or End Turn(Space)");
                else ShowAvailableAction("Do An Action or End Turn(Space)");
            }
            else
            {
                if (gamePhasesModule.HeroCanMove)
                    ShowAvailableAction("Move or End Turn(Space)");
                else ShowAvailableAction("No more action available, End Turn(Space)");
            }
        }
        else HideAvailableAction();

        if (gamePhasesModule.CurrentPhase != null)
        {
            var currentPhaseType = gamePhasesModule.CurrentPhase.GetType();
            // The title is rebuilt only when the phase type changes, not on every frame.
            if (phaseType != currentPhaseType)
            {
                phaseType = currentPhaseType;

                // The last dot-separated segment is kept, so Modules.GamePhases.HeroPhase shows as
                // "- HeroPhase -".
                var temp = currentPhaseType.ToString().Split('.');
                titleTxt.text = "- " + temp[temp.Length - 1] + " -";
            }
        }
    }

    private void HideAvailableAction()
    {
        actionGo.SetActive(false);
    }

    private void ShowAvailableAction(string action)
    {
        actionTxt.text = action;
        actionGo.SetActive(true);
    }
}
