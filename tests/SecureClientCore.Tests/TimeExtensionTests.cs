using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using SecureClientCore.Data;
using SecureClientCore.TimeExtension;
using Surpass.Common.Encryption.FenreLia;
using Xunit;

namespace SecureClientCore.Tests
{
    /// <summary>
    /// Time extension: a result from the server carrying a break allowance (EXAMRESULT/BREAKRESULT, minutes) adds
    /// the minutes not granted yet to the exam's scheduled duration, stores the structure encrypted again and records
    /// the allowance. The exam store is a stand-in holding one exam.
    /// </summary>
    public class TimeExtensionTests
    {
        private const string Keycode = "TIMEKC01";
        private const string Password = "local-data-password";

        private const string Structure =
            "<ASSESSMENTSCORM><SCORMPARAM>TimedExam</SCORMPARAM>" +
            "<SECTION ID=\"1\"><VALUE>60</VALUE></SECTION></ASSESSMENTSCORM>";

        private sealed class Store
        {
            public string StructureXml;
            public int ExtensionTime;
            public int? StoredExtension;

            public IData Data()
            {
                return new InterfaceFake<IData>()
                    .On("get_StructureLock", _ => this)
                    .On(nameof(IData.GetDecryptedStructureXml), _ => new Encryption().Decrypt(StructureXml, Password, true))
                    .On(nameof(IData.GetExamExtensionTime), _ => ExtensionTime)
                    .On(nameof(IData.UpdateStructureXml), a => { StructureXml = (string)a[1]; return 1; })
                    .On(nameof(IData.SetExamExtensionTimeMin), a => { StoredExtension = (int)a[1]; return null; })
                    .Object;
            }
        }

        private static XmlDocument Result(string breakResult)
        {
            var document = new XmlDocument();
            document.LoadXml(breakResult == null
                ? "<EXAMRESULT/>"
                : "<EXAMRESULT><BREAKRESULT>" + breakResult + "</BREAKRESULT></EXAMRESULT>");
            return document;
        }

        private static int ScheduledMinutes(Store store)
        {
            var structure = XDocument.Parse(new Encryption().Decrypt(store.StructureXml, Password, true));
            return int.Parse(structure.Descendants("SECTION").First().Element("VALUE").Value);
        }

        [Fact]
        public void BreakAllowanceFromTheServerExtendsTheScheduledDuration()
        {
            var store = new Store { StructureXml = new Encryption().Encrypt(Structure, Password, true), ExtensionTime = 5 };
            var timeExtension = new CTimeExtension(store.Data(), new Encryption(), Password, NullLoggerFactory.Create());

            Assert.True(timeExtension.ProcessExamTimingData(Keycode, Result("15")));

            Assert.Equal(70, ScheduledMinutes(store));
            Assert.Equal(15, store.StoredExtension);
        }

        [Theory]
        [InlineData("5")]
        [InlineData("3")]
        [InlineData(null)]
        [InlineData("soon")]
        public void NoNewAllowanceLeavesTheExamAsItIs(string breakResult)
        {
            var encrypted = new Encryption().Encrypt(Structure, Password, true);
            var store = new Store { StructureXml = encrypted, ExtensionTime = 5 };
            var timeExtension = new CTimeExtension(store.Data(), new Encryption(), Password, NullLoggerFactory.Create());

            Assert.True(timeExtension.ProcessExamTimingData(Keycode, Result(breakResult)));

            Assert.Equal(encrypted, store.StructureXml);
            Assert.Null(store.StoredExtension);
        }

        [Fact]
        public void StructureWithoutADurationIsRejected()
        {
            const string noDuration = "<ASSESSMENTSCORM><SCORMPARAM>TimedExam</SCORMPARAM><SECTION ID=\"1\"/></ASSESSMENTSCORM>";
            var store = new Store { StructureXml = new Encryption().Encrypt(noDuration, Password, true), ExtensionTime = 0 };
            var timeExtension = new CTimeExtension(store.Data(), new Encryption(), Password, NullLoggerFactory.Create());

            var error = Assert.Throws<CCoreException>(() => timeExtension.ProcessExamTimingData(Keycode, Result("10")));

            Assert.Equal((int)EErrorCodes.GeneralXmlError, error.ErrorCode);
            Assert.Null(store.StoredExtension);
        }

        [Fact]
        public void ASecondExamIsExtendedByItsOwnAllowanceNotTheFirstExamsOne()
        {
            var store = new Store { StructureXml = new Encryption().Encrypt(Structure, Password, true), ExtensionTime = 5 };
            var timeExtension = new CTimeExtension(store.Data(), new Encryption(), Password, NullLoggerFactory.Create());
            Assert.True(timeExtension.ProcessExamTimingData(Keycode, Result("15")));

            // the next exam (the same instance): 12 minutes granted already, 15 now
            store.StructureXml = new Encryption().Encrypt(Structure, Password, true);
            store.ExtensionTime = 12;
            Assert.True(timeExtension.ProcessExamTimingData("TIMEKC02", Result("15")));

            Assert.Equal(63, ScheduledMinutes(store));
            Assert.Equal(15, store.StoredExtension);
        }
    }
}
