using Xunit;

// The app keeps process-wide state (Application.Current, DependencyService, the adapter
// singleton), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
