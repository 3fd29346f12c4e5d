// The tests start servers, change the current directory and the configuration of the process, and
// time health checks: they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
