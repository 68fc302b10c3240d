/*
 * Declares one void resolution check, so any outcome comes from side effects rather than a return
 * value.
 */
namespace Modules.Quest
{
	public interface IQuestResolutionCondition
	{
		void CheckResolution();

	}
}
