using Xunit;

// Mono crashes now and then (SIGSEGV in native code) when these tests start their web requests, report runs and
// screen reads side by side, so they take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
