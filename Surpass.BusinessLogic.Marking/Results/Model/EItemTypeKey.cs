/*
 * Item type codes used in result models. Codes run 0 to 25 and then jump to 27; 26 has no name, so
 * casting 26 gives an unnamed enum value.
 */
namespace Surpass.BusinessLogic.Marking.Results.Model
{
    internal enum EItemTypeKey
    {
        IntroductionPage = 0,
        Folder = 1,
        MultipleChoice = 2,
        MultipleResponse = 3,
        EitherOr = 4,
        NumericalEntry = 5,
        FillInTheBlank = 6,
        ShortAnswer = 7,
        Essay = 8,
        SelectFromAList = 9,
        RecycleBin = 10,
        Tool = 11,
        None = 12,
        InformationPage = 13,
        FileAttach = 14,
        MatchingBoxes = 15,
        DragAndDrop = 16,
        EquationEntry = 17,
        HotSpot = 18,
        TableEntry = 19,
        FinishPage = 20,
        Root = 21,
        Spreadsheet = 22,
        MultipleChoiceSurvey = 23,
        MultipleResponseSurvey = 24,
        EssaySurvey = 25,        
        VoiceCapture = 27
    }
}
