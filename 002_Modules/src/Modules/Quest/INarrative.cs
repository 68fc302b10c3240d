/*
 * Declares a single method to show a narrative after a float delay.
 */
namespace Modules.Quest
{
	public interface INarrative
	{
		void ShowNarrative(float delay);
	}
}
