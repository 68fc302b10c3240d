using System;
using UnityEngine;

/// <summary>
/// Marks a serialized string field as a localization term for the inspector. Does nothing at run
/// time.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class LocIdAttribute : PropertyAttribute
{
}
