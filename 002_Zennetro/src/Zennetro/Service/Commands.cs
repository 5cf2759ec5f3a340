/*
 * Registers the plug-in's AutoCAD commands as static methods marked with CommandMethod. They work
 * through shared state on Controller and Startup: the palette and its toggle button, the palette
 * view model's selected notebook, the local settings and the slide's CAD context. CmdShowObjects
 * writes the transient objects of the current CAD context into the drawing in one transaction and
 * then clears the _ShowObjects flag. The palette commands call Controller.CreatePalette before
 * touching _paletteBrowser.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using System.Linq;
using System.Windows;
using Zennetro.View;
using Zennetro.ViewModel;
using Zennetro.Service;
using ArsenalCoreACAD.Utils;
using Zennetro.Initialize;
using Autodesk.AutoCAD.DatabaseServices;
using System.IO;
namespace Zennetro.Service
{
    public class Commands
    {
        [CommandMethod("NDShowObjects")]
        static public void CmdShowObjects()
        {
            if (VMCADMGR._ShowObjects)
            {
                if (Controller._vmSlide?.Context != null)
                {
                    var contextCAD = Controller._vmSlide.Context as VMContextCAD;
                    if (contextCAD?.CADMGR != null)
                    {
                        // Transient events are muted while the database is changed so the edits
                        // below are not fed back into the transient list, and unmuted even if
                        // the change throws.
                        VMCADMGR._transienteEventsDesabled = true;
                        try
                        {
                            MGDTransaction.Open((doc, ed, db, t, commitAction) =>
                            {
                                var modelSpace = t.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                                // The keys are copied to a list because the loop writes back into
                                // LstObjTransiente, which would otherwise break the enumeration.
                                var lstObjs = contextCAD.CADMGR.LstObjTransiente.Keys.ToList();
                                foreach (var objES in lstObjs)
                                {
                              
                                    // Objects marked erased but still holding a database id are opened
                                    // including erased ones and un-erased.
                                    if (objES.Id.IsValid && objES.IsErased)
                                    {
                                        var mgdObj = t.GetObject(objES.Id, OpenMode.ForWrite, true, false) as Entity;
                                        if (mgdObj != null)
                                        {
                                            mgdObj.Erase(false);
                                        }
                                    }
                                    else if (!objES.Id.IsValid)
                                    {
                                        modelSpace.AppendEntity(objES as Entity);
                                        t.AddNewlyCreatedDBObject(objES, true);
                                        contextCAD.CADMGR.LstObjTransiente[objES as Entity] = objES.Id;
                                    }
                                }
                            }, null, true, true);
                        }
                        finally
                        {
                            VMCADMGR._transienteEventsDesabled = false;
                        }
                    }
                }
            }
            // Cleared whether or not anything was written, so each request to show objects is
            // consumed by a single run.
            VMCADMGR._ShowObjects = false;
        }
        [CommandMethod("Telnotix")]
        static public void CmdTelnoTix()
        {
            Controller.CreatePalette();
            // Flips both the button and the palette visibility; TelnotixSwap instead sets
            // visibility from the button without changing it.
            Startup.btPalletStatus.IsChecked = !Startup.btPalletStatus.IsChecked;
            Controller._paletteBrowser.Visible = !Controller._paletteBrowser.Visible;
        }
        [CommandMethod("TelnotixSwap")]
        static public void CmdTelnoTixPallet()
        {
            Controller.CreatePalette();
            if (Startup.btPalletStatus.IsChecked)
            {
                Controller._paletteBrowser.Visible = true;
            }
            else
            {
                Controller._paletteBrowser.Visible = false;
            }
        }
        [CommandMethod("NDNext")]
        static public void cmdNextNote()
        {
            // Does nothing when no palette view model or notebook exists yet.
            if (Controller._vmPalette != null && Controller._vmPalette.SelectedNotebook != null)
            {
                Controller._vmPalette.SelectedNotebook.Next();
            }
        }
        [CommandMethod("NDPrev")]
        static public void cmdPrevNote()
        {
            if (Controller._vmPalette != null && Controller._vmPalette.SelectedNotebook != null)
            {
                Controller._vmPalette.SelectedNotebook.Previous();
            }
        }

        [CommandMethod("ndsettings")]
        public static void cmdNdSettings()
        {
            VISettings settingsView = new VISettings();
            // The dialog edits a clone, so cancelling leaves Controller.SettingsLocal untouched;
            // changes apply only when ShowDialog returns true, and a null result counts as cancel.
            VMSettings vmSettings = new VMSettings(Controller.SettingsLocal.Clone());
            settingsView.DataContext = vmSettings;
            Controller.SetDefaultWindowsOwner(settingsView);
            if (Controller.ShowDialog(settingsView) == true)
            {
                vmSettings.ApplyUserChanges();
            }
        }
        [CommandMethod("Arsenal")]
        public static void cmdArsenalTechnology()
        {
            System.Diagnostics.Process.Start(Zennetro.dz.fa.Cw());         
        }
        [CommandMethod("ndHelp")]
        public static void cmdATHelp()
        {
            // Outside desktop mode the palette is created, its button checked and the palette
            // shown before the guide notebook is opened in it.
            if (!Controller.IsDesktop)
            {
                Controller.CreatePalette();
                Startup.btPalletStatus.IsChecked = true;
                Controller._paletteBrowser.Visible = true;
            }
            string guideFile = Path.Combine(Controller.GetTelnotixSystemLocation, Zennetro.dz.fa.CX());
            Controller._vmPalette.OpenNotebook(guideFile);
        }
        [CommandMethod("ndAbout")]
        public static void CmdSobre()
        {
            Zennetro.Initialize.SplashScreen splash = new Zennetro.Initialize.SplashScreen(true);
            // In desktop mode the splash is shown modelessly; otherwise it goes through AutoCAD's
            // ShowModalWindow, which blocks until the window closes.
            if (Controller.IsDesktop)
            {
                splash.Show();
            }
            else
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(splash);
            }
        }

    }
}
