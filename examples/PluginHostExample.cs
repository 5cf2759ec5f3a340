using System;
using Autodesk.AutoCAD.ApplicationServices;

namespace Examples
{
    /// <summary>
    /// AutoCAD's part for the 002 plug-in, over stubs/AutoCAD: load it, send its commands, quit.
    /// The plug-in's classes hold WPF types, so this runs where WPF does (Windows).
    /// </summary>
    static class PluginHostExample
    {
        public static void Run()
        {
            var plugin = new Zennetro.Initialize.Startup();
            plugin.Initialize();
            var doc = Application.DocumentManager.MdiActiveDocument;
            foreach (var command in new[] { "Telnotix ", "NDNext ", "NDPrev ", "ndsettings ", "ndAbout " })
            {
                Console.WriteLine($"command: {command}");
                doc.SendStringToExecute(command, true, false, true);
            }
            Autodesk.AutoCAD.ApplicationServices.Core.Application.Quit();
            plugin.Terminate();
            Console.WriteLine($"quit; drawings left open: {Application.DocumentManager.MdiActiveDocument == null}");
        }
    }
}
