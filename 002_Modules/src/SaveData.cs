/*
 * Subclasses call DataHasChanged to raise OnDataChange with themselves, and the no-op default
 * handler means no null check is needed.
 */
using System;

[Serializable]
public class SaveData
{
    public event Action<SaveData> OnDataChange = a => { };
    protected void DataHasChanged() => OnDataChange(this);
}
