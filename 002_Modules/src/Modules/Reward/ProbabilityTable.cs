/*
 * Empty ScriptableObject base for the chest and item probability tables.
 */
using Core.DataTypes;
using Core.Enum;
using UnityEngine;

namespace Modules.Reward
{
	public class ProbabilityTable : ScriptableObject
	{
	}

}
