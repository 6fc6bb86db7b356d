/*
 * Declares six public events on the partial SOAP client proxy class, each stored in its own
 * private delegate field and given hand-written add and remove accessors. Every accessor follows
 * one lock-free pattern: read the field, build a new invocation list with Delegate.Combine or
 * Delegate.Remove, then publish it with Interlocked.CompareExchange, retrying if another thread
 * changed the field in between. Since delegates are immutable, an update never edits a list in
 * place; it swaps in a whole new one. The six events share no field, so subscribing to one never
 * contends with another.
 */
namespace SecureClientCore.AssessmentService
{
    public partial class AssessmentService : System.Web.Services.Protocols.SoapHttpClientProtocol
    {
        /// <summary>
        /// The backing store is the field bcf. It starts out as null when nothing is subscribed and
        /// is replaced wholesale on every successful add or remove.
        /// </summary>
        public event GetExamScriptForSecureClient_v2CompletedEventHandler GetExamScriptForSecureClient_v2Completed
        {
            // Subscribing must not lose handlers when several threads subscribe at once, so the
            // update is a compare-and-swap loop rather than a plain assignment.
            add
            {
                // The capitalised local holds the latest value seen in the field, and the
                // lowercase local holds the snapshot that the new list is built from. Keeping them
                // apart is what lets the loop test afterwards whether the field moved.
                GetExamScriptForSecureClient_v2CompletedEventHandler GetExamScriptForSecureClient_v2CompletedEventHandler = this.bcf;
                GetExamScriptForSecureClient_v2CompletedEventHandler getExamScriptForSecureClient_v2CompletedEventHandler;
                // For example, if the field holds [A] and this call adds B while another thread
                // has already stored [A, C], the first pass builds [A, B] and the swap fails. The
                // second pass then snapshots [A, C], builds [A, C, B] and succeeds.
                do
                {
                    getExamScriptForSecureClient_v2CompletedEventHandler = GetExamScriptForSecureClient_v2CompletedEventHandler;
                    // CompareExchange stores the combined list only if the field still holds the
                    // snapshot, and it returns whatever the field held. A null value leaves the
                    // list as it was, and adding the same handler twice lists it twice.
                    GetExamScriptForSecureClient_v2CompletedEventHandler = System.Threading.Interlocked.CompareExchange(ref this.bcf, (GetExamScriptForSecureClient_v2CompletedEventHandler)System.Delegate.Combine(getExamScriptForSecureClient_v2CompletedEventHandler, value), getExamScriptForSecureClient_v2CompletedEventHandler);
                }
                while (GetExamScriptForSecureClient_v2CompletedEventHandler != getExamScriptForSecureClient_v2CompletedEventHandler);
            }

            // Unsubscribing uses the same retry loop as add, so a concurrent add and remove on
            // this event cannot overwrite each other.
            remove
            {
                // The first read is only a starting guess; the loop corrects it if the field
                // changes before the swap.
                GetExamScriptForSecureClient_v2CompletedEventHandler GetExamScriptForSecureClient_v2CompletedEventHandler = this.bcf;
                GetExamScriptForSecureClient_v2CompletedEventHandler getExamScriptForSecureClient_v2CompletedEventHandler;
                do
                {
                    getExamScriptForSecureClient_v2CompletedEventHandler = GetExamScriptForSecureClient_v2CompletedEventHandler;
                    // Delegate.Remove drops the last matching occurrence of value from the
                    // snapshot. If value is not present, it returns the snapshot unchanged, and
                    // removing the only handler yields null, which empties the event.
                    GetExamScriptForSecureClient_v2CompletedEventHandler = System.Threading.Interlocked.CompareExchange(ref this.bcf, (GetExamScriptForSecureClient_v2CompletedEventHandler)System.Delegate.Remove(getExamScriptForSecureClient_v2CompletedEventHandler, value), getExamScriptForSecureClient_v2CompletedEventHandler);
                }
                while (GetExamScriptForSecureClient_v2CompletedEventHandler != getExamScriptForSecureClient_v2CompletedEventHandler);
            }
        }

