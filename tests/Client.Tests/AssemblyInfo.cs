using Xunit;

// Several parts keep process-wide state (data folders, service containers, native stand-ins): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
