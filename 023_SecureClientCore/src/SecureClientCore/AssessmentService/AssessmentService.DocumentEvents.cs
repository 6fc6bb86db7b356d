namespace SecureClientCore.AssessmentService {
    public partial class AssessmentService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public event GetDocumentListForItemCompletedEventHandler GetDocumentListForItemCompleted {
            add {
                GetDocumentListForItemCompletedEventHandler h0;
                GetDocumentListForItemCompletedEventHandler h2 = getDocumentListForItemCompleted;
                do {
                    h0 = h2;
                    GetDocumentListForItemCompletedEventHandler h1 = h0;
                    h1 += value;
                    h2 = System.Threading.Interlocked.CompareExchange(ref getDocumentListForItemCompleted, h1, h0);
                } while (!ReferenceEquals(h2, h0));
            }
            remove {
                GetDocumentListForItemCompletedEventHandler h0;
                GetDocumentListForItemCompletedEventHandler h2 = getDocumentListForItemCompleted;
                do {
                    h0 = h2;
                    GetDocumentListForItemCompletedEventHandler h1 = h0;
                    h1 -= value;
                    h2 = System.Threading.Interlocked.CompareExchange(ref getDocumentListForItemCompleted, h1, h0);
                } while (!ReferenceEquals(h2, h0));
            }
        }
        
        public event GetDocumentListForItemHtmlCompletedEventHandler GetDocumentListForItemHtmlCompleted {
            add {
                GetDocumentListForItemHtmlCompletedEventHandler h0;
                GetDocumentListForItemHtmlCompletedEventHandler h2 = getDocumentListForItemHtmlCompleted;
                do {
                    h0 = h2;
                    GetDocumentListForItemHtmlCompletedEventHandler h1 = h0;
                    h1 += value;
                    h2 = System.Threading.Interlocked.CompareExchange(ref getDocumentListForItemHtmlCompleted, h1, h0);
                } while (!ReferenceEquals(h2, h0));
            }
            remove {
                GetDocumentListForItemHtmlCompletedEventHandler h0;
                GetDocumentListForItemHtmlCompletedEventHandler h2 = getDocumentListForItemHtmlCompleted;
                do {
                    h0 = h2;
                    GetDocumentListForItemHtmlCompletedEventHandler h1 = h0;
                    h1 -= value;
                    h2 = System.Threading.Interlocked.CompareExchange(ref getDocumentListForItemHtmlCompleted, h1, h0);
                } while (!ReferenceEquals(h2, h0));
            }
        }
        
        public event DeleteDocumentCompletedEventHandler DeleteDocumentCompleted {
            add {
                DeleteDocumentCompletedEventHandler h0;
                DeleteDocumentCompletedEventHandler h2 = deleteDocumentCompleted;
                do {
                    h0 = h2;
                    DeleteDocumentCompletedEventHandler h1 = h0;
                    h1 += value;
                    h2 = System.Threading.Interlocked.CompareExchange(ref deleteDocumentCompleted, h1, h0);
                } while (!ReferenceEquals(h2, h0));
            }
            remove {
                DeleteDocumentCompletedEventHandler h0;
                DeleteDocumentCompletedEventHandler h2 = deleteDocumentCompleted;
                do {
                    h0 = h2;
                    DeleteDocumentCompletedEventHandler h1 = h0;
                    h1 -= value;
                    h2 = System.Threading.Interlocked.CompareExchange(ref deleteDocumentCompleted, h1, h0);
                } while (!ReferenceEquals(h2, h0));
            }
        }
        
        public event RenameDocumentCompletedEventHandler RenameDocumentCompleted {
            add {
                RenameDocumentCompletedEventHandler h0;
                RenameDocumentCompletedEventHandler h2 = renameDocumentCompleted;
                do {
                    h0 = h2;
                    RenameDocumentCompletedEventHandler h1 = h0;
                    h1 += value;
                    h2 = System.Threading.Interlocked.CompareExchange(ref renameDocumentCompleted, h1, h0);
                } while (!ReferenceEquals(h2, h0));
            }
            remove {
                RenameDocumentCompletedEventHandler h0;
                RenameDocumentCompletedEventHandler h2 = renameDocumentCompleted;
                do {
                    h0 = h2;
                    RenameDocumentCompletedEventHandler h1 = h0;
                    h1 -= value;
                    h2 = System.Threading.Interlocked.CompareExchange(ref renameDocumentCompleted, h1, h0);
                } while (!ReferenceEquals(h2, h0));
            }
        }
        
        public event SetExamStatusInProgressForSecureClientCompletedEventHandler SetExamStatusInProgressForSecureClientCompleted {
            add {
                SetExamStatusInProgressForSecureClientCompletedEventHandler h0;
                SetExamStatusInProgressForSecureClientCompletedEventHandler h2 = setExamStatusInProgressForSecureClientCompleted;
                do {
                    h0 = h2;
                    SetExamStatusInProgressForSecureClientCompletedEventHandler h1 = h0;
                    h1 += value;
                    h2 = System.Threading.Interlocked.CompareExchange(ref setExamStatusInProgressForSecureClientCompleted, h1, h0);
                } while (!ReferenceEquals(h2, h0));
            }
            remove {
                SetExamStatusInProgressForSecureClientCompletedEventHandler h0;
                SetExamStatusInProgressForSecureClientCompletedEventHandler h2 = setExamStatusInProgressForSecureClientCompleted;
                do {
                    h0 = h2;
                    SetExamStatusInProgressForSecureClientCompletedEventHandler h1 = h0;
                    h1 -= value;
                    h2 = System.Threading.Interlocked.CompareExchange(ref setExamStatusInProgressForSecureClientCompleted, h1, h0);
                } while (!ReferenceEquals(h2, h0));
            }
        }
        
        public event SetExamStatusInProgressForSecureClientHTMLCompletedEventHandler SetExamStatusInProgressForSecureClientHTMLCompleted {
            add {
                SetExamStatusInProgressForSecureClientHTMLCompletedEventHandler h0;
                SetExamStatusInProgressForSecureClientHTMLCompletedEventHandler h2 = setExamStatusInProgressForSecureClientHTMLCompleted;
                do {
                    h0 = h2;
                    SetExamStatusInProgressForSecureClientHTMLCompletedEventHandler h1 = h0;
                    h1 += value;
                    h2 = System.Threading.Interlocked.CompareExchange(ref setExamStatusInProgressForSecureClientHTMLCompleted, h1, h0);
                } while (!ReferenceEquals(h2, h0));
            }
            remove {
                SetExamStatusInProgressForSecureClientHTMLCompletedEventHandler h0;
                SetExamStatusInProgressForSecureClientHTMLCompletedEventHandler h2 = setExamStatusInProgressForSecureClientHTMLCompleted;
                do {
                    h0 = h2;
                    SetExamStatusInProgressForSecureClientHTMLCompletedEventHandler h1 = h0;
                    h1 -= value;
                    h2 = System.Threading.Interlocked.CompareExchange(ref setExamStatusInProgressForSecureClientHTMLCompleted, h1, h0);
                } while (!ReferenceEquals(h2, h0));
            }
        }
    }
}
