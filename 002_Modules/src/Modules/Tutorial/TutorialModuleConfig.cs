/*
 * Asset holding the tutorial module's settings. These are the board arrow VFX id and HUD arrow
 * asset, the tutorial quest id, the heroes to select, and the hero whose initiative throw is
 * moved. It also holds the ordered step prefab paths and the completion count each tutorial step
 * needs.
 */
#region Usings

using System.Collections.Generic;
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using UnityEngine;
#endregion

namespace Modules.Tutorial
{
    public class TutorialModuleConfig : ScriptableObject
    {
        #region Editor Serialized Variables

        // Board Arrow
        [SerializeField, IdFromDatabase(typeof(GenericId))]
        private GenericId boardArrowIndicatorVfx;

        [SerializeField]
        private AssetPath boardArrowIndicatorAsset;

        [SerializeField, IdFromDatabase(typeof(QuestId))]
        private QuestId tutorialQuestId;

        [SerializeField]
        private List<EntityId> tutorialQuestHeroes;

        [SerializeField, IdFromDatabase(typeof(EntityId))]
        private EntityId tutorialQuestFirstHero;

        /// <summary>
        /// Played in list order. Each path must load a prefab carrying a CompositeTutorialStep.
        /// </summary>
        [SerializeField]
        private List<AssetPath> tutorialQuestSteps;


        /// <summary>
        /// Needs one entry for each step that IsTutorialCompleted is asked about.
        /// </summary>
        [SerializeField]
        private List<TutorialStepOccurence> tutorialStepOccurences;
        #endregion

        #region Accessors

        public GenericId BoardArrowIndicatorVfx => boardArrowIndicatorVfx;
        public List<AssetPath> TutorialQuestSteps => tutorialQuestSteps;
        public QuestId TutorialQuestId => tutorialQuestId;
        public List<EntityId> TutorialQuestHeroes => tutorialQuestHeroes;
        public EntityId TutorialQuestFirstHero => tutorialQuestFirstHero;

        public AssetPath BoardArrowIndicatorAsset => boardArrowIndicatorAsset;
        public List<TutorialStepOccurence> TutorialStepOccurences => tutorialStepOccurences;
        #endregion
    }
}
