/*
 * Maintains the subscriber lists of six events on this SOAP HTTP client proxy class, each list
 * held in its own delegate field. Every subscribe or unsubscribe builds a new combined delegate
 * from a snapshot of the field. It then publishes that delegate with Interlocked.CompareExchange,
 * retrying until no other thread has changed the field in between. No lock is taken, and the six
 * events share no state, so changes to different events never interfere.
 */
namespace SecureClientCore.AssessmentService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    public partial class AssessmentService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Subscriptions to this event are kept in submitExamForHtmlCompleted. The accessors
        /// replace that field with a new immutable delegate rather than mutating it, so a reader
        /// already holding the old value is unaffected by a concurrent change.
        /// </summary>
        public event SubmitExamForHtmlCompletedEventHandler SubmitExamForHtmlCompleted {
            add {
                // Snapshot of the field, used as the expected value for the first compare-and-swap
                // attempt.
                SubmitExamForHtmlCompletedEventHandler current = submitExamForHtmlCompleted;
                SubmitExamForHtmlCompletedEventHandler previous;
                do {
                    previous = current;
                    // Delegate.Combine never changes previous. It returns a new list with value
                    // appended, returns value alone when previous is null (first subscriber), and
                    // returns previous unchanged when value is null.
                    SubmitExamForHtmlCompletedEventHandler combined = (SubmitExamForHtmlCompletedEventHandler)Delegate.Combine(previous, value);
                    // CompareExchange writes combined only if the field still holds previous, and
                    // it always returns what the field held. If another thread subscribed in
                    // between, the returned delegate differs, so the loop rebuilds from that newer
                    // list instead of overwriting it and losing the other handler. The object
                    // casts force a reference comparison, matching what CompareExchange checks,
                    // since delegate == compares invocation lists by value.
                    current = System.Threading.Interlocked.CompareExchange(ref submitExamForHtmlCompleted, combined, previous);
                } while ((object)current != (object)previous);
            }
            // Unsubscribing uses the same retry loop, with Delegate.Remove in place of Combine.
            remove {
                SubmitExamForHtmlCompletedEventHandler current = submitExamForHtmlCompleted;
                SubmitExamForHtmlCompletedEventHandler previous;
                do {
                    previous = current;
                    // Delegate.Remove drops the last occurrence of value from the list. A handler
                    // added twice stays subscribed once after one removal, a handler not in the
                    // list leaves previous unchanged, and removing the only handler yields null.
                    SubmitExamForHtmlCompletedEventHandler reduced = (SubmitExamForHtmlCompletedEventHandler)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref submitExamForHtmlCompleted, reduced, previous);
                } while ((object)current != (object)previous);
            }
        }
        
        /// <summary>
        /// Same lock-free pattern as above, backed by
        /// uploadDocumentsForExamSessionForSecureClientResilenceCompleted.
        /// </summary>
        public event UploadDocumentsForExamSessionForSecureClientResilenceCompletedEventHandler UploadDocumentsForExamSessionForSecureClientResilenceCompleted {
            add {
                UploadDocumentsForExamSessionForSecureClientResilenceCompletedEventHandler current = uploadDocumentsForExamSessionForSecureClientResilenceCompleted;
                UploadDocumentsForExamSessionForSecureClientResilenceCompletedEventHandler previous;
                do {
                    previous = current;
                    UploadDocumentsForExamSessionForSecureClientResilenceCompletedEventHandler combined = (UploadDocumentsForExamSessionForSecureClientResilenceCompletedEventHandler)Delegate.Combine(previous, value);
                    // Trace: threads A and B both read an empty field and each combine one
                    // handler. A's swap succeeds and returns null. B's swap then finds A's handler
                    // and returns it, so B retries with current set to A's handler and publishes a
                    // list holding both.
                    current = System.Threading.Interlocked.CompareExchange(ref uploadDocumentsForExamSessionForSecureClientResilenceCompleted, combined, previous);
                } while ((object)current != (object)previous);
            }
            remove {
                UploadDocumentsForExamSessionForSecureClientResilenceCompletedEventHandler current = uploadDocumentsForExamSessionForSecureClientResilenceCompleted;
                UploadDocumentsForExamSessionForSecureClientResilenceCompletedEventHandler previous;
                do {
                    previous = current;
                    // If the field is already null, Remove returns null, the swap succeeds at once
                    // and the event stays empty.
                    UploadDocumentsForExamSessionForSecureClientResilenceCompletedEventHandler reduced = (UploadDocumentsForExamSessionForSecureClientResilenceCompletedEventHandler)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref uploadDocumentsForExamSessionForSecureClientResilenceCompleted, reduced, previous);
                } while ((object)current != (object)previous);
            }
        }
        
        /// <summary>
        /// Same pattern, backed by createContentPackageForExamInstanceCompleted.
        /// </summary>
        public event CreateContentPackageForExamInstanceCompletedEventHandler CreateContentPackageForExamInstanceCompleted {
            add {
                CreateContentPackageForExamInstanceCompletedEventHandler current = createContentPackageForExamInstanceCompleted;
                CreateContentPackageForExamInstanceCompletedEventHandler previous;
                do {
                    previous = current;
                    CreateContentPackageForExamInstanceCompletedEventHandler combined = (CreateContentPackageForExamInstanceCompletedEventHandler)Delegate.Combine(previous, value);
                    // Without contention the first swap succeeds and the loop runs once; only a
                    // concurrent change by another thread causes a retry.
                    current = System.Threading.Interlocked.CompareExchange(ref createContentPackageForExamInstanceCompleted, combined, previous);
                } while ((object)current != (object)previous);
            }
            remove {
                CreateContentPackageForExamInstanceCompletedEventHandler current = createContentPackageForExamInstanceCompleted;
                CreateContentPackageForExamInstanceCompletedEventHandler previous;
                do {
                    previous = current;
                    CreateContentPackageForExamInstanceCompletedEventHandler reduced = (CreateContentPackageForExamInstanceCompletedEventHandler)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref createContentPackageForExamInstanceCompleted, reduced, previous);
                } while ((object)current != (object)previous);
            }
        }
        
        /// <summary>
        /// Same pattern, backed by downloadItemContentPackageCompleted.
        /// </summary>
        public event DownloadItemContentPackageCompletedEventHandler DownloadItemContentPackageCompleted {
            add {
                DownloadItemContentPackageCompletedEventHandler current = downloadItemContentPackageCompleted;
                DownloadItemContentPackageCompletedEventHandler previous;
                do {
                    previous = current;
                    DownloadItemContentPackageCompletedEventHandler combined = (DownloadItemContentPackageCompletedEventHandler)Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref downloadItemContentPackageCompleted, combined, previous);
                } while ((object)current != (object)previous);
            }
            remove {
                DownloadItemContentPackageCompletedEventHandler current = downloadItemContentPackageCompleted;
                DownloadItemContentPackageCompletedEventHandler previous;
                do {
                    previous = current;
                    DownloadItemContentPackageCompletedEventHandler reduced = (DownloadItemContentPackageCompletedEventHandler)Delegate.Remove(previous, value);
                    // The loop exits only when the returned value is the very reference the new
                    // list was built from, so the published list always derives from the latest
                    // state.
                    current = System.Threading.Interlocked.CompareExchange(ref downloadItemContentPackageCompleted, reduced, previous);
                } while ((object)current != (object)previous);
            }
        }
        
        /// <summary>
        /// Same pattern, backed by createPackageForDocumentInstanceCompleted.
        /// </summary>
        public event CreatePackageForDocumentInstanceCompletedEventHandler CreatePackageForDocumentInstanceCompleted {
            add {
                CreatePackageForDocumentInstanceCompletedEventHandler current = createPackageForDocumentInstanceCompleted;
                CreatePackageForDocumentInstanceCompletedEventHandler previous;
                do {
                    previous = current;
                    CreatePackageForDocumentInstanceCompletedEventHandler combined = (CreatePackageForDocumentInstanceCompletedEventHandler)Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref createPackageForDocumentInstanceCompleted, combined, previous);
                } while ((object)current != (object)previous);
            }
            remove {
                CreatePackageForDocumentInstanceCompletedEventHandler current = createPackageForDocumentInstanceCompleted;
                CreatePackageForDocumentInstanceCompletedEventHandler previous;
                do {
                    previous = current;
                    CreatePackageForDocumentInstanceCompletedEventHandler reduced = (CreatePackageForDocumentInstanceCompletedEventHandler)Delegate.Remove(previous, value);
                    // Removing a handler that was never added still performs a swap, writing back
                    // the same reference.
                    current = System.Threading.Interlocked.CompareExchange(ref createPackageForDocumentInstanceCompleted, reduced, previous);
                } while ((object)current != (object)previous);
            }
        }
        
        /// <summary>
        /// Same pattern, backed by downloadExamSessionDocumentsCompleted.
        /// </summary>
        public event DownloadExamSessionDocumentsCompletedEventHandler DownloadExamSessionDocumentsCompleted {
            add {
                DownloadExamSessionDocumentsCompletedEventHandler current = downloadExamSessionDocumentsCompleted;
                DownloadExamSessionDocumentsCompletedEventHandler previous;
                do {
                    previous = current;
                    DownloadExamSessionDocumentsCompletedEventHandler combined = (DownloadExamSessionDocumentsCompletedEventHandler)Delegate.Combine(previous, value);
                    // Combine appends at the end, so handlers run in subscription order when the
                    // combined delegate is invoked.
                    current = System.Threading.Interlocked.CompareExchange(ref downloadExamSessionDocumentsCompleted, combined, previous);
                } while ((object)current != (object)previous);
            }
            remove {
                DownloadExamSessionDocumentsCompletedEventHandler current = downloadExamSessionDocumentsCompleted;
                DownloadExamSessionDocumentsCompletedEventHandler previous;
                do {
                    previous = current;
                    DownloadExamSessionDocumentsCompletedEventHandler reduced = (DownloadExamSessionDocumentsCompletedEventHandler)Delegate.Remove(previous, value);
                    // Removal keeps the remaining handlers in their original subscription order.
                    current = System.Threading.Interlocked.CompareExchange(ref downloadExamSessionDocumentsCompleted, reduced, previous);
                } while ((object)current != (object)previous);
            }
        }
    }
}
