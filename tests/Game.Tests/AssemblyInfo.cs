using Xunit;

// The game's objects live in one engine and in static singletons: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
