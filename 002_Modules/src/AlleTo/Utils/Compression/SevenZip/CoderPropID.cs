namespace AlleTo.Utils.Compression.SevenZip
{
    /// <summary>
    /// Names a coder property set through ISetCoderProperties. No property is named in this
    /// project.
    /// </summary>
    public enum CoderPropID
    {
    }
}
