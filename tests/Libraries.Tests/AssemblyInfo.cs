using Xunit;

// Mono crashes now and then (SIGSEGV in native code, loading classes) when these tests start side by side, so they
// take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
