// The page tests each run an in-process server and wait on it; run the classes one at a time so
// that a loaded machine does not push their waits past the limit.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
