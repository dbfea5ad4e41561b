// The engine stand-in keeps one scene, one frame clock and one set of singletons per process, as Unity
// does: the tests share them and so run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
