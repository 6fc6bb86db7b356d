/*
 * Says whether a section's pass mark is a mark (0) or a percent (1).
 */
namespace Surpass.Common.Model.Sections.Enums
{
    public enum ESectionPassMarkType
    {
        Mark = 0,
        Percent = 1
    }
}
