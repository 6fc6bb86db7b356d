/*
 * Exposes six completion events on the SOAP client. Each event has explicit add and remove
 * accessors that keep its subscribers in a private multicast delegate field of the matching
 * handler type. Subscribing combines the new handler into that field, and unsubscribing takes it
 * back out, so the field holds null whenever no handler is attached.
 */
namespace SecureClientCore.AssessmentService {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    public partial class AssessmentService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public event SetExamUserNavigationAndItemResponsesForSecureClientResiliance_v2CompletedEventHandler SetExamUserNavigationAndItemResponsesForSecureClientResiliance_v2Completed {
            add {
                // With a null field, Delegate.Combine returns the handler itself, so the first
                // subscription needs no special case; adding the same handler twice stores it
                // twice.
                this.bcq = ((SetExamUserNavigationAndItemResponsesForSecureClientResiliance_v2CompletedEventHandler)(System.Delegate.Combine(this.bcq, value)));
            }
            remove {
                // Delegate.Remove drops the last matching occurrence and returns null once the
                // list is empty; removing a handler that was never added leaves the field
                // unchanged.
                this.bcq = ((SetExamUserNavigationAndItemResponsesForSecureClientResiliance_v2CompletedEventHandler)(System.Delegate.Remove(this.bcq, value)));
            }
        }
        
        /// <remarks/>
        public event GetItemResponseCompletedEventHandler GetItemResponseCompleted {
            add {
                // The cast back to the handler type is needed because Combine and Remove return
                // the base Delegate type.
                this.bcr = ((GetItemResponseCompletedEventHandler)(System.Delegate.Combine(this.bcr, value)));
            }
            remove {
                this.bcr = ((GetItemResponseCompletedEventHandler)(System.Delegate.Remove(this.bcr, value)));
            }
        }
        
        /// <remarks/>
        public event GetItemResultCompletedEventHandler GetItemResultCompleted {
            add {
                this.bcs = ((GetItemResultCompletedEventHandler)(System.Delegate.Combine(this.bcs, value)));
            }
            remove {
                this.bcs = ((GetItemResultCompletedEventHandler)(System.Delegate.Remove(this.bcs, value)));
            }
        }
        
        /// <remarks/>
        public event GetExamInstanceStatusCompletedEventHandler GetExamInstanceStatusCompleted {
            add {
                this.bct = ((GetExamInstanceStatusCompletedEventHandler)(System.Delegate.Combine(this.bct, value)));
            }
            remove {
                this.bct = ((GetExamInstanceStatusCompletedEventHandler)(System.Delegate.Remove(this.bct, value)));
            }
        }
        
        /// <remarks/>
        public event GetExamInstanceStatusFromKeycodeCompletedEventHandler GetExamInstanceStatusFromKeycodeCompleted {
            add {
                this.bcu = ((GetExamInstanceStatusFromKeycodeCompletedEventHandler)(System.Delegate.Combine(this.bcu, value)));
            }
            remove {
                this.bcu = ((GetExamInstanceStatusFromKeycodeCompletedEventHandler)(System.Delegate.Remove(this.bcu, value)));
            }
        }
        
        /// <remarks/>
        public event SubmitExamCompletedEventHandler SubmitExamCompleted {
            add {
                this.bcv = ((SubmitExamCompletedEventHandler)(System.Delegate.Combine(this.bcv, value)));
            }
            remove {
                // Unsubscribing a handler that was attached several times removes only one copy
                // per call.
                this.bcv = ((SubmitExamCompletedEventHandler)(System.Delegate.Remove(this.bcv, value)));
            }
        }
    }
}
