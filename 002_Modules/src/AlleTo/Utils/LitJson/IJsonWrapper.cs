namespace AlleTo.Utils.LitJson
{
    /// <summary>
    /// A JSON value made by a WrapperFactory. No member is called in this project.
    /// </summary>
    public interface IJsonWrapper
    {
    }
}
