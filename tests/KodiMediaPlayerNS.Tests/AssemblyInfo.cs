using Xunit;

// The tests share one Kodi test host: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
