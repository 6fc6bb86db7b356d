using System;

namespace ZALNOLIA.Surpass.SecureClient
{
    /// <summary>
    /// What the admin console asks of the main form: the invigilator download window and its notices.
    /// </summary>
    public interface ISecureclientForm
    {
        void InitInviligilateFormForDownload(string username, string token, Action<SecureAssessWebBrowserForm> afterInitAction, SecureAssessWebBrowserForm.DownloadClick downloadAction);

        void NotifyDownloadCompleted();

        void ShowInsufficientPermissionsForDownloadPopup(object examIds);

        void OnDownloadExamsStarted();

        IAsyncResult BeginInvoke(Delegate method);
    }
}
