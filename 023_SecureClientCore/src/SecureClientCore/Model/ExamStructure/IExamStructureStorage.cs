/*
 * Exposes the current exam, its item list and its file-attach items, which SetExamStructure and
 * SetFileAttachItems receive as strings. Lookups find an item by id, or by a download value that
 * AddDownload pairs with an item id and RemoveDownload drops.
 */
using System.Collections.Generic;
using SecureClientCore.Utility.Items;

namespace SecureClientCore.Model.ExamStructure
{
    public interface IExamStructureStorage
    {
        Exam CurrentExam { get; }

        string LastFocusedItemId { get; set; }

        List<FileAttachItem> FileAttachItems { get; }

        List<BaseItem> Items { get; }

        void SetExamStructure(string examStructure);

        void SetFileAttachItems(string fileAttachItemsXml);

        BaseItem FindItemById(string itemId);

        bool IsManualFileAttachItem(string itemId);

        BaseItem FindItemByDownload(string download);

        void RemoveDownload(string download);

        void AddDownload(string itemId, string download);
    }
}
