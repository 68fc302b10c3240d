/*
 * Holds what EffectSelectionPopup needs to offer a choice: the options, the entity they come from,
 * localization keys for title and description, whether cancelling is allowed, an icon, and the
 * callback that receives the result. All values are set in the constructor and exposed read-only.
 */
using Core.DataTypes;
using Core.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class EffectSelectionInfos
{
    private List<object> choices;
    private IEntity source;
    private string titleLoc;
    private string descriptionLoc;
    private bool cancelable;
    /// <summary>
    /// EffectSelectionPopup calls this with the index into Choices of the picked entry, or -1 when
    /// the choice is cancelled.
    /// </summary>
    private Action<int> onChoiceDone;
    /// <summary>
    /// IconId.Invalid makes the popup hide its icon container.
    /// </summary>
    private IconId iconId;

    public EffectSelectionInfos(List<object> choices, IEntity source, string titleLoc,
        string descriptionLoc, bool cancelable, Action<int> onChoiceDone, IconId iconId)
    {
        this.choices = choices;
        this.source = source;
        this.titleLoc = titleLoc;
        this.descriptionLoc = descriptionLoc;
        this.cancelable = cancelable;
        this.onChoiceDone = onChoiceDone;
        this.iconId = iconId;
    }

    public Action<int> OnChoiceDone
    {
        get
        {
            return onChoiceDone;
        }
    }

    public string DescriptionLoc
    {
        get
        {
            return descriptionLoc;
        }
    }

    public string TitleLoc
    {
        get
        {
            return titleLoc;
        }
    }

    public ReadOnlyCollection<object> Choices
    {
        get
        {
            // A new read-only wrapper over the same list on each get, so callers cannot change it
            // through this property but do see later changes made to the list.
            return new ReadOnlyCollection<object>(choices);
        }
    }

    public IEntity Source
    {
        get
        {
            return source;
        }
    }

    public bool Cancelable
    {
        get
        {
            return cancelable;
        }
    }

    public IconId IconId
    {
        get
        {
            return iconId;
        }
    }
}
