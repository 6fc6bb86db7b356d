/*
 * Declares six public events on the SOAP client proxy, each for the completion of a document or
 * exam-status service call, and gives each its own add and remove accessors. Every accessor
 * updates its private delegate field with a lock-free retry loop. It reads the field, builds a new
 * combined or reduced delegate, and publishes it with Interlocked.CompareExchange only if the
 * field still holds what was read. The six events share no state and need no call order.
 */
namespace SecureClientCore.AssessmentService {
    public partial class AssessmentService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Handlers subscribed here are stored in getDocumentListForItemCompleted. Subscribing the
        /// same handler twice stores it twice, and it then runs once per copy.
        /// </summary>
        public event GetDocumentListForItemCompletedEventHandler GetDocumentListForItemCompleted {
            add {
                GetDocumentListForItemCompletedEventHandler previous;
                // The field is read once before the loop. On each retry the loop reuses the value
                // that CompareExchange just returned instead of reading the field again.
                GetDocumentListForItemCompletedEventHandler current = getDocumentListForItemCompleted;
                do {
                    previous = current;
                    // Delegates are immutable, so this builds a new invocation list rather than
                    // changing the old one. A null previous yields just value, and a null value
                    // leaves previous unchanged.
                    GetDocumentListForItemCompletedEventHandler combined = previous + value;
                    // CompareExchange stores combined only if the field still equals previous, and
                    // it returns what the field held. Example: the field holds A and this thread
                    // builds A+B, but another thread has meanwhile stored A+C. The call returns
                    // A+C, which is not A, so the loop retries and stores A+C+B, keeping both
                    // subscriptions.
                    current = System.Threading.Interlocked.CompareExchange(ref getDocumentListForItemCompleted, combined, previous);
                } while (!ReferenceEquals(current, previous));
            }
            remove {
                GetDocumentListForItemCompletedEventHandler previous;
                GetDocumentListForItemCompletedEventHandler current = getDocumentListForItemCompleted;
                do {
                    previous = current;
                    // Subtraction removes the last occurrence of value from the invocation list.
                    // If value is absent, the result equals previous, and removing the only
                    // handler yields null, leaving no subscribers.
                    GetDocumentListForItemCompletedEventHandler reduced = previous - value;
                    // This uses the same compare-and-swap retry as add. An unsubscribe racing a
                    // subscribe is retried against the newer list rather than overwriting it.
                    current = System.Threading.Interlocked.CompareExchange(ref getDocumentListForItemCompleted, reduced, previous);
                } while (!ReferenceEquals(current, previous));
            }
        }
        
        /// <summary>
        /// This is the HTML variant of the document-list completion event. It is backed by its own
        /// field, so its subscribers are kept apart from those of GetDocumentListForItemCompleted.
        /// </summary>
        public event GetDocumentListForItemHtmlCompletedEventHandler GetDocumentListForItemHtmlCompleted {
            add {
                GetDocumentListForItemHtmlCompletedEventHandler previous;
                GetDocumentListForItemHtmlCompletedEventHandler current = getDocumentListForItemHtmlCompleted;
                do {
                    previous = current;
                    GetDocumentListForItemHtmlCompletedEventHandler combined = previous + value;
                    current = System.Threading.Interlocked.CompareExchange(ref getDocumentListForItemHtmlCompleted, combined, previous);
                } while (!ReferenceEquals(current, previous));
            }
            remove {
                GetDocumentListForItemHtmlCompletedEventHandler previous;
                GetDocumentListForItemHtmlCompletedEventHandler current = getDocumentListForItemHtmlCompleted;
                do {
                    previous = current;
                    GetDocumentListForItemHtmlCompletedEventHandler reduced = previous - value;
                    current = System.Threading.Interlocked.CompareExchange(ref getDocumentListForItemHtmlCompleted, reduced, previous);
                } while (!ReferenceEquals(current, previous));
            }
        }
        
        /// <summary>
        /// This is the completion event for deleting a document, and its field is swapped with the
        /// same compare-and-swap loops.
        /// </summary>
        public event DeleteDocumentCompletedEventHandler DeleteDocumentCompleted {
            add {
                DeleteDocumentCompletedEventHandler previous;
                DeleteDocumentCompletedEventHandler current = deleteDocumentCompleted;
                do {
                    previous = current;
                    DeleteDocumentCompletedEventHandler combined = previous + value;
                    current = System.Threading.Interlocked.CompareExchange(ref deleteDocumentCompleted, combined, previous);
                } while (!ReferenceEquals(current, previous));
            }
            remove {
                DeleteDocumentCompletedEventHandler previous;
                DeleteDocumentCompletedEventHandler current = deleteDocumentCompleted;
                do {
                    previous = current;
                    DeleteDocumentCompletedEventHandler reduced = previous - value;
                    current = System.Threading.Interlocked.CompareExchange(ref deleteDocumentCompleted, reduced, previous);
                } while (!ReferenceEquals(current, previous));
            }
        }
        
