/*
 * Keeps every live health bar, repositions them on each Update, and broadcasts the villain turn
 * order through the static OnUpdateMonstersTurn delegate. It subscribes to game phase events on
 * construction. Hero phase start, monster spawns and villain phase end each resend the cached
 * villain list with 1-based positions, and defeated monsters are removed from that list. Dispose
 * unsubscribes and destroys every bar.
 */
using Torrotor.Framework.AssetBundle;
using Core.Interface;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Modules.Character;
using System.Linq;

public class LifeBarSystem
{
    private Transform hudAnchor;

    public LifeBarSystem(Transform hudAnchor)
    {
        this.hudAnchor = hudAnchor;
        Init();
    }

    private List<LifeBarItem> lifeBars = new List<LifeBarItem>();
    IGamePhasesModule gamePhasesModule = GameEngine.Module<IGamePhasesModule>();

    private bool phaseStart;
    private List<BaseMonster> newMonsterList;

    public delegate void UpdateMonsterTurnEvent(IEntity monster, int turnValue, bool phaseStart = true);

    /// <summary>
    /// The no-op default lets SetVillainList raise it without a null check; because it is static,
    /// listeners subscribe without an instance, and all systems share it.
    /// </summary>
    public static UpdateMonsterTurnEvent OnUpdateMonstersTurn = (monster, turnValue, phaseStart) => { return; };

    void Init() {
        gamePhasesModule = GameEngine.Module<IGamePhasesModule>();

        gamePhasesModule.OnPhaseStart += PhaseStart;
        gamePhasesModule.OnPhaseEnd += PhaseEnd;
        gamePhasesModule.OnAllMonstersSpawn += MonsterSpawn;
        gamePhasesModule.OnMonsterDefeated += MonsterDefeated;

        // phaseStart is forwarded to turn listeners and stays true until a phase ends.
        phaseStart = true;
    }

    public void Dispose() {
        gamePhasesModule.OnAllMonstersSpawn -= MonsterSpawn;
        gamePhasesModule.OnMonsterDefeated -= MonsterDefeated;
        gamePhasesModule.OnPhaseStart -= PhaseStart;
        gamePhasesModule.OnPhaseEnd -= PhaseEnd;

        foreach(var lifeBar in lifeBars) {
            lifeBar.Dispose();
        }

        lifeBars = null;
    }

    void PhaseStart(IPhase phase) {
        phaseStart = true;
        if (phase is Modules.GamePhases.HeroPhase) {
            SetFirstVillainList();
        }
    }
    void PhaseEnd(IPhase phase) {
        // Cleared before the villain list is resent, so end-of-villain-phase updates reach
        // listeners with phaseStart false.
        phaseStart = false;
        if (phase is Modules.GamePhases.VilainPhase) {
            SetVillainList(newMonsterList);
        }
    }

    void SetFirstVillainList() {
        newMonsterList = gamePhasesModule.GetMonsterListVilainPhase();
        SetVillainList(newMonsterList);
    }

    void MonsterSpawn(BaseMonster monster) {
            newMonsterList = gamePhasesModule.GetMonsterListVilainPhase();
            SetVillainList(newMonsterList);
    }

    void MonsterDefeated(BaseMonster monster) {
        // Only the first equal entry is removed, and break is required because changing a list
        // while enumerating it throws on the next step.
        foreach(var m in newMonsterList) {
            if (m.Equals(monster)) {
                newMonsterList.Remove(m);
                break;
            }
        }
    }

    public IEnumerator AddLifeBar(IEntity owner, AssetPath lifeBarAsset, Transform anchor, System.Action<LifeBarItem> onLifeBarReady) {
        var lifeBar = new LifeBarItem(anchor);
        yield return lifeBar.InstantiateVisual(owner, lifeBarAsset, hudAnchor);
        // The item is added only after its visual exists, so the callback always receives a bar
        // whose LifeBar is set.
        lifeBars.Add(lifeBar);

        if (onLifeBarReady != null) {
            onLifeBarReady(lifeBar);
        }
    }

    public void RemoveLifeBar(LifeBarItem lifeBar) {
        lifeBar.Dispose();
        lifeBars.Remove(lifeBar);
    }

    public void EnableLifeBar(IEntity owner, bool active) {
        // Matches a bar by reference to its owner.
        var lifebar = lifeBars.FirstOrDefault(l => l.LifeBar.Owner == owner);
        lifebar.LifeBar.gameObject.SetActive(active);
    }

    public void Update() {
        foreach(var lifebar in lifeBars) {
            lifebar.UpdatePosition();
        }
    }

    public void SetVillainList(List<BaseMonster> monsters) {
        // idx advances even for null entries, so positions follow list order; for example, [A,
        // null, B] sends A as 1 and B as 3.
        var idx = 1;

        foreach (var m in monsters) {
            if (m != null) {
                OnUpdateMonstersTurn(m, idx, phaseStart);
            }
            idx++;
        }
    }
}
