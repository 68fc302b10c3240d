using System;
using UnityEngine;

/// <summary>
/// Marks a serialized enum field as a bit mask of enumType for the inspector. Does nothing at run
/// time.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class BitMaskAttribute : PropertyAttribute
{
    public readonly Type enumType;

    public BitMaskAttribute(Type enumType)
    {
        this.enumType = enumType;
    }
}
