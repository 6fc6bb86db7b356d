using System.Windows.Forms;

namespace ZALNOLIA.Surpass.SecureClient
{
    /// <summary>
    /// Picks the window the program opens.
    /// </summary>
    public interface IFormSelector
    {
        Form CreateForm();
    }
}
