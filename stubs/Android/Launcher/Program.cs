// Stand-in for Android: the process start. Android starts an app by creating its launcher
// activity; this entry point (compiled into the app head, 001) does the same through the
// stand-in's launcher, with a text screen on the terminal.

internal static class AndroidStandInProgram
{
    private static int Main(string[] args) =>
        AndroidStandIn.ConsoleLauncher.Run(typeof(AndroidStandInProgram).Assembly, args);
}
