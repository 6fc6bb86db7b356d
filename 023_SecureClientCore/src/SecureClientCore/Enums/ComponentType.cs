/*
 * Component codes with gaps; RichTextTool and Item take the next values after 502, so 503 and 504.
 */
namespace SecureClientCore.Enums
{
    public enum ComponentType
    {
        Audio = 0,
        Html = 1,
        Graphic = 2,
        Background = 3,
        Tooltip = 4,
        Empty = 6,
        Video = 7,
        Choice = 10,
        GapFill = 11,
        QuestionTable = 20,
        AttachFile = 22,
        ShortAnswer = 23,
        Tool = 24,
        ChoiceTable = 501,
        GapFillHtml = 502,
        RichTextTool,
        Item
    }
}
