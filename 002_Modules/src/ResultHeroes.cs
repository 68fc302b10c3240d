/*
 * Declares an empty result-screen component with no fields or behaviour.
 */
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Character;
using Modules.Entity;
using Modules.Progression;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResultHeroes : MonoBehaviour {
}
