using System;
using System.Data;
using System.Data.SQLite;
using System.Security;

namespace SecureClientCore.Data
{
    /// <summary>
    /// The names the other pieces of this class call, joined to the pieces that do the work,
    /// and the parameter names the queries are written with.
    /// </summary>
    public partial class DataBaseQueries : DataBase, IData, IDisposable
    {
        private const string ClassName = nameof(DataBaseQueries);

        // SQL parameter names of SetUploadedDocumentState, SetUploadedAudioChunkState and the document lookups
        private const string DocumentExamSessionIdColumn = "@ExamSessionId";
        private const string DocumentIDColumn = "@DocId";
        private const string DocumentUploadedColumn = "@Uploaded";
        private const string CentralIdColumn = "@CentralId";
        private const string CentralDocItemIdColumn = "@ItemId";
        private const string CentralDocExamIdColumn = "@ExamInstanceId";
        private const string CentralDocExamAddedDateColumn = "@UploadDate";
        private const string UploadedParameterDBCol = "@State";
        private const string IdColumn = "@Id";

        private static class Constants
        {
            public const string ParamExamId = "@ExamId";
            public const string ParamItemId = "@ItemId";
            public const string ParamTaskFlag = "@TaskFlag";
            public const string ParamKeycode = "@Keycode";
            public const string ParamExamSessionId = "@ExamSessionId";

            public const string ErrorDataQueryItemContentEncrypted = "ItemContentEncrypted";
            public const string UpdateTestSessionCurrentKeycode = "UpdateBatteryTestSessionCurrentKeycode";
            public const string InsertBatteryTestSessionCurrentKeycode = "InsertBatteryTestSessionCurrentKeycode";
            public const string ErrorDataExamSummaryQuery = "ExamSummaryQuery";
            public const string ErrorRemoveAudioChunks = "RemoveAudioChunks";
        }

        private static string DatabasePath => AppDomain.CurrentDomain.BaseDirectory + ConstantsFactory.GetConstants().LOCAL_DATABASE_PATH;

        private byte[] RetrieveItemVersioned(string itemId, int itemVersion, object itemSuffix)
        {
            return ((IData)this).GetItemSpaceBuffer(itemId, itemVersion, itemSuffix);
        }

        private SecureString GetEncryptedItemEncryptionKeyVersioned(string itemId, int itemVersion, string itemSuffix)
        {
            return ((IData)this).GetItemSpacePath(itemId, itemVersion, itemSuffix);
        }

        private int GetItemContentIdForItem(string itemId, int itemVersion, object itemSuffix)
        {
            return ((IData)this).GetContentIdForItemSpace(itemId, itemVersion, itemSuffix);
        }

        private bool? GetItemContentAdvancedEncryptionForItem(string itemId, int itemVersion, object itemSuffix)
        {
            return ItemContentEncrypted(itemId, itemVersion, itemSuffix);
        }

        private DataTable GetEncryptedStructureEntry(string examKeyCode)
        {
            return ExamStructure(examKeyCode);
        }

        private void GetData(string itemId, int examSessionId, string sqlQuery, out DataSet data)
        {
            ExamSummaryQuery(itemId, examSessionId, sqlQuery, out data);
        }

        /// <summary>
        /// The password the structure xml is stored under (the local data key the writers encrypt with).
        /// </summary>
        private static string GetCurrentEncryptionFilename()
        {
            return ConstantsFactory.GetConstants().Sync_Local_Data_EncryptionKey;
        }

        /// <summary>
        /// Drops the open connection, so InitialiseDb opens the database of the given suffix.
        /// </summary>
        private void CleanConnection(string suffix)
        {
            lock (_threadLocker)
            {
                if (_conn == null)
                    return;

                CloseConnection();
                _conn.Dispose();
                _conn = null;
            }
        }
    }
}
