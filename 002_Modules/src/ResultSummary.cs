/*
 * Sets up the result summary tab. It initializes the stats panel, then takes the objective panel
 * from the HUD screen and reparents it under this panel's anchor at unit scale and zero offset,
 * moving it rather than copying it.
 */
using Core.Enum;
using Core.Interface;
using UnityEngine;

public class ResultSummary : MonoBehaviour {
    [SerializeField]
    private ResultSummaryLoot lootPanel;

    [SerializeField]
    private RectTransform objectivePanelAnchor;

    [SerializeField]
    private ResultSummaryStats statsPanel;

    public void Init() {
        statsPanel.Init();
        InitObjectives();
    }

    public void InitObjectives() {        
        var hudScreen = GameEngine.Module<IScreenModule>().GetScreen<HudScreen>(EScreen.Hud);
        RectTransform objectivePng = hudScreen.GetObjectivePanel();
        objectivePng.SetParent(objectivePanelAnchor);
        objectivePng.localScale = Vector3.one;
        objectivePng.anchoredPosition3D = Vector3.zero;
    }
}
