using Xunit;

// The Unity stand-in keeps one scene and one editor state per process, as Unity does.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
