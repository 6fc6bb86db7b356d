using Xunit;

// Mono crashes now and then (SIGSEGV in native code) when these tests start their processes side by side, so they
// take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
