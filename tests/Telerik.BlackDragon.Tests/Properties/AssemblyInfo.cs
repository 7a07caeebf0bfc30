using Xunit;

// The parts under test share process-wide state (ServiceLocator.Current, the package folder, temp channels), so the
// test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
