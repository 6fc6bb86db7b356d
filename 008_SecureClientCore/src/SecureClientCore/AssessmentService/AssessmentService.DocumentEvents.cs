/*
 * Six completion events of the SOAP client proxy get hand-written add and remove accessors:
 * document listing, plain and HTML; document deletion; document renaming; and two variants of
 * setting exam status in progress. Each accessor updates that event's own private delegate field
 * through an optimistic compare-and-swap loop rather than a lock, so subscriptions made from
 * several threads at once cannot overwrite one another. All twelve accessors follow the same
 * pattern and differ only in delegate type and field, so a change to one should be mirrored in the
 * rest.
 */
namespace SecureClientCore.AssessmentService {
    
    public partial class AssessmentService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public event GetDocumentListForItemCompletedEventHandler GetDocumentListForItemCompleted {
            add {
                // Takes a snapshot of the field; if another thread changes the field meanwhile,
                // the loop retries from the newer value.
                GetDocumentListForItemCompletedEventHandler current = bdc;
                GetDocumentListForItemCompletedEventHandler previous;
                // The casts to object in the exit test force a reference comparison, which matches
                // the identity check CompareExchange performs; delegate equality would compare
                // invocation lists instead.
                do {
                    previous = current;
                    // Combine builds a new delegate and leaves previous untouched, so a failed
                    // swap costs only this attempt; combining onto a null field yields value
                    // itself, and a null value leaves the list as it was.
                    GetDocumentListForItemCompletedEventHandler updated = (GetDocumentListForItemCompletedEventHandler)System.Delegate.Combine(previous, value);
                    // CompareExchange writes updated only if the field still holds previous, and
                    // it returns what it found either way. Example: threads A and B both read
                    // null; A swaps in its handler, gets null back and stops; B finds A's handler
                    // instead of null, gets it back, loops, and combines onto it.
                    current = System.Threading.Interlocked.CompareExchange(ref bdc, updated, previous);
                } while ((object)current != (object)previous);
            }
            // Removal uses the same retry loop, so an add racing this remove is not lost.
            remove {
                GetDocumentListForItemCompletedEventHandler current = bdc;
                GetDocumentListForItemCompletedEventHandler previous;
                do {
                    previous = current;
                    // Remove drops the last occurrence of value's invocation list. If nothing
                    // matches, the same instance is written back unchanged; removing the only
                    // handler leaves the field null.
                    GetDocumentListForItemCompletedEventHandler updated = (GetDocumentListForItemCompletedEventHandler)System.Delegate.Remove(previous, value);
                    // A swap that fails here means a concurrent subscribe or unsubscribe won; the
                    // retry reapplies the removal to that newer list.
                    current = System.Threading.Interlocked.CompareExchange(ref bdc, updated, previous);
                } while ((object)current != (object)previous);
            }
        }
        
