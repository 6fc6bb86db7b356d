using SecureClientCore.Logging;
using Xunit;

namespace SecureClientCore.Tests
{
    /// <summary>
    /// Error texts shown to the candidate (SecureClientCore.Logging.Errors): looked up by error code in the
    /// client's English error file (ZALNOLIAExamSettings/Errors.en.xml beside the program; the test copy holds four).
    /// </summary>
    public class ErrorLookupTests
    {
        [Theory]
        [InlineData(EErrorCodes.AliasingDefinitionFileNotFound, "The aliasing definition file could not be found.")]
        [InlineData(EErrorCodes.FAILED_TO_OPEN_ATTACHMENT, "The attachment could not be opened.")]
        [InlineData(EErrorCodes.ConnectionNotAvailable, "No error message could be found")]
        public void ErrorCodeGivesItsTextOrSaysThereIsNone(EErrorCodes code, string text)
        {
            Assert.Equal(text, Errors.GetInstance("en").GetErrorMessage(code));
        }

        [Fact]
        public void TextTakesTheValuesOfTheError()
        {
            Assert.Equal("Too many attempts: please wait 60 seconds before trying again.",
                Errors.GetInstance("en").GetErrorMessage("en", (int)EErrorCodes.AuthenticationServiceBlocked, 60));
        }
    }
}
