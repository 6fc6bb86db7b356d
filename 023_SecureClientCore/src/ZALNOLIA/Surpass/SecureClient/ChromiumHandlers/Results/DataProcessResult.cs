/*
 * An immutable result that carries a string payload and can only be created through FromString.
 * ToString returns the payload, or the type name when the payload is null.
 */
namespace ZALNOLIA.Surpass.SecureClient.ChromiumHandlers.Results
{
    public class DataProcessResult : ProcessResult
    {
        private DataProcessResult(string data)
        {
            Data = data;
        }

        public string Data { get; private set; }

        public static DataProcessResult FromString(string result)
        {
            return new DataProcessResult(result);
        }

        public override string ToString()
        {
            return Data ?? base.ToString();
        }
    }
}
