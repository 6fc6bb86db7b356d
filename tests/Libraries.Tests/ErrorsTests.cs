using Surpass.Common.Errors;
using Xunit;

namespace Libraries.Tests
{
    public class ErrorsTests
    {
        private class TestException : CBaseException
        {
            public TestException(int code, params object[] values) : base("en", code, values) { }
        }

        private class Controller : ILoggingAliasingController
        {
            public string GetErrorMessage(int errorCode, string language)
            {
                if (errorCode == 404) return language + ": exam {0} not found";
                throw new System.InvalidOperationException("no alias for " + errorCode);
            }
        }

        [Fact]
        public void ExceptionMessageComesFromTheAliasedLookupWithItsValues()
        {
            var previous = CBaseException.ErrorLookup;
            try
            {
                CBaseException.ErrorLookup = CAliasedErrorLookup.GetInstance(new Controller());
                var exception = new TestException(404, "KC1");
                Assert.Equal("en: exam KC1 not found", exception.Message);
                Assert.Equal(404, exception.ErrorCode);
                // A failed lookup gives the lookup's own error text instead of throwing.
                Assert.Equal("no alias for 7", new TestException(7).Message);
            }
            finally
            {
                CBaseException.ErrorLookup = previous;
            }
        }
    }
}
