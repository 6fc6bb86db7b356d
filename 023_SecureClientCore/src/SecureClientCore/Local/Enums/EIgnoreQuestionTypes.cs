/*
 * Question types with explicit, non-contiguous values: 1, 2, 4 and 20.
 */
namespace SecureClientCore.Local.Enums
{
    public enum EIgnoreQuestionTypes
    {
        Text_BoxType = 1,
        Graphic = 2,
        Source_MaterialType = 4,
        Table_QuestionType = 20
    }
}
