using Xunit;

// Tests that open a window or a GraphicsDevice share one SDL/GL context: run the test classes one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
