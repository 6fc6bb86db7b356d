/*
 * Lists the ways an item can be marked; the alias names reuse the four base values, so each alias
 * compares equal to its base type.
 */
namespace Surpass.Common.Model.Items
{
    public enum EItemMarkingType
    {
        ComputerMarked = 0,
        HumanMarked = 1,
        NotMarked = 2,
        SmartMarked = 3,

        Objective = ComputerMarked,
        MachineMarkable = ComputerMarked,
        Marker = HumanMarked,
        HumanMarkable = HumanMarked,
        HumanMarkableWithAutoMark = SmartMarked,
        None = NotMarked,
        /// <summary>
        /// These two have their own values, 4 and 5, rather than aliasing a base type.
        /// </summary>
        MarkerComments = 4,
        Internal = 5,
    }
}
