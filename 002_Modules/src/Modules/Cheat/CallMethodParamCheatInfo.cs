/*
 * Cheat entry that stores a delegate taking a string and passes Execute's argument to it.
 */
namespace Modules.Cheat 
{
	public class CallMethodParamCheatInfo : CheatInfo
	{
		public delegate void Method(string param);

		private Method method;

		public CallMethodParamCheatInfo(string cheatName, string category, Method method) : base(cheatName, category)
		{
			this.method = method;
		}

		public void Execute(string param)
		{
			method(param);
		}
	}
}