        /// <summary>
        /// The backing store is bcg. Its accessors repeat the bcf pattern exactly, just with this
        /// event's handler type.
        /// </summary>
        public event GetExamScriptCompletedEventHandler GetExamScriptCompleted
        {
            // The loop only ends once a swap has gone through against an unchanged snapshot, so
            // every concurrent subscriber ends up in the list.
            add
            {
                GetExamScriptCompletedEventHandler GetExamScriptCompletedEventHandler = this.bcg;
                GetExamScriptCompletedEventHandler getExamScriptCompletedEventHandler;
                do
                {
                    getExamScriptCompletedEventHandler = GetExamScriptCompletedEventHandler;
                    // The cast is needed because Delegate.Combine returns the base Delegate type,
                    // while the field is typed as the specific handler.
                    GetExamScriptCompletedEventHandler = System.Threading.Interlocked.CompareExchange(ref this.bcg, (GetExamScriptCompletedEventHandler)System.Delegate.Combine(getExamScriptCompletedEventHandler, value), getExamScriptCompletedEventHandler);
                }
                while (GetExamScriptCompletedEventHandler != getExamScriptCompletedEventHandler);
            }

            // When a handler was added twice, one removal takes out only one copy, so it stays
            // subscribed until it is removed again.
            remove
            {
                GetExamScriptCompletedEventHandler GetExamScriptCompletedEventHandler = this.bcg;
                GetExamScriptCompletedEventHandler getExamScriptCompletedEventHandler;
                do
                {
                    getExamScriptCompletedEventHandler = GetExamScriptCompletedEventHandler;
                    // If another thread swapped the field after the snapshot was read, this
                    // exchange stores nothing. The next pass then rebuilds the list from the fresh
                    // value.
                    GetExamScriptCompletedEventHandler = System.Threading.Interlocked.CompareExchange(ref this.bcg, (GetExamScriptCompletedEventHandler)System.Delegate.Remove(getExamScriptCompletedEventHandler, value), getExamScriptCompletedEventHandler);
                }
                while (GetExamScriptCompletedEventHandler != getExamScriptCompletedEventHandler);
            }
        }

        /// <summary>
        /// The backing store is bch, which is updated with the same combine-or-remove,
        /// compare-and-swap loop.
        /// </summary>
        public event GetResultForExamInstanceCompletedEventHandler GetResultForExamInstanceCompleted
        {
            add
            {
                GetResultForExamInstanceCompletedEventHandler GetResultForExamInstanceCompletedEventHandler = this.bch;
                GetResultForExamInstanceCompletedEventHandler getResultForExamInstanceCompletedEventHandler;
                do
                {
                    getResultForExamInstanceCompletedEventHandler = GetResultForExamInstanceCompletedEventHandler;
                    // The new list is computed before the exchange and only becomes visible if the
                    // exchange succeeds. Code that reads bch therefore never sees a half-built
                    // list.
                    GetResultForExamInstanceCompletedEventHandler = System.Threading.Interlocked.CompareExchange(ref this.bch, (GetResultForExamInstanceCompletedEventHandler)System.Delegate.Combine(getResultForExamInstanceCompletedEventHandler, value), getResultForExamInstanceCompletedEventHandler);
                }
                while (GetResultForExamInstanceCompletedEventHandler != getResultForExamInstanceCompletedEventHandler);
            }

            // Removing a handler that was never added runs one pass: the swap stores an equal list
            // and the loop condition ends it.
            remove
            {
                GetResultForExamInstanceCompletedEventHandler GetResultForExamInstanceCompletedEventHandler = this.bch;
                GetResultForExamInstanceCompletedEventHandler getResultForExamInstanceCompletedEventHandler;
                do
                {
                    getResultForExamInstanceCompletedEventHandler = GetResultForExamInstanceCompletedEventHandler;
                    // The returned value is compared with the snapshot to decide whether to retry;
                    // a mismatch means another update landed first.
                    GetResultForExamInstanceCompletedEventHandler = System.Threading.Interlocked.CompareExchange(ref this.bch, (GetResultForExamInstanceCompletedEventHandler)System.Delegate.Remove(getResultForExamInstanceCompletedEventHandler, value), getResultForExamInstanceCompletedEventHandler);
                }
                while (GetResultForExamInstanceCompletedEventHandler != getResultForExamInstanceCompletedEventHandler);
            }
        }

