/*
 * Audio chunk states; Pending is 0, so an unset value reads as Pending.
 */
namespace SecureClientCore.Model
{
    public enum EAudioChunkState
    {
        Synchronized = -1,
        Pending = 0
    }
}
