/*
 * Player indexes One to Four are numbered 0 to 3, so a value can serve as a zero-based index.
 */
namespace XInputDotNetPure
{
	public enum PlayerIndex
	{
		One = 0,
		Two = 1,
		Three = 2,
		Four = 3
	}
}