        /// <summary>
        /// The backing store is bci; the add and remove bodies differ from the other events only in
        /// field and type.
        /// </summary>
        public event GetExamSummaryFeedbackResultForExamInstanceCompletedEventHandler GetExamSummaryFeedbackResultForExamInstanceCompleted
        {
            add
            {
                GetExamSummaryFeedbackResultForExamInstanceCompletedEventHandler GetExamSummaryFeedbackResultForExamInstanceCompletedEventHandler = this.bci;
                GetExamSummaryFeedbackResultForExamInstanceCompletedEventHandler getExamSummaryFeedbackResultForExamInstanceCompletedEventHandler;
                do
                {
                    getExamSummaryFeedbackResultForExamInstanceCompletedEventHandler = GetExamSummaryFeedbackResultForExamInstanceCompletedEventHandler;
                    // Combine appends value after the handlers already in the snapshot, so
                    // handlers keep the order in which they were added.
                    GetExamSummaryFeedbackResultForExamInstanceCompletedEventHandler = System.Threading.Interlocked.CompareExchange(ref this.bci, (GetExamSummaryFeedbackResultForExamInstanceCompletedEventHandler)System.Delegate.Combine(getExamSummaryFeedbackResultForExamInstanceCompletedEventHandler, value), getExamSummaryFeedbackResultForExamInstanceCompletedEventHandler);
                }
                while (GetExamSummaryFeedbackResultForExamInstanceCompletedEventHandler != getExamSummaryFeedbackResultForExamInstanceCompletedEventHandler);
            }

            // Removal keeps the order of the handlers that remain in the list.
            remove
            {
                GetExamSummaryFeedbackResultForExamInstanceCompletedEventHandler GetExamSummaryFeedbackResultForExamInstanceCompletedEventHandler = this.bci;
                GetExamSummaryFeedbackResultForExamInstanceCompletedEventHandler getExamSummaryFeedbackResultForExamInstanceCompletedEventHandler;
                do
                {
                    getExamSummaryFeedbackResultForExamInstanceCompletedEventHandler = GetExamSummaryFeedbackResultForExamInstanceCompletedEventHandler;
                    // Two threads removing different handlers at once both succeed, because
                    // whichever loses the swap rebuilds its list from the winner's result.
                    GetExamSummaryFeedbackResultForExamInstanceCompletedEventHandler = System.Threading.Interlocked.CompareExchange(ref this.bci, (GetExamSummaryFeedbackResultForExamInstanceCompletedEventHandler)System.Delegate.Remove(getExamSummaryFeedbackResultForExamInstanceCompletedEventHandler, value), getExamSummaryFeedbackResultForExamInstanceCompletedEventHandler);
                }
                while (GetExamSummaryFeedbackResultForExamInstanceCompletedEventHandler != getExamSummaryFeedbackResultForExamInstanceCompletedEventHandler);
            }
        }

