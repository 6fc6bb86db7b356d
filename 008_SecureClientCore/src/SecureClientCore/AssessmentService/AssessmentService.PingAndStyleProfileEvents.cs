/*
 * Keeps the subscriber lists for six completion events on the AssessmentService SOAP client, each
 * in its own delegate field: bdi, bdj, bdk, bdl, bdm and bdn. Every add and remove accessor
 * updates its field without a lock. It reads the current delegate, builds a combined or reduced
 * delegate from it, and publishes that with Interlocked.CompareExchange only if the field still
 * holds what was read, retrying otherwise. Delegates are immutable, so a reader that copies a
 * field keeps a list that later subscriptions cannot change. Each event touches only its own
 * field, and subscription calls need no particular order.
 */
namespace SecureClientCore.AssessmentService
{
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.Threading;

    public partial class AssessmentService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// bdi holds the current invocation list for PingCompleted. The accessors replace it as a
        /// whole reference and never change a list in place.
        /// </summary>
        public event PingCompletedEventHandler PingCompleted {
            add {
                // The default value is only a placeholder, because the loop assigns this variable
                // at the start of every pass before it is used.
                PingCompletedEventHandler PingCompletedEventHandler1 = default(PingCompletedEventHandler);
                // The field is read once here. Later passes reuse the value CompareExchange hands
                // back, so each retry starts from the newest list seen.
                PingCompletedEventHandler PingCompletedEventHandler2 = this.bdi;
                do {
                    // This keeps the snapshot that this pass's new list is built from, so the loop
                    // condition can tell whether the swap went through.
                    PingCompletedEventHandler1 = PingCompletedEventHandler2;
                    // CompareExchange writes the combined delegate only if bdi still equals the
                    // snapshot, and returns whatever bdi held. For example, threads A and B both
                    // read handler H. A swaps in H+a, gets H back and exits. B's swap fails and
                    // returns H+a, so B retries and writes H+a+b, and no subscription is lost.
                    PingCompletedEventHandler2 = System.Threading.Interlocked.CompareExchange<PingCompletedEventHandler>(ref this.bdi, (PingCompletedEventHandler) System.Delegate.Combine(PingCompletedEventHandler1, value), PingCompletedEventHandler1);
                }
                while ((object) PingCompletedEventHandler1 != (object) PingCompletedEventHandler2);
            }
            // Removal follows the same read, build, compare-and-swap and retry loop. This keeps a
            // stale write from undoing a subscription another thread added meanwhile.
            remove {
                PingCompletedEventHandler PingCompletedEventHandler1 = default(PingCompletedEventHandler);
                PingCompletedEventHandler PingCompletedEventHandler2 = this.bdi;
                do {
                    PingCompletedEventHandler1 = PingCompletedEventHandler2;
                    // Delegate.Remove drops the last matching occurrence of value, so a+b+a minus
                    // a gives a+b. If value is absent, the same list comes back and the swap
                    // leaves bdi unchanged. Removing the only handler stores null.
                    PingCompletedEventHandler2 = System.Threading.Interlocked.CompareExchange<PingCompletedEventHandler>(ref this.bdi, (PingCompletedEventHandler) System.Delegate.Remove(PingCompletedEventHandler1, value), PingCompletedEventHandler1);
                }
                while ((object) PingCompletedEventHandler1 != (object) PingCompletedEventHandler2);
            }
        }
        
