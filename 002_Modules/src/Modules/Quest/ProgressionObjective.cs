/*
 * Counter-based objective variant. Writing CurrentProgression stores the value and raises
 * OnUpdateProgression, and ValidateCompletion raises OnObjectiveComplete once the count reaches
 * maxProgression. MaxProgression can show a fake value instead, while completion always uses the
 * real one. The description replaces the item count tag with the real maximum.
 */
using System;
using Core.DataTypes;
using Core.Enum;
using I2.Loc;
using UnityEngine;
using UnityEngine.Serialization;

namespace Modules.Quest
{
    public class ProgressionObjective : ObjectivePerDifficulty
    {

        private const string MAX_PROGRESSION_TAG = "{item_count}";

        
        /// <summary>
        /// FormerlySerializedAs makes Unity load values saved under the field name amount into this
        /// field.
        /// </summary>
        [FormerlySerializedAs("amount")] [SerializeField] protected int maxProgression;

        [SerializeField]
        protected int fakeMaxProgression;
        [SerializeField]
        protected bool useFakeMaxProgression;

        [SerializeField] 
        protected bool hideObjectiveCount;

        protected int currentProgression;
        
        public override string Description
        {
            get
            {
                string localizedString = base.Description;
                // Only the item count tag is replaced, so other placeholders stay for subclasses
                // to format.
                return localizedString.Replace(MAX_PROGRESSION_TAG, maxProgression.ToString());
            }
        }

        /// <summary>
        /// The empty delegate default lets the event be raised without a null check, even when
        /// nobody has subscribed.
        /// </summary>
        public override event Action OnObjectiveComplete = delegate {  };

        public override void ValidateCompletion()
        {
            // The comparison uses the real maximum. For example, with maxProgression 3 the event
            // fires on the third increment and again on every later call, since 4 is also at least
            // 3.
            if (currentProgression >= maxProgression)
            {
                OnObjectiveComplete();
            }
        }

        public override event Action OnUpdateProgression = delegate { };
        
        public override int MaxProgression
        {
            get
            {
                // Only what MaxProgression reports changes, while ValidateCompletion still
                // compares against maxProgression.
                if (useFakeMaxProgression) return fakeMaxProgression;
                return maxProgression;
            }
        }
        public override int CurrentProgression
        {
            get { return currentProgression;}
            set
            {
                currentProgression = value;
                UpdateProgression();
            }
        }



        protected void UpdateProgression()
        {
            OnUpdateProgression();
        }

        public bool HideProgressionObjective { get {return hideObjectiveCount;} }
    }
}
