namespace SecureClientCore.StyleProfile
{
	using Newtonsoft.Json;

    /// <summary>
    /// Represents a key containing its name
    /// </summary>
	[JsonObject]
	public class KeyDto
	{
        /// <summary>
        /// Gets or sets the name, this is the target name of the key function
        /// </summary>
		[JsonProperty("_name")]
        public string Name { get; set; }
	}
}
