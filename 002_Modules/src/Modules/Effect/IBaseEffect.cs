/*
 * Names which side an effect targets, and declares an effect as a coroutine whose arguments may be
 * left out.
 */
using System.Collections;
namespace Modules.Effect
{
	public enum EBaseEffectTarget
	{
		None,
		Source,
		Target
	}
	public interface IBaseEffect
	{
		IEnumerator PerformEffect(BaseEffectArgs args = null);
	}
}
