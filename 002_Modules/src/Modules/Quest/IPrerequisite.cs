/*
 * Declares one boolean check of a prerequisite's condition.
 */
using UnityEngine;
namespace Modules.Quest
{
	public interface IPrerequisite
	{
		bool ValidateCondition();
	}
}
