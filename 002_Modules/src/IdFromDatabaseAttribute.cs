using System;
using UnityEngine;

/// <summary>
/// Marks a serialized id field for the inspector, which offers the ids of idType's database.
/// Does nothing at run time.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class IdFromDatabaseAttribute : PropertyAttribute
{
    public readonly Type idType;

    public IdFromDatabaseAttribute(Type idType)
    {
        this.idType = idType;
    }
}