        /// <remarks/>
        public event GetDocumentListForItemHtmlCompletedEventHandler GetDocumentListForItemHtmlCompleted {
            // Uses the same lock-free subscribe loop, here against the field behind the HTML
            // document-list event.
            add {
                GetDocumentListForItemHtmlCompletedEventHandler current = bdd;
                GetDocumentListForItemHtmlCompletedEventHandler previous;
                do {
                    previous = current;
                    GetDocumentListForItemHtmlCompletedEventHandler updated = (GetDocumentListForItemHtmlCompletedEventHandler)System.Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref bdd, updated, previous);
                } while ((object)current != (object)previous);
            }
            // Unsubscribing a handler that was never added changes nothing and does not throw.
            remove {
                GetDocumentListForItemHtmlCompletedEventHandler current = bdd;
                GetDocumentListForItemHtmlCompletedEventHandler previous;
                do {
                    previous = current;
                    GetDocumentListForItemHtmlCompletedEventHandler updated = (GetDocumentListForItemHtmlCompletedEventHandler)System.Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref bdd, updated, previous);
                } while ((object)current != (object)previous);
            }
        }
        
        /// <remarks/>
        public event DeleteDocumentCompletedEventHandler DeleteDocumentCompleted {
            // Adding the same handler twice subscribes it twice; it then runs twice per raise and
            // needs two removes.
            add {
                DeleteDocumentCompletedEventHandler current = bde;
                DeleteDocumentCompletedEventHandler previous;
                do {
                    previous = current;
                    DeleteDocumentCompletedEventHandler updated = (DeleteDocumentCompletedEventHandler)System.Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref bde, updated, previous);
                } while ((object)current != (object)previous);
            }
            // Follows the same swap-and-retry pattern as the other remove accessors, on the
            // deletion event's field.
            remove {
                DeleteDocumentCompletedEventHandler current = bde;
                DeleteDocumentCompletedEventHandler previous;
                do {
                    previous = current;
                    DeleteDocumentCompletedEventHandler updated = (DeleteDocumentCompletedEventHandler)System.Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref bde, updated, previous);
                } while ((object)current != (object)previous);
            }
        }
        
        /// <remarks/>
        public event RenameDocumentCompletedEventHandler RenameDocumentCompleted {
            // Subscribers to the rename event are kept in their own field, so the rename list
            // never mixes with the other events' lists.
            add {
                RenameDocumentCompletedEventHandler current = bdf;
                RenameDocumentCompletedEventHandler previous;
                do {
                    previous = current;
                    RenameDocumentCompletedEventHandler updated = (RenameDocumentCompletedEventHandler)System.Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref bdf, updated, previous);
                } while ((object)current != (object)previous);
            }
            // Retries until its own read of the field is the value it replaced, even under
            // contention.
            remove {
                RenameDocumentCompletedEventHandler current = bdf;
                RenameDocumentCompletedEventHandler previous;
                do {
                    previous = current;
                    RenameDocumentCompletedEventHandler updated = (RenameDocumentCompletedEventHandler)System.Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref bdf, updated, previous);
                } while ((object)current != (object)previous);
            }
        }
        
        /// <remarks/>
        public event SetExamStatusInProgressForSecureClientCompletedEventHandler SetExamStatusInProgressForSecureClientCompleted {
            // Uses the same pattern as above, for the secure-client exam-status event.
            add {
                SetExamStatusInProgressForSecureClientCompletedEventHandler current = bdg;
                SetExamStatusInProgressForSecureClientCompletedEventHandler previous;
                do {
                    previous = current;
                    SetExamStatusInProgressForSecureClientCompletedEventHandler updated = (SetExamStatusInProgressForSecureClientCompletedEventHandler)System.Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref bdg, updated, previous);
                } while ((object)current != (object)previous);
            }
            // Removing from an empty (null) field gives null again, and the swap succeeds on the
            // first pass.
            remove {
                SetExamStatusInProgressForSecureClientCompletedEventHandler current = bdg;
                SetExamStatusInProgressForSecureClientCompletedEventHandler previous;
                do {
                    previous = current;
                    SetExamStatusInProgressForSecureClientCompletedEventHandler updated = (SetExamStatusInProgressForSecureClientCompletedEventHandler)System.Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref bdg, updated, previous);
                } while ((object)current != (object)previous);
            }
        }
        
        /// <remarks/>
        public event SetExamStatusInProgressForSecureClientHTMLCompletedEventHandler SetExamStatusInProgressForSecureClientHTMLCompleted {
            // This is the HTML counterpart of the exam-status event, with a separate backing
            // field.
            add {
                SetExamStatusInProgressForSecureClientHTMLCompletedEventHandler current = bdh;
                SetExamStatusInProgressForSecureClientHTMLCompletedEventHandler previous;
                do {
                    previous = current;
                    SetExamStatusInProgressForSecureClientHTMLCompletedEventHandler updated = (SetExamStatusInProgressForSecureClientHTMLCompletedEventHandler)System.Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref bdh, updated, previous);
                } while ((object)current != (object)previous);
            }
            // This is the last remove accessor and is identical in shape to the others; it exits
            // once CompareExchange confirms the field was unchanged since its read.
            remove {
                SetExamStatusInProgressForSecureClientHTMLCompletedEventHandler current = bdh;
                SetExamStatusInProgressForSecureClientHTMLCompletedEventHandler previous;
                do {
                    previous = current;
                    SetExamStatusInProgressForSecureClientHTMLCompletedEventHandler updated = (SetExamStatusInProgressForSecureClientHTMLCompletedEventHandler)System.Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref bdh, updated, previous);
                } while ((object)current != (object)previous);
            }
        }
    }
}
