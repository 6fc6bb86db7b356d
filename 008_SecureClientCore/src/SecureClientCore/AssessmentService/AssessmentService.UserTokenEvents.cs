/*
 * Lets callers subscribe and unsubscribe handlers on six events of the SOAP client without taking
 * a lock, and each event keeps its handler chain in its own field. Every add and remove accessor
 * runs the same loop. It reads the field, builds a new chain with Delegate.Combine or
 * Delegate.Remove, and publishes that chain with Interlocked.CompareExchange only if the field
 * still holds the chain that was read. If another thread changed the field in between, the loop
 * retries from the newer chain, so concurrent changes are not lost. These accessors only read and
 * replace the fields and never invoke handlers.
 */
namespace SecureClientCore.AssessmentService {
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    
    
    public partial class AssessmentService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public event GetAllPermissionsForTokenCompletedEventHandler GetAllPermissionsForTokenCompleted {
            // Delegates are immutable, so Combine returns a new chain and never alters the one
            // other threads may be reading. For example, if bbt holds A and two threads add B and
            // C at once, one exchange succeeds and leaves A+B. The other exchange returns A+B,
            // which differs from the A it read, so that thread retries and builds A+B+C.
            add {
                // This snapshot seeds the first pass, and each later pass reuses the value that
                // CompareExchange returned instead of reading the field again.
                GetAllPermissionsForTokenCompletedEventHandler current = bbt;
                GetAllPermissionsForTokenCompletedEventHandler original;
                do {
                    original = current;
                    // A null value leaves the chain as it was, and a null original (no subscribers
                    // yet) yields value by itself.
                    GetAllPermissionsForTokenCompletedEventHandler combined = (GetAllPermissionsForTokenCompletedEventHandler)System.Delegate.Combine(original, value);
                    // CompareExchange writes combined only when bbt still equals original, and it
                    // returns whatever bbt held just before the call. The casts to object in the
                    // loop test force a reference comparison, because the delegate equality
                    // operator compares invocation lists and could mistake an equal but different
                    // chain for the one that was read.
                    current = System.Threading.Interlocked.CompareExchange<GetAllPermissionsForTokenCompletedEventHandler>(ref bbt, combined, original);
                }
                while (((object)current != (object)original));
            }
            // Removal uses the same retry loop as add, so a handler added on another thread during
            // the removal is kept.
            remove {
                GetAllPermissionsForTokenCompletedEventHandler current = bbt;
                GetAllPermissionsForTokenCompletedEventHandler original;
                do {
                    original = current;
                    // Remove drops the last occurrence of value from the chain. If value is not
                    // subscribed, the same chain comes back, the exchange writes an identical
                    // reference and the loop ends after one pass. Removing the only handler leaves
                    // null.
                    GetAllPermissionsForTokenCompletedEventHandler remaining = (GetAllPermissionsForTokenCompletedEventHandler)System.Delegate.Remove(original, value);
                    // A failed exchange means the chain changed after it was read, so the next
                    // pass removes value from the newer chain.
                    current = System.Threading.Interlocked.CompareExchange<GetAllPermissionsForTokenCompletedEventHandler>(ref bbt, remaining, original);
                }
                while (((object)current != (object)original));
            }
        }
        
        /// <remarks/>
        public event DestroyTokenCompletedEventHandler DestroyTokenCompleted {
            // Same lock-free combine-and-exchange loop as above, applied to the field bbu.
            add {
                DestroyTokenCompletedEventHandler current = bbu;
                DestroyTokenCompletedEventHandler original;
                do {
                    original = current;
                    DestroyTokenCompletedEventHandler combined = (DestroyTokenCompletedEventHandler)System.Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange<DestroyTokenCompletedEventHandler>(ref bbu, combined, original);
                }
                while (((object)current != (object)original));
            }
            // Removal from bbu. An unsubscribed value leaves the chain unchanged and the loop ends
            // after one pass.
            remove {
                DestroyTokenCompletedEventHandler current = bbu;
                DestroyTokenCompletedEventHandler original;
                do {
                    original = current;
                    DestroyTokenCompletedEventHandler remaining = (DestroyTokenCompletedEventHandler)System.Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange<DestroyTokenCompletedEventHandler>(ref bbu, remaining, original);
                }
                while (((object)current != (object)original));
            }
        }
        
