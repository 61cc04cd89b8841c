// Mono's GDI+ font code crashes when tests run in parallel.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
