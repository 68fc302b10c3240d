/*
 * Board entity that only starts adding its visual when the scene starts.
 */
using Modules.Character;
using Modules.Entity;
using Modules.Quest;
using UnityEngine;

public class SleepyStoneJuggernaut : BaseEntity
{

	public void Start()
	{
		GameEngine.CoroutineRunner.Invoke(AddVisual());
	}
}
