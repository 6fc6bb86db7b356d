/*
 * Turns one IToolData model into a JSON string.
 */
using SecureClientCore.Model;

namespace SecureClientCore.ExternalTools {
    public interface IModelToJsonConverter {
        string Convert(IToolData group);
    }
}
