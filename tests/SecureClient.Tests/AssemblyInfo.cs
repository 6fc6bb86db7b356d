using Xunit;

// The tests open the program's windows on one display, as one user would: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