        /// <summary>
        /// The same lock-free pattern runs over bdj. Retries here are caused only by concurrent
        /// changes to this event's own subscribers.
        /// </summary>
        public event GetStyleProfileByIDCompletedEventHandler GetStyleProfileByIDCompleted {
            add {
                GetStyleProfileByIDCompletedEventHandler GetStyleProfileByIDCompletedEventHandler1 = default(GetStyleProfileByIDCompletedEventHandler);
                GetStyleProfileByIDCompletedEventHandler GetStyleProfileByIDCompletedEventHandler2 = this.bdj;
                do {
                    GetStyleProfileByIDCompletedEventHandler1 = GetStyleProfileByIDCompletedEventHandler2;
                    // The loop ends when CompareExchange returns the snapshot taken on the line
                    // above, meaning bdj was untouched and now holds the combined list.
                    GetStyleProfileByIDCompletedEventHandler2 = System.Threading.Interlocked.CompareExchange<GetStyleProfileByIDCompletedEventHandler>(ref this.bdj, (GetStyleProfileByIDCompletedEventHandler) System.Delegate.Combine(GetStyleProfileByIDCompletedEventHandler1, value), GetStyleProfileByIDCompletedEventHandler1);
                }
                while ((object) GetStyleProfileByIDCompletedEventHandler1 != (object) GetStyleProfileByIDCompletedEventHandler2);
            }
            remove {
                GetStyleProfileByIDCompletedEventHandler GetStyleProfileByIDCompletedEventHandler1 = default(GetStyleProfileByIDCompletedEventHandler);
                GetStyleProfileByIDCompletedEventHandler GetStyleProfileByIDCompletedEventHandler2 = this.bdj;
                do {
                    GetStyleProfileByIDCompletedEventHandler1 = GetStyleProfileByIDCompletedEventHandler2;
                    // A failed swap returns the newer bdj, which becomes the next snapshot. The
                    // removal is then recomputed against that list, not against the stale one.
                    GetStyleProfileByIDCompletedEventHandler2 = System.Threading.Interlocked.CompareExchange<GetStyleProfileByIDCompletedEventHandler>(ref this.bdj, (GetStyleProfileByIDCompletedEventHandler) System.Delegate.Remove(GetStyleProfileByIDCompletedEventHandler1, value), GetStyleProfileByIDCompletedEventHandler1);
                }
                while ((object) GetStyleProfileByIDCompletedEventHandler1 != (object) GetStyleProfileByIDCompletedEventHandler2);
            }
        }
        
        /// <summary>
        /// The same pattern runs over bdk. Each successful swap installs a new delegate reference,
        /// so anyone holding an earlier copy of bdk keeps the list they read.
        /// </summary>
        public event SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventHandler SyncSecureLocalLogsintoSecureAsessCentralserverCompleted {
            add {
                SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventHandler SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventHandler1 = default(SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventHandler);
                SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventHandler SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventHandler2 = this.bdk;
                do {
                    SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventHandler1 = SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventHandler2;
                    // The loop condition casts both sides to object, so it tests reference
                    // identity, the same test CompareExchange applies. Delegate equality compares
                    // invocation lists instead. After a concurrent add and remove, bdk could hold
                    // an equal but different instance, and that test would end the loop even
                    // though this write never happened.
                    SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventHandler2 = System.Threading.Interlocked.CompareExchange<SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventHandler>(ref this.bdk, (SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventHandler) System.Delegate.Combine(SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventHandler1, value), SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventHandler1);
                }
                while ((object) SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventHandler1 != (object) SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventHandler2);
            }
            // Unsubscribing from bdk uses the identical retry loop, so a removal racing with an
            // add on another thread still leaves both effects applied.
            remove {
                SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventHandler SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventHandler1 = default(SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventHandler);
                SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventHandler SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventHandler2 = this.bdk;
                do {
                    SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventHandler1 = SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventHandler2;
                    SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventHandler2 = System.Threading.Interlocked.CompareExchange<SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventHandler>(ref this.bdk, (SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventHandler) System.Delegate.Remove(SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventHandler1, value), SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventHandler1);
                }
                while ((object) SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventHandler1 != (object) SyncSecureLocalLogsintoSecureAsessCentralserverCompletedEventHandler2);
            }
        }
        
