namespace Modules.AlbeTiaInput
{
	/// <summary>
	/// One binding of an input action, read from its device each time it is asked.
	/// </summary>
	public abstract class BaseInputLinkEntry
	{
		/// <summary>
		/// Null when the binding is not in use this frame.
		/// </summary>
		public abstract InputInfo IsInputUsed(int deviceId);
	}
}
