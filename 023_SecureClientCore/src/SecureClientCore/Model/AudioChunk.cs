/*
 * Plain data holder with an integer id, an attempt number and string content. It has no
 * validation.
 */
namespace SecureClientCore.Model
{
    public class AudioChunk
    {
        #region Properties

        public int ChunkId { get; set; }
        public string Content { get; set; }
        public int Attempt { get; set; }

        #endregion Properties


    }
}
