/*
 * Holds string constants used as names. Contracts lists ten contract names and Members lists
 * twenty-seven member names, nearly all in lowercase. Because these are const fields, their values
 * are copied into any assembly that compiles against them, so changing one means rebuilding those
 * assemblies.
 */
namespace Surpass.ExternalAdaptive.ApiSdk.Infrastructure
{
    public static class ApiConstants
    {
        public static class Contracts
        {
            public const string AdaptiveResult = "adaptiveresult";
            /// <summary>
            /// The same text also appears as Members.AlgorithmResponse, and each copy can be
            /// changed without the other.
            /// </summary>
            public const string AlgorithmResponse = "algorithmresponse";
            /// <summary>
            /// Keep the value exactly as it stands, and refer to the constant rather than repeating
            /// the string.
            /// </summary>
            public const string PrinofenResponse = "citoresponse";
            public const string Error = "error";
            public const string ItemResponse = "itemresponse";

            public const string NextItem = "nextitem";
            public const string NextItemCalculation = "nextitemcalculation";
            public const string Resource = "resource";
            public const string Response = "response";
            public const string FileUpload = "fileupload";
        }

        public static class Members
        {
            public const string AbilityEstimate = "abilityestimate";
            public const string AlgorithmResponse = "algorithmresponse";
            public const string AwardedMarks = "awardedmarks";
            public const string CriticalError = "criticalerror";
            /// <summary>
            /// Unlike every other value here it contains an uppercase letter, so lowercasing it
            /// changes the exact name that is sent or matched.
            /// </summary>
            public const string ErrorCode = "errorCode";
            public const string Errors = "errors";
            public const string Href = "href";
            public const string Id = "id";
            public const string ItemResponses = "itemresponses";
            public const string ItemType = "itemtype";
            public const string Language = "language";
            public const string MarkingType = "markingtype";
            public const string Message = "message";
            public const string Name = "name";
            public const string NextItem = "nextitem";
            public const string QuestionType = "questiontype";
            public const string Reference = "reference";
            public const string Response = "response";
            public const string SectionId = "sectionid";
            public const string StandardError = "standarderror";
            public const string StatusCode = "statuscode";
            public const string StopTestDelivery = "stoptestdelivery";
            public const string TestFormId = "testformid";
            public const string TestFormVersion = "testformversion";
            public const string TotalMark = "totalmark";
            public const string Version = "version";
            public const string File = "file";
        }
    }
}
