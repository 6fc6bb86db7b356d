/*
 * An immutable result that carries a keycode and a response document and is created only through
 * Create. Its handler passes both values on to Communications.SwitchToFlashDriver.
 */
namespace ZALNOLIA.Surpass.SecureClient.ChromiumHandlers.Results
{
    public class SwitchToFlashDriverProcessResult : ProcessResult
    {
        private SwitchToFlashDriverProcessResult(string keycode, string responseDocument)
        {
            Keycode = keycode;
            ResponseDocument = responseDocument;
        }

        public string Keycode { get; private set; }
        public string ResponseDocument { get; private set; }

        public static SwitchToFlashDriverProcessResult Create(string keycode, string responseDocument)
        {
            return new SwitchToFlashDriverProcessResult(keycode, responseDocument);
        }
    }
}
