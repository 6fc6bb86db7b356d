namespace Surpass.Common.Model.Items
{
    public enum EItemMarkingType
    {
        ComputerMarked = 0,
        HumanMarked = 1,
        NotMarked = 2,
        SmartMarked = 3,
    }
}
