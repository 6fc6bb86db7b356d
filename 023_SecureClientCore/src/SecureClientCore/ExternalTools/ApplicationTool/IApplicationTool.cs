/*
 * Application tool contract; its Close event hides the base CloseToolDelegate event with another
 * type, so implementers provide both.
 */
namespace SecureClientCore.ExternalTools.ApplicationTool
{
    public interface IApplicationTool : IExternalTool
    {
        new event ExternalToolEventDelegate Close;

        bool TryOpen();

        void BringToFront();

        void HideMinimizedExternalTool();
    }
}
