/*
 * Contract for tooltips: initialised from a config, displaying one by type and info, removing one
 * or all, and checking whether a given one is displayed.
 */
namespace Modules.Screen
{
	public interface IToolTipSystem
	{
		void Init(ToolTipConfig config);

		void DisplayToolTip(ToolTipSystem.EToolTipType type, ToolTipInfo tooltipInfo);

		void RemoveToolTip();

		void RemoveAllTooltips();

		bool IsTooltipDisplayed(ToolTipSystem.EToolTipType type, ToolTipInfo tooltipInfo);
	}
}
