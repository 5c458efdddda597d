// The tests start programs, windows, servers and a session manager on fixed ports, and some set TEMP: one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
