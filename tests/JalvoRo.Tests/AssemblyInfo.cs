using Xunit;

// Mono's WinForms talks to one X display and is not thread-safe: two test classes running at once can crash the host.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
