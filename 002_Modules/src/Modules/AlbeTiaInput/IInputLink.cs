/*
 * Declares the controller ids and the contract for registering input link entries and asking how a
 * device's input is used.
 */
using Core.Interface;

namespace Modules.AlbeTiaInput
{

	/// <summary>
	/// KeyboardMouse is -1, so the controllers number from 0: Controller0 is 0, Controller1 is 1
	/// and Controller2 is 2.
	/// </summary>
	public enum EInputController
	{
			KeyboardMouse = -1,
			Controller0,
			Controller1,
			Controller2,

}


	public interface IInputLink
	{
		void AddLink(BaseInputLinkEntry link);
		void RemoveLink(BaseInputLinkEntry link);
		bool Contains(BaseInputLinkEntry link);
		InputInfo IsInputUsed(int deviceId);
	}
}
