namespace SecureClientCore.AssessmentService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    public partial class AssessmentService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public event SubmitExamForHtmlCompletedEventHandler SubmitExamForHtmlCompleted {
            add {
                SubmitExamForHtmlCompletedEventHandler current = eaw;
                SubmitExamForHtmlCompletedEventHandler previous;
                do {
                    previous = current;
                    SubmitExamForHtmlCompletedEventHandler combined = (SubmitExamForHtmlCompletedEventHandler)Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref eaw, combined, previous);
                } while ((object)current != (object)previous);
            }
            remove {
                SubmitExamForHtmlCompletedEventHandler current = eaw;
                SubmitExamForHtmlCompletedEventHandler previous;
                do {
                    previous = current;
                    SubmitExamForHtmlCompletedEventHandler reduced = (SubmitExamForHtmlCompletedEventHandler)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref eaw, reduced, previous);
                } while ((object)current != (object)previous);
            }
        }
        
        public event UploadDocumentsForExamSessionForSecureClientResilenceCompletedEventHandler UploadDocumentsForExamSessionForSecureClientResilenceCompleted {
            add {
                UploadDocumentsForExamSessionForSecureClientResilenceCompletedEventHandler current = eax;
                UploadDocumentsForExamSessionForSecureClientResilenceCompletedEventHandler previous;
                do {
                    previous = current;
                    UploadDocumentsForExamSessionForSecureClientResilenceCompletedEventHandler combined = (UploadDocumentsForExamSessionForSecureClientResilenceCompletedEventHandler)Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref eax, combined, previous);
                } while ((object)current != (object)previous);
            }
            remove {
                UploadDocumentsForExamSessionForSecureClientResilenceCompletedEventHandler current = eax;
                UploadDocumentsForExamSessionForSecureClientResilenceCompletedEventHandler previous;
                do {
                    previous = current;
                    UploadDocumentsForExamSessionForSecureClientResilenceCompletedEventHandler reduced = (UploadDocumentsForExamSessionForSecureClientResilenceCompletedEventHandler)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref eax, reduced, previous);
                } while ((object)current != (object)previous);
            }
        }
        
        public event CreateContentPackageForExamInstanceCompletedEventHandler CreateContentPackageForExamInstanceCompleted {
            add {
                CreateContentPackageForExamInstanceCompletedEventHandler current = eay;
                CreateContentPackageForExamInstanceCompletedEventHandler previous;
                do {
                    previous = current;
                    CreateContentPackageForExamInstanceCompletedEventHandler combined = (CreateContentPackageForExamInstanceCompletedEventHandler)Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref eay, combined, previous);
                } while ((object)current != (object)previous);
            }
            remove {
                CreateContentPackageForExamInstanceCompletedEventHandler current = eay;
                CreateContentPackageForExamInstanceCompletedEventHandler previous;
                do {
                    previous = current;
                    CreateContentPackageForExamInstanceCompletedEventHandler reduced = (CreateContentPackageForExamInstanceCompletedEventHandler)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref eay, reduced, previous);
                } while ((object)current != (object)previous);
            }
        }
        
        public event DownloadItemContentPackageCompletedEventHandler DownloadItemContentPackageCompleted {
            add {
                DownloadItemContentPackageCompletedEventHandler current = eaz;
                DownloadItemContentPackageCompletedEventHandler previous;
                do {
                    previous = current;
                    DownloadItemContentPackageCompletedEventHandler combined = (DownloadItemContentPackageCompletedEventHandler)Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref eaz, combined, previous);
                } while ((object)current != (object)previous);
            }
            remove {
                DownloadItemContentPackageCompletedEventHandler current = eaz;
                DownloadItemContentPackageCompletedEventHandler previous;
                do {
                    previous = current;
                    DownloadItemContentPackageCompletedEventHandler reduced = (DownloadItemContentPackageCompletedEventHandler)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref eaz, reduced, previous);
                } while ((object)current != (object)previous);
            }
        }
        
        public event CreatePackageForDocumentInstanceCompletedEventHandler CreatePackageForDocumentInstanceCompleted {
            add {
                CreatePackageForDocumentInstanceCompletedEventHandler current = eba;
                CreatePackageForDocumentInstanceCompletedEventHandler previous;
                do {
                    previous = current;
                    CreatePackageForDocumentInstanceCompletedEventHandler combined = (CreatePackageForDocumentInstanceCompletedEventHandler)Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref eba, combined, previous);
                } while ((object)current != (object)previous);
            }
            remove {
                CreatePackageForDocumentInstanceCompletedEventHandler current = eba;
                CreatePackageForDocumentInstanceCompletedEventHandler previous;
                do {
                    previous = current;
                    CreatePackageForDocumentInstanceCompletedEventHandler reduced = (CreatePackageForDocumentInstanceCompletedEventHandler)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref eba, reduced, previous);
                } while ((object)current != (object)previous);
            }
        }
        
        public event DownloadExamSessionDocumentsCompletedEventHandler DownloadExamSessionDocumentsCompleted {
            add {
                DownloadExamSessionDocumentsCompletedEventHandler current = ebb;
                DownloadExamSessionDocumentsCompletedEventHandler previous;
                do {
                    previous = current;
                    DownloadExamSessionDocumentsCompletedEventHandler combined = (DownloadExamSessionDocumentsCompletedEventHandler)Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref ebb, combined, previous);
                } while ((object)current != (object)previous);
            }
            remove {
                DownloadExamSessionDocumentsCompletedEventHandler current = ebb;
                DownloadExamSessionDocumentsCompletedEventHandler previous;
                do {
                    previous = current;
                    DownloadExamSessionDocumentsCompletedEventHandler reduced = (DownloadExamSessionDocumentsCompletedEventHandler)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref ebb, reduced, previous);
                } while ((object)current != (object)previous);
            }
        }
    }
}
