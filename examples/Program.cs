using System;

namespace Examples
{
    /// <summary>
    /// One short example per part that has no start of its own:
    /// `arsenal` (004), `arsenalcore` (001 over stubs/AutoCAD), `plugin` (AutoCAD's part for the 002 plug-in; Windows only).
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            switch (args.Length > 0 ? args[0].ToLowerInvariant() : "")
            {
                case "arsenal": ArsenalExample.Run(); return 0;
                case "arsenalcore": ArsenalCoreExample.Run(); return 0;
                case "plugin": PluginHostExample.Run(); return 0;
                default: Console.WriteLine("usage: Examples.exe arsenal | arsenalcore | plugin"); return 1;
            }
        }
    }
}
