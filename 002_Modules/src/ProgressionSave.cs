/*
 * Serializable SaveData subclass that adds no members of its own.
 */
using Core.Interface;
using Modules.Save;
using UnityEngine;

[System.Serializable]
public class ProgressionSave : SaveData
{
}
