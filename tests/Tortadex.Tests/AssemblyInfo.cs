using Xunit;

// Tests share the stand-in's static engine state: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
