/*
 * Contract for a disposable module that adds and removes cheats, toggles a cheat panel, returns
 * the cheat list and switches between categories by an int direction.
 */
using System;

namespace Modules.Cheat
{
	public interface ICheatModule : IBaseModule, IDisposable
	{
		void AddCheat(CheatInfo cheat);
		void RemoveCheat(CheatInfo cheat);
		void ToggleCheatPanel();
		CheatCategory GetCheatList();
		void SwitchCategory(int direction);
	}
}
