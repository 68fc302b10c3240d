/*
 * Holds one save slot's data: the Steam user ID read at construction, plus sections for inventory,
 * armory, quest, endless, heroes and player progression, tutorial and hero packs. Each section
 * starts as a fresh instance, and Invalidate replaces any that ended up null, so after it runs
 * every section getter returns an object.
 */
using Modules.Save;
using System;
using UnityEngine;

[Serializable]
public class SlotSave : SaveFile
{
    [SerializeField] private ulong steamId;

    [SerializeField] private InventorySave inventorySave = new InventorySave();
    [SerializeField] private ArmorySave armorySave = new ArmorySave();

    [SerializeField] private Modules.Progression.QuestProgressionSave questProgressionSave = 
        new Modules.Progression.QuestProgressionSave();
    [SerializeField] private Modules.Progression.EndlessProgressionSave endlessProgressionSave =
        new Modules.Progression.EndlessProgressionSave();
    [SerializeField] private Modules.Progression.HeroesProgressionSave heroesProgressionSave =
        new Modules.Progression.HeroesProgressionSave();
    [SerializeField] private Modules.Progression.PlayerProgressionSave playerProgressionSave =
        new Modules.Progression.PlayerProgressionSave();

    [SerializeField] private Modules.Tutorial.TutorialSave tutorialSave =
        new Modules.Tutorial.TutorialSave();

    [SerializeField] private HeroPackSave heroPackSave = 
        new HeroPackSave();

    public SlotSave()
    {
        // The ID is recorded only when Steam is initialized. Any exception from the Steam query is
        // swallowed, which leaves steamId at 0.
        try
        {
            if (SteamManager.Initialized)
                steamId = Steamworks.SteamUser.GetSteamID().m_SteamID;
        }
        catch (Exception)
        { }
    }

    public InventorySave InventorySave => inventorySave;
    public ArmorySave ArmorySave => armorySave;
    public Modules.Progression.QuestProgressionSave QuestProgressionSave => questProgressionSave;
    public Modules.Progression.EndlessProgressionSave EndlessProgressionSave => endlessProgressionSave;
    public Modules.Progression.HeroesProgressionSave HeroesProgressionSave => heroesProgressionSave;
    public Modules.Progression.PlayerProgressionSave PlayerProgressionSave => playerProgressionSave;
    public Modules.Tutorial.TutorialSave TutorialSave => tutorialSave;
    public HeroPackSave HeroPackSave => heroPackSave;
    /// <summary>
    /// Replaces each null section with a new default instance and leaves existing ones untouched,
    /// so calling it again changes nothing further.
    /// </summary>
    public void Invalidate()
    {
        if (inventorySave == null)
            inventorySave = new InventorySave();
        if (armorySave == null)
            armorySave = new ArmorySave();
        if (questProgressionSave == null)
            questProgressionSave = new Modules.Progression.QuestProgressionSave();
        if (endlessProgressionSave == null)
            endlessProgressionSave = new Modules.Progression.EndlessProgressionSave();
        if (heroesProgressionSave == null)
            heroesProgressionSave = new Modules.Progression.HeroesProgressionSave();
        if (playerProgressionSave == null)
            playerProgressionSave = new Modules.Progression.PlayerProgressionSave();
        if (tutorialSave == null)
            tutorialSave = new Modules.Tutorial.TutorialSave();
        if (heroPackSave == null)
            heroPackSave = new HeroPackSave();
    }

    /// <summary>
    /// Holds 0 when construction could not read an ID and no stored value replaced it.
    /// </summary>
    public ulong SteamId => steamId;

    internal void Dispose()
    {
    }
}
