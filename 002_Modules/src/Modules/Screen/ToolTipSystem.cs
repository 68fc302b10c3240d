/*
 * Instantiates the configured prefab for a tooltip type under the parent transform given at
 * construction, lets its ToolTipView fill and place it, and keeps each shown tooltip in a list
 * used as a stack. Init must run before DisplayToolTip, because the config is only read there.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Modules.Screen
{
    /// <summary>
    /// Shows tooltips from the prefabs of ToolTipConfig. Several can be shown at once;
    /// RemoveToolTip removes the last one shown.
    /// </summary>
    public class ToolTipSystem : IToolTipSystem
    {
        public enum EToolTipType
        {
            GenericToolTip,
            EnemyDetailTooltip,
            EnemyLightDetailToolTip,
            EnemyMediumDetailToolTip,
            TrapToolTip
        }

        private sealed class DisplayedToolTip
        {
            public EToolTipType type;
            public ToolTipInfo info;
            public GameObject view;
        }

        private readonly Transform parent;
        private readonly List<DisplayedToolTip> displayed = new List<DisplayedToolTip>();
        private ToolTipConfig config;

        public ToolTipSystem(Transform parent)
        {
            this.parent = parent;
        }

        public void Init(ToolTipConfig config)
        {
            this.config = config;
        }

        public void DisplayToolTip(EToolTipType type, ToolTipInfo tooltipInfo)
        {
            GameObject view = Object.Instantiate(config.GetPrefab(type));
            // Passing false keeps the prefab's local position, rotation and scale relative to the
            // parent; SetInfo then moves the view beside its anchor.
            view.transform.SetParent(parent, false);
            view.GetComponent<ToolTipView>().SetInfo(tooltipInfo);

            // The info is kept with the view so IsTooltipDisplayed can compare anchors later.
            displayed.Add(new DisplayedToolTip { type = type, info = tooltipInfo, view = view });
        }

        public void RemoveToolTip()
        {
            // With nothing shown the call does nothing, so extra removals are harmless.
            if (displayed.Count == 0)
                return;

            DisplayedToolTip last = displayed[displayed.Count - 1];
            displayed.RemoveAt(displayed.Count - 1);
            Object.Destroy(last.view);
        }

        public void RemoveAllTooltips()
        {
            // Each pass pops one entry, so three shown tooltips take three passes and the list
            // ends empty.
            while (displayed.Count > 0)
                RemoveToolTip();
        }

        /// <summary>
        /// Two infos name the same tooltip when they share the type and the anchor.
        /// </summary>
        public bool IsTooltipDisplayed(EToolTipType type, ToolTipInfo tooltipInfo)
        {
            // Titles and info objects are not compared: a different info of the same type on the
            // same anchor counts as displayed.
            return displayed.Exists(d => d.type == type && d.info.Anchor == tooltipInfo.Anchor);
        }
    }
}
