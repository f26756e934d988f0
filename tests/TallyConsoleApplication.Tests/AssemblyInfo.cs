// WinForms under mono crashes when test classes run in parallel (see toolchain notes).
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