        /// <summary>
        /// The same pattern runs over bdl. Each handler added is appended to the end of the
        /// invocation list, so handlers keep their subscription order.
        /// </summary>
        public event GetGAMeasurementIDFromConfigurationCompletedEventHandler GetGAMeasurementIDFromConfigurationCompleted {
            add {
                GetGAMeasurementIDFromConfigurationCompletedEventHandler GetGAMeasurementIDFromConfigurationCompletedEventHandler1 = default(GetGAMeasurementIDFromConfigurationCompletedEventHandler);
                GetGAMeasurementIDFromConfigurationCompletedEventHandler GetGAMeasurementIDFromConfigurationCompletedEventHandler2 = this.bdl;
                do {
                    GetGAMeasurementIDFromConfigurationCompletedEventHandler1 = GetGAMeasurementIDFromConfigurationCompletedEventHandler2;
                    // Combining with a null current list yields value itself. The first subscriber
                    // therefore becomes the whole list.
                    GetGAMeasurementIDFromConfigurationCompletedEventHandler2 = System.Threading.Interlocked.CompareExchange<GetGAMeasurementIDFromConfigurationCompletedEventHandler>(ref this.bdl, (GetGAMeasurementIDFromConfigurationCompletedEventHandler) System.Delegate.Combine(GetGAMeasurementIDFromConfigurationCompletedEventHandler1, value), GetGAMeasurementIDFromConfigurationCompletedEventHandler1);
                }
                while ((object) GetGAMeasurementIDFromConfigurationCompletedEventHandler1 != (object) GetGAMeasurementIDFromConfigurationCompletedEventHandler2);
            }
            // Removal from bdl follows the same retry loop as removal from bdi.
            remove {
                GetGAMeasurementIDFromConfigurationCompletedEventHandler GetGAMeasurementIDFromConfigurationCompletedEventHandler1 = default(GetGAMeasurementIDFromConfigurationCompletedEventHandler);
                GetGAMeasurementIDFromConfigurationCompletedEventHandler GetGAMeasurementIDFromConfigurationCompletedEventHandler2 = this.bdl;
                do {
                    GetGAMeasurementIDFromConfigurationCompletedEventHandler1 = GetGAMeasurementIDFromConfigurationCompletedEventHandler2;
                    // If the same handler was added twice, one removal takes out only its last
                    // occurrence, and the handler stays subscribed once.
                    GetGAMeasurementIDFromConfigurationCompletedEventHandler2 = System.Threading.Interlocked.CompareExchange<GetGAMeasurementIDFromConfigurationCompletedEventHandler>(ref this.bdl, (GetGAMeasurementIDFromConfigurationCompletedEventHandler) System.Delegate.Remove(GetGAMeasurementIDFromConfigurationCompletedEventHandler1, value), GetGAMeasurementIDFromConfigurationCompletedEventHandler1);
                }
                while ((object) GetGAMeasurementIDFromConfigurationCompletedEventHandler1 != (object) GetGAMeasurementIDFromConfigurationCompletedEventHandler2);
            }
        }
        
