// Shared by every test project: tests run one at a time, since the windows under Mono and the
// emulator's machine-wide pipe names and port do not bear tests running side by side.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