        /// <summary>
        /// This is the completion event for renaming a document, with renameDocumentCompleted as
        /// the only value its accessors read or write.
        /// </summary>
        public event RenameDocumentCompletedEventHandler RenameDocumentCompleted {
            add {
                RenameDocumentCompletedEventHandler previous;
                RenameDocumentCompletedEventHandler current = renameDocumentCompleted;
                do {
                    previous = current;
                    RenameDocumentCompletedEventHandler combined = previous + value;
                    current = System.Threading.Interlocked.CompareExchange(ref renameDocumentCompleted, combined, previous);
                } while (!ReferenceEquals(current, previous));
            }
            remove {
                RenameDocumentCompletedEventHandler previous;
                RenameDocumentCompletedEventHandler current = renameDocumentCompleted;
                do {
                    previous = current;
                    RenameDocumentCompletedEventHandler reduced = previous - value;
                    current = System.Threading.Interlocked.CompareExchange(ref renameDocumentCompleted, reduced, previous);
                } while (!ReferenceEquals(current, previous));
            }
        }
        
        /// <summary>
        /// This is the completion event for setting exam status to in progress. Its accessors touch
        /// only setExamStatusInProgressForSecureClientCompleted.
        /// </summary>
        public event SetExamStatusInProgressForSecureClientCompletedEventHandler SetExamStatusInProgressForSecureClientCompleted {
            add {
                SetExamStatusInProgressForSecureClientCompletedEventHandler previous;
                SetExamStatusInProgressForSecureClientCompletedEventHandler current = setExamStatusInProgressForSecureClientCompleted;
                do {
                    previous = current;
                    SetExamStatusInProgressForSecureClientCompletedEventHandler combined = previous + value;
                    current = System.Threading.Interlocked.CompareExchange(ref setExamStatusInProgressForSecureClientCompleted, combined, previous);
                } while (!ReferenceEquals(current, previous));
            }
            remove {
                SetExamStatusInProgressForSecureClientCompletedEventHandler previous;
                SetExamStatusInProgressForSecureClientCompletedEventHandler current = setExamStatusInProgressForSecureClientCompleted;
                do {
                    previous = current;
                    SetExamStatusInProgressForSecureClientCompletedEventHandler reduced = previous - value;
                    current = System.Threading.Interlocked.CompareExchange(ref setExamStatusInProgressForSecureClientCompleted, reduced, previous);
                } while (!ReferenceEquals(current, previous));
            }
        }
        
        /// <summary>
        /// This is the HTML variant of the exam-status event, kept in its own field, so subscribing
        /// to one variant leaves the other variant's list unchanged.
        /// </summary>
        public event SetExamStatusInProgressForSecureClientHTMLCompletedEventHandler SetExamStatusInProgressForSecureClientHTMLCompleted {
            add {
                SetExamStatusInProgressForSecureClientHTMLCompletedEventHandler previous;
                SetExamStatusInProgressForSecureClientHTMLCompletedEventHandler current = setExamStatusInProgressForSecureClientHTMLCompleted;
                do {
                    previous = current;
                    SetExamStatusInProgressForSecureClientHTMLCompletedEventHandler combined = previous + value;
                    // Under heavy concurrent subscription this loop may run several passes. Each
                    // pass does only one delegate build and one swap attempt, and it ends as soon
                    // as the field is unchanged between read and swap.
                    current = System.Threading.Interlocked.CompareExchange(ref setExamStatusInProgressForSecureClientHTMLCompleted, combined, previous);
                } while (!ReferenceEquals(current, previous));
            }
            remove {
                SetExamStatusInProgressForSecureClientHTMLCompletedEventHandler previous;
                SetExamStatusInProgressForSecureClientHTMLCompletedEventHandler current = setExamStatusInProgressForSecureClientHTMLCompleted;
                do {
                    previous = current;
                    SetExamStatusInProgressForSecureClientHTMLCompletedEventHandler reduced = previous - value;
                    current = System.Threading.Interlocked.CompareExchange(ref setExamStatusInProgressForSecureClientHTMLCompleted, reduced, previous);
                } while (!ReferenceEquals(current, previous));
            }
        }
    }
}