        /// <remarks/>
        public event GetUserDetailCompletedEventHandler GetUserDetailCompleted {
            // Same lock-free combine-and-exchange loop, applied to the field bbv.
            add {
                GetUserDetailCompletedEventHandler current = bbv;
                GetUserDetailCompletedEventHandler original;
                do {
                    original = current;
                    GetUserDetailCompletedEventHandler combined = (GetUserDetailCompletedEventHandler)System.Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange<GetUserDetailCompletedEventHandler>(ref bbv, combined, original);
                }
                while (((object)current != (object)original));
            }
            // Removal from bbv. Taking out the only handler sets the field back to null.
            remove {
                GetUserDetailCompletedEventHandler current = bbv;
                GetUserDetailCompletedEventHandler original;
                do {
                    original = current;
                    GetUserDetailCompletedEventHandler remaining = (GetUserDetailCompletedEventHandler)System.Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange<GetUserDetailCompletedEventHandler>(ref bbv, remaining, original);
                }
                while (((object)current != (object)original));
            }
        }
        
        /// <remarks/>
        public event InitialiseAliasTermsCompletedEventHandler InitialiseAliasTermsCompleted {
            // Same lock-free combine-and-exchange loop, applied to the field bbw.
            add {
                InitialiseAliasTermsCompletedEventHandler current = bbw;
                InitialiseAliasTermsCompletedEventHandler original;
                do {
                    original = current;
                    InitialiseAliasTermsCompletedEventHandler combined = (InitialiseAliasTermsCompletedEventHandler)System.Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange<InitialiseAliasTermsCompletedEventHandler>(ref bbw, combined, original);
                }
                while (((object)current != (object)original));
            }
            // Removal from bbw, retried until no other thread has replaced the chain between the
            // read and the exchange.
            remove {
                InitialiseAliasTermsCompletedEventHandler current = bbw;
                InitialiseAliasTermsCompletedEventHandler original;
                do {
                    original = current;
                    InitialiseAliasTermsCompletedEventHandler remaining = (InitialiseAliasTermsCompletedEventHandler)System.Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange<InitialiseAliasTermsCompletedEventHandler>(ref bbw, remaining, original);
                }
                while (((object)current != (object)original));
            }
        }
        
        /// <remarks/>
        public event GetAliasTermsForExamCompletedEventHandler GetAliasTermsForExamCompleted {
            // Same lock-free combine-and-exchange loop, applied to the field bbx.
            add {
                GetAliasTermsForExamCompletedEventHandler current = bbx;
                GetAliasTermsForExamCompletedEventHandler original;
                do {
                    original = current;
                    GetAliasTermsForExamCompletedEventHandler combined = (GetAliasTermsForExamCompletedEventHandler)System.Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange<GetAliasTermsForExamCompletedEventHandler>(ref bbx, combined, original);
                }
                while (((object)current != (object)original));
            }
            // Removal from bbx follows the same rules as the other remove accessors.
            remove {
                GetAliasTermsForExamCompletedEventHandler current = bbx;
                GetAliasTermsForExamCompletedEventHandler original;
                do {
                    original = current;
                    GetAliasTermsForExamCompletedEventHandler remaining = (GetAliasTermsForExamCompletedEventHandler)System.Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange<GetAliasTermsForExamCompletedEventHandler>(ref bbx, remaining, original);
                }
                while (((object)current != (object)original));
            }
        }
        
        /// <remarks/>
        public event ValidateKeyCodeForSecureClientAdminConsoleCompletedEventHandler ValidateKeyCodeForSecureClientAdminConsoleCompleted {
            // Same lock-free combine-and-exchange loop, applied to the field bby.
            add {
                ValidateKeyCodeForSecureClientAdminConsoleCompletedEventHandler current = bby;
                ValidateKeyCodeForSecureClientAdminConsoleCompletedEventHandler original;
                do {
                    original = current;
                    ValidateKeyCodeForSecureClientAdminConsoleCompletedEventHandler combined = (ValidateKeyCodeForSecureClientAdminConsoleCompletedEventHandler)System.Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange<ValidateKeyCodeForSecureClientAdminConsoleCompletedEventHandler>(ref bby, combined, original);
                }
                while (((object)current != (object)original));
            }
            // Removal from bby. If value was subscribed more than once, one call takes out only
            // its last occurrence.
            remove {
                ValidateKeyCodeForSecureClientAdminConsoleCompletedEventHandler current = bby;
                ValidateKeyCodeForSecureClientAdminConsoleCompletedEventHandler original;
                do {
                    original = current;
                    ValidateKeyCodeForSecureClientAdminConsoleCompletedEventHandler remaining = (ValidateKeyCodeForSecureClientAdminConsoleCompletedEventHandler)System.Delegate.Remove(original, value);
                    // The loop ends once the exchange saw original still in bby, which means
                    // remaining has been published.
                    current = System.Threading.Interlocked.CompareExchange<ValidateKeyCodeForSecureClientAdminConsoleCompletedEventHandler>(ref bby, remaining, original);
                }
                while (((object)current != (object)original));
            }
        }
    }
}
