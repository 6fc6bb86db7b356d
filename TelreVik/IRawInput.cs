namespace TelreVik
{
    public interface IRawInput
    {
        /// <summary>Used to enable disabled Raw Input devices temporarily. Input device can enabled only by same process which disable it.
        /// This method runs other thread and tries to enables raw input device for a while.</summary>
        void UnregisterKeyborardDevice();
    }
}
