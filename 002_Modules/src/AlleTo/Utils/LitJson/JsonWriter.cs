namespace AlleTo.Utils.LitJson
{
    /// <summary>
    /// Writes JSON text; the exporters of JsonMapper receive one. No writing member is called in
    /// this project.
    /// </summary>
    public class JsonWriter
    {
    }
}
