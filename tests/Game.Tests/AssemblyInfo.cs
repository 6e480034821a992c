using Xunit;

// The game's objects live in one engine and in static singletons: the tests run one after another, and each leaves
// nothing behind for the next (Fixture.TearDown after every test).
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: Game.Tests.TearDownAfterEachTest]