        /// <summary>
        /// The backing store is bcj, handled the same way as the fields above.
        /// </summary>
        public event GetSectionSummaryFeedbackResultForExamInstanceCompletedEventHandler GetSectionSummaryFeedbackResultForExamInstanceCompleted
        {
            add
            {
                GetSectionSummaryFeedbackResultForExamInstanceCompletedEventHandler GetSectionSummaryFeedbackResultForExamInstanceCompletedEventHandler = this.bcj;
                GetSectionSummaryFeedbackResultForExamInstanceCompletedEventHandler getSectionSummaryFeedbackResultForExamInstanceCompletedEventHandler;
                do
                {
                    getSectionSummaryFeedbackResultForExamInstanceCompletedEventHandler = GetSectionSummaryFeedbackResultForExamInstanceCompletedEventHandler;
                    // A pass can only fail because another add or remove on bcj landed after the
                    // snapshot, so retries stop once writers stop competing.
                    GetSectionSummaryFeedbackResultForExamInstanceCompletedEventHandler = System.Threading.Interlocked.CompareExchange(ref this.bcj, (GetSectionSummaryFeedbackResultForExamInstanceCompletedEventHandler)System.Delegate.Combine(getSectionSummaryFeedbackResultForExamInstanceCompletedEventHandler, value), getSectionSummaryFeedbackResultForExamInstanceCompletedEventHandler);
                }
                while (GetSectionSummaryFeedbackResultForExamInstanceCompletedEventHandler != getSectionSummaryFeedbackResultForExamInstanceCompletedEventHandler);
            }

            // Calling remove with null makes Delegate.Remove return the snapshot unchanged,
            // leaving the subscriber list as it was.
            remove
            {
                GetSectionSummaryFeedbackResultForExamInstanceCompletedEventHandler GetSectionSummaryFeedbackResultForExamInstanceCompletedEventHandler = this.bcj;
                GetSectionSummaryFeedbackResultForExamInstanceCompletedEventHandler getSectionSummaryFeedbackResultForExamInstanceCompletedEventHandler;
                do
                {
                    getSectionSummaryFeedbackResultForExamInstanceCompletedEventHandler = GetSectionSummaryFeedbackResultForExamInstanceCompletedEventHandler;
                    // The exchange targets bcj by reference, so the field itself is swapped rather
                    // than the local copy.
                    GetSectionSummaryFeedbackResultForExamInstanceCompletedEventHandler = System.Threading.Interlocked.CompareExchange(ref this.bcj, (GetSectionSummaryFeedbackResultForExamInstanceCompletedEventHandler)System.Delegate.Remove(getSectionSummaryFeedbackResultForExamInstanceCompletedEventHandler, value), getSectionSummaryFeedbackResultForExamInstanceCompletedEventHandler);
                }
                while (GetSectionSummaryFeedbackResultForExamInstanceCompletedEventHandler != getSectionSummaryFeedbackResultForExamInstanceCompletedEventHandler);
            }
        }

        /// <summary>
        /// The backing store is bck, the last of the six delegate fields, and it is updated with
        /// the same loop.
        /// </summary>
        public event ValidatePinCompletedEventHandler ValidatePinCompleted
        {
            add
            {
                ValidatePinCompletedEventHandler ValidatePinCompletedEventHandler = this.bck;
                ValidatePinCompletedEventHandler validatePinCompletedEventHandler;
                do
                {
                    validatePinCompletedEventHandler = ValidatePinCompletedEventHandler;
                    // Adding to an empty event combines null with value, so the field simply
                    // becomes value itself.
                    ValidatePinCompletedEventHandler = System.Threading.Interlocked.CompareExchange(ref this.bck, (ValidatePinCompletedEventHandler)System.Delegate.Combine(validatePinCompletedEventHandler, value), validatePinCompletedEventHandler);
                }
                while (ValidatePinCompletedEventHandler != validatePinCompletedEventHandler);
            }

            // Once this loop ends, later reads of bck no longer include the removed handler. A
            // list copied before the swap may still call it.
            remove
            {
                ValidatePinCompletedEventHandler ValidatePinCompletedEventHandler = this.bck;
                ValidatePinCompletedEventHandler validatePinCompletedEventHandler;
                do
                {
                    validatePinCompletedEventHandler = ValidatePinCompletedEventHandler;
                    // When the last handler is removed, bck returns to null, the same state as an
                    // event that never had subscribers.
                    ValidatePinCompletedEventHandler = System.Threading.Interlocked.CompareExchange(ref this.bck, (ValidatePinCompletedEventHandler)System.Delegate.Remove(validatePinCompletedEventHandler, value), validatePinCompletedEventHandler);
                }
                while (ValidatePinCompletedEventHandler != validatePinCompletedEventHandler);
            }
        }
    }
}
