using System;
using Surpass.Common.Hashing;
using Xunit;

namespace Libraries.Tests
{
    public class HashingTests
    {
        public static TheoryData<IPasswordHashGenerator> Generators =>
            new TheoryData<IPasswordHashGenerator> { new BCryptPasswordGenerator(), new Rfc2898DeriveBytesHashGenerator() };

        [Theory]
        [MemberData(nameof(Generators))]
        public void HashedPasswordVerifiesAndAWrongOneDoesNot(IPasswordHashGenerator generator)
        {
            var hash = generator.GeneratePasswordHash("Passw0rd!");
            Assert.NotEqual("Passw0rd!", hash);
            Assert.True(generator.VerifyPassword("Passw0rd!", hash));
            Assert.False(generator.VerifyPassword("passw0rd!", hash));
        }

        [Fact]
        public void Rfc2898HashIsSaltedSoTheSamePasswordGivesAnotherHash()
        {
            var generator = new Rfc2898DeriveBytesHashGenerator();
            var first = generator.GeneratePasswordHash("pin");
            Assert.Equal(36, Convert.FromBase64String(first).Length);
            Assert.NotEqual(first, generator.GeneratePasswordHash("pin"));
        }

        [Fact]
        public void ResumeCodeHashIsSixHexCharactersFixedByPinAndDate()
        {
            IResumeCodeHashGenerator generator = new ResumeCodeHashGenerator();
            var date = new DateTime(2026, 12, 13, 9, 30, 0);
            var code = generator.GenerateHash("1234", date);

            Assert.Matches("^[0-9a-f]{6}$", code);
            Assert.Equal(code, generator.GenerateHash("1234", date));
            Assert.NotEqual(code, generator.GenerateHash("1234", date.AddMinutes(1)));
            Assert.Throws<NullReferenceException>(() => generator.GenerateHash(null, date));
        }
    }
}
