/*
 * Picks ids by weighted random draw, with optional rules that may supply the element first. Init
 * must run before DrawElement, because weights stays null until Init or Clone sets it. Each draw
 * changes state in a set order. First a rule or the cumulative-weight roulette picks an id. Then
 * the drawn entry is scaled by baseOnDrawReduceWeight. Next every active rule's percent is
 * adjusted, and every entry is scaled by baseRefreshRate. In stack mode, once no weight is
 * positive, ApplyPercentageToWeight(1f) is called on every entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.DataTypes;
using UnityEngine;

namespace Util.Weight
{
    public class WeightSystem<T> : IWeightSystem<T> where T : Id<T>
    {
        /// <summary>
        /// Input record for Init; each one is copied into a new WeightItem.
        /// </summary>
        public class WeightData
        {
            public T id;
            public float weight;

            public WeightData(T id, float weight)
            {
                this.id = id;
                this.weight = weight;
            }
        }

        /// <summary>
        /// Mutable state for each rule. percent starts at the rule's InitialPercent and is clamped
        /// to 0–100 after each notification. drawnCount counts how often this rule supplied the
        /// drawn id.
        /// </summary>
        public class RuleData
        {
            public float percent;
            public IDrawRule<T> rule;
            public int drawnCount;
            public RuleData(float percent, IDrawRule<T> rule)
            {
                this.percent = percent;
                this.rule = rule;
            }

            public RuleData Clone()
            {
                // The new RuleData shares the same rule object and copies only its counters.
                return new RuleData(this.percent, this.rule){drawnCount = this.drawnCount};
            }
        }

        private float baseRefreshRate;
        private float baseOnDrawReduceWeight;
        private List<WeightItem<T>> weights;
        private List<RuleData> ruleData;
        /// <summary>
        /// Incremented at the start of DrawElement, so rules see 1 on the first draw.
        /// </summary>
        private int drawCount = 0;
        private bool stackMode;


        public WeightSystem(float baseRefreshRate = 0f, float baseOnDrawReduceWeight = 0f, bool stackMode = false)
        {
            this.baseRefreshRate = baseRefreshRate;
            this.baseOnDrawReduceWeight = baseOnDrawReduceWeight;
            this.stackMode = stackMode;
        }

        /// <summary>
        /// Resets drawCount and replaces all weights. Rules are replaced only when a list is
        /// passed, so passing null keeps any earlier rules.
        /// </summary>
        public void Init(WeightData[] elementsToDraw, List<IDrawRule<T>> rules = null)
        {
            drawCount = 0;
            weights = new List<WeightItem<T>>(elementsToDraw.Length);
            foreach (var weightElemData in elementsToDraw)
            {
                weights.Add(new WeightItem<T>(weightElemData.id, weightElemData.weight));
            }

            if (rules != null)
            {
                ruleData = new List<RuleData>(rules.Count);
                foreach (var rule in rules)
                {
                    ruleData.Add(new RuleData(rule.InitialPercent,rule));
                }
            }
        }

        /// <summary>
        /// Appends to the existing rules rather than replacing them.
        /// </summary>
        public void AddRules(List<IDrawRule<T>> rules)
        {
            if (rules != null)
            {
                if(ruleData==null)
                    ruleData = new List<RuleData>(rules.Count);
                foreach (var rule in rules)
                {
                    ruleData.Add(new RuleData(rule.InitialPercent,rule));
                }
            }
        }
        /// <summary>
        /// A non-null forceDraw skips both rules and roulette. It is returned even if it has no
        /// entry, in which case no weight is reduced. Rule notification, refresh and the stack
        /// check still run in every case.
        /// </summary>
        public T DrawElement(bool useRules = true, T forceDraw = null)
        {
            drawCount++;
            var drawnElement = default(T);

            if (forceDraw == null)
            {
                if(useRules)
                    drawnElement = ApplyPreDrawRules();

                // Covers no rules, useRules false, or no rule passing its roll.
                if (drawnElement == null)
                {
                    drawnElement = GetDrawnElement();
                }
            }
            else
            {
                drawnElement = forceDraw;
                ForceChangeWeight(drawnElement);
            }

            NotifyDrawToRules(drawnElement);
          
            RefreshWeight();
            CheckStackReset();
            return drawnElement;
        }

        /// <summary>
        /// Walks the running sum until it reaches the random value. For example, with weights 2, 3,
        /// 5 the sum is 10. A roll of 4.0 passes 2, stops at 5 and returns the second id. If the
        /// loop never stops, entry 0 is used. An empty list throws ArgumentOutOfRangeException
        /// there.
        /// </summary>
        private T GetDrawnElement()
        {
            var weightSum = ComputeWeightSum();
            float randomWeight = UnityEngine.Random.Range(0f, weightSum);

            float acumWeight = 0f;
            for (var index = 0; index < weights.Count; index++)
            {
                acumWeight += weights[index].weight;
                if (randomWeight <= acumWeight)
                {
                    weights[index].ApplyPercentageToWeight(baseOnDrawReduceWeight);
                    return weights[index].id;
                }
            }
            
            weights[0].ApplyPercentageToWeight(baseOnDrawReduceWeight);

            return weights[0].id;
        }

        private void ForceChangeWeight(T forceDraw)
        {
            for (var index = 0; index < weights.Count; index++)
            {
                var wItem = weights[index];
                if (wItem.id == forceDraw)
                {
                    wItem.ApplyPercentageToWeight(baseOnDrawReduceWeight);
                    return;
                }
            }
        }

        private float ComputeWeightSum()
        {
            float weightSum = 0;
            foreach (var weightItem in weights)
            {
                weightSum += weightItem.weight;
            }

            return weightSum;
        }

        private void RefreshWeight()
        {
            foreach (var weightItem in weights)
            {
                weightItem.ApplyPercentageToWeight(baseRefreshRate);
            }
        }

        /// <summary>
        /// A single roll from 0 to 100 is shared by all rules, and a rule qualifies if it is active
        /// and the roll is below its percent. For example, with percents 20 and 50 and a roll of
        /// 35, only the second qualifies. One qualifying rule is then chosen uniformly.
        /// </summary>
        private T ApplyPreDrawRules()
        {
            if (ruleData == null)
                return default(T);

            var activeRules = new List<RuleData>(ruleData.Count);

            var chance = UnityEngine.Random.Range(0f, 100f);
            foreach (var rule in ruleData)
            {
                if (rule.rule.IsRuleActive(drawCount, rule.drawnCount))
                {
                    if (chance < rule.percent)
                    {
                        activeRules.Add(rule);
                    }
                }
            }

            if (activeRules.Count > 0)
            {
                // The integer Range excludes its upper bound, so the index is always valid.
                var activeRule = activeRules[UnityEngine.Random.Range(0, activeRules.Count)];
                activeRule.drawnCount += 1;
                return activeRule.rule.Id;
            }

            return default(T);
        }

        /// <summary>
        /// Adds each active rule's modifier for the drawn id. For example, 95 + 10 is clamped to
        /// 100, and 3 − 8 is clamped to 0.
        /// </summary>
        private void NotifyDrawToRules(T drawn)
        {
            if (ruleData == null)
                return;

            foreach (var rule in ruleData)
            {
                if (rule.rule.IsRuleActive(drawCount, rule.drawnCount))
                {
                    rule.percent += rule.rule.GetPercentModifierOnDraw(drawn);
                    rule.percent = Mathf.Clamp(rule.percent, 0, 100);
                }
            }
        }

        /// <summary>
        /// Removes the first matching entry; an id that is absent is ignored.
        /// </summary>
        public void RemoveEntry(T id)
        {
            var weightItem = weights.Find(w => w.id == id);
            if (weightItem != null)
            {
                weights.Remove(weightItem);   
            }
        }

        /// <summary>
        /// Ignores an id already present and keeps its existing weight.
        /// </summary>
        public void AddEntry(T id, float weight)
        {
            var weightItem = weights.Find(w => w.id == id);
            if (weightItem == null)
            {
                weights.Add(new WeightItem<T>(id, weight));
            }
        }

        public int GetEntryCount()
        {
            return weights.Count;
        }

        private void CheckStackReset()
        {
            if (!stackMode)
                return;

            var hasSomeNonZeroWeight = weights.Any(weight => weight.weight > 0f);
            
            if (!hasSomeNonZeroWeight)
            {
                foreach (var weight in weights)
                {
                    weight.ApplyPercentageToWeight(1f);
                }
            }
        }

        /// <summary>
        /// Copies each weight item and each rule state, while the rule objects themselves stay
        /// shared. A null list in the source becomes an empty list in the copy.
        /// </summary>
        public WeightSystem<T> Clone()
        {
            var copy = new WeightSystem<T>(baseRefreshRate,baseOnDrawReduceWeight,stackMode);

            copy.weights = new List<WeightItem<T>>();
            if(weights!=null)
                copy.weights.AddRange(weights.Select(weight => weight.Clone()));
            
            copy.ruleData = new List<RuleData>();
            if (ruleData != null)
                copy.ruleData.AddRange(ruleData.Select(rule => rule.Clone()));
            
            copy.drawCount = drawCount;
            return copy;
        }
    }
}
