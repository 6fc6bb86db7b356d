namespace SecureClientCore.Model
{
    /// <summary>
    /// The data an external tool is opened with (source materials, tool settings); turned into JSON by IModelToJsonConverter.
    /// </summary>
    public interface IToolData
    {
    }
}
