/*
 * Cheat entry that stores a parameterless delegate and calls it on Execute.
 */
namespace Modules.Cheat 
{
	public class CallMethodCheatInfo : CheatInfo
	{
		public delegate void Method();

		private Method method;

		public CallMethodCheatInfo(string cheatName, string category, Method method) : base(cheatName, category)
		{
			this.method = method;
		}

		public void Execute()
		{
			method();
		}
	}
}
