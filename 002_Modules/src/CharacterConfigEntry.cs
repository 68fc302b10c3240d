/*
 * Base asset for character configuration, holding the icons from the icon database that mark a
 * character in the turn queue when active and when inactive.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.Serialization;
using Core.DataTypes;
using Modules.AlbeTiaStatus;
using Core;

public class CharacterConfigEntry : ScriptableObject
{
    [SerializeField ,IdFromDatabase(typeof(IconId))] protected IconId queueIconActive;
    [SerializeField ,IdFromDatabase(typeof(IconId))] protected IconId queueIconInactive;
  

    public IconId QueueIconActive
    {
        get { return queueIconActive; }
    }

    public IconId QueueIconInactive
    {
        get { return queueIconInactive; }
    }
}