        /// <summary>
        /// The same pattern runs over bdm. Under heavy contention a thread may loop several times,
        /// but each pass either publishes its change or learns a newer list to retry from.
        /// </summary>
        public event GetNextItemForBranchingSectionCompletedEventHandler GetNextItemForBranchingSectionCompleted {
            add {
                GetNextItemForBranchingSectionCompletedEventHandler GetNextItemForBranchingSectionCompletedEventHandler1 = default(GetNextItemForBranchingSectionCompletedEventHandler);
                GetNextItemForBranchingSectionCompletedEventHandler GetNextItemForBranchingSectionCompletedEventHandler2 = this.bdm;
                do {
                    GetNextItemForBranchingSectionCompletedEventHandler1 = GetNextItemForBranchingSectionCompletedEventHandler2;
                    // The new list is built from the snapshot before the swap. If the swap fails,
                    // that built list is discarded and rebuilt on the next pass.
                    GetNextItemForBranchingSectionCompletedEventHandler2 = System.Threading.Interlocked.CompareExchange<GetNextItemForBranchingSectionCompletedEventHandler>(ref this.bdm, (GetNextItemForBranchingSectionCompletedEventHandler) System.Delegate.Combine(GetNextItemForBranchingSectionCompletedEventHandler1, value), GetNextItemForBranchingSectionCompletedEventHandler1);
                }
                while ((object) GetNextItemForBranchingSectionCompletedEventHandler1 != (object) GetNextItemForBranchingSectionCompletedEventHandler2);
            }
            // Unsubscribing from bdm recomputes Delegate.Remove on every pass, so a handler added
            // by another thread between passes is kept.
            remove {
                GetNextItemForBranchingSectionCompletedEventHandler GetNextItemForBranchingSectionCompletedEventHandler1 = default(GetNextItemForBranchingSectionCompletedEventHandler);
                GetNextItemForBranchingSectionCompletedEventHandler GetNextItemForBranchingSectionCompletedEventHandler2 = this.bdm;
                do {
                    GetNextItemForBranchingSectionCompletedEventHandler1 = GetNextItemForBranchingSectionCompletedEventHandler2;
                    GetNextItemForBranchingSectionCompletedEventHandler2 = System.Threading.Interlocked.CompareExchange<GetNextItemForBranchingSectionCompletedEventHandler>(ref this.bdm, (GetNextItemForBranchingSectionCompletedEventHandler) System.Delegate.Remove(GetNextItemForBranchingSectionCompletedEventHandler1, value), GetNextItemForBranchingSectionCompletedEventHandler1);
                }
                while ((object) GetNextItemForBranchingSectionCompletedEventHandler1 != (object) GetNextItemForBranchingSectionCompletedEventHandler2);
            }
        }
        
        /// <summary>
        /// The same pattern runs over bdn, the field for GetItemLanguageVersionsCompleted.
        /// </summary>
        public event GetItemLanguageVersionsCompletedEventHandler GetItemLanguageVersionsCompleted {
            add {
                GetItemLanguageVersionsCompletedEventHandler GetItemLanguageVersionsCompletedEventHandler1 = default(GetItemLanguageVersionsCompletedEventHandler);
                GetItemLanguageVersionsCompletedEventHandler GetItemLanguageVersionsCompletedEventHandler2 = this.bdn;
                do {
                    GetItemLanguageVersionsCompletedEventHandler1 = GetItemLanguageVersionsCompletedEventHandler2;
                    // As in the other events, a null value leaves the combined list equal to the
                    // snapshot. The swap then succeeds without changing bdn.
                    GetItemLanguageVersionsCompletedEventHandler2 = System.Threading.Interlocked.CompareExchange<GetItemLanguageVersionsCompletedEventHandler>(ref this.bdn, (GetItemLanguageVersionsCompletedEventHandler) System.Delegate.Combine(GetItemLanguageVersionsCompletedEventHandler1, value), GetItemLanguageVersionsCompletedEventHandler1);
                }
                while ((object) GetItemLanguageVersionsCompletedEventHandler1 != (object) GetItemLanguageVersionsCompletedEventHandler2);
            }
            remove {
                GetItemLanguageVersionsCompletedEventHandler GetItemLanguageVersionsCompletedEventHandler1 = default(GetItemLanguageVersionsCompletedEventHandler);
                GetItemLanguageVersionsCompletedEventHandler GetItemLanguageVersionsCompletedEventHandler2 = this.bdn;
                do {
                    GetItemLanguageVersionsCompletedEventHandler1 = GetItemLanguageVersionsCompletedEventHandler2;
                    // Removal from bdn stores null once the last handler is gone, so anything
                    // reading bdn must treat null as having no subscribers.
                    GetItemLanguageVersionsCompletedEventHandler2 = System.Threading.Interlocked.CompareExchange<GetItemLanguageVersionsCompletedEventHandler>(ref this.bdn, (GetItemLanguageVersionsCompletedEventHandler) System.Delegate.Remove(GetItemLanguageVersionsCompletedEventHandler1, value), GetItemLanguageVersionsCompletedEventHandler1);
                }
                while ((object) GetItemLanguageVersionsCompletedEventHandler1 != (object) GetItemLanguageVersionsCompletedEventHandler2);
            }
        }
    }
}
