using System;
using System.Web.Services;
using System.Xml.Serialization;

namespace SecureClientCore.AssessmentService
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9221.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://assessment.example/secureassess/")]
    public enum EDeliveryEngine
    {
        /// <remarks/>
        UNKNOWN,

        /// <remarks/>
        HTML,

        /// <remarks/>
        Web,

        /// <remarks/>
        SecureClient,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void CheckExamsStateCompletedEventHandler(object sender, CheckExamsStateCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void ConfirmCandidateDetailsCompletedEventHandler(object sender, ConfirmCandidateDetailsCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void ConfirmCandidateDetailsForHtmlCompletedEventHandler(object sender, ConfirmCandidateDetailsForHtmlCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void ConfirmCandidateDetailsForSecureClientCompletedEventHandler(object sender, ConfirmCandidateDetailsForSecureClientCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void CreateContentPackageForExamInstanceCompletedEventHandler(object sender, CreateContentPackageForExamInstanceCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void CreatePackageForDocumentInstanceCompletedEventHandler(object sender, CreatePackageForDocumentInstanceCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void DeleteDocumentCompletedEventHandler(object sender, DeleteDocumentCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void DestroyTokenCompletedEventHandler(object sender, DestroyTokenCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void DownloadItemContentPackageCompletedEventHandler(object sender, DownloadItemContentPackageCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void DownloadExamSessionDocumentsCompletedEventHandler(object sender, DownloadExamSessionDocumentsCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void DownloadAudioCompletedEventHandler(object sender, DownloadAudioCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void DownloadQualityReviewCommentsCompletedEventHandler(object sender, DownloadQualityReviewCommentsCompletedEventArgs e);
}
