using Xunit;

// The tests share one UI thread and its list of open forms, so they take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
