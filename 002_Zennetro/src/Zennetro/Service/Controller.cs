using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using LiteDB;
using Zennetro.Model;
using Zennetro.Service.ALiteDB;
using Zennetro.Service.Services;
using Zennetro.View;
using Zennetro.ViewModel;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Window = System.Windows.Window;

namespace Zennetro.Service
{
    /// <summary>
    /// The program's hub: the state shared by the views and view models, the local folders and
    /// databases, and the start-up and quit steps of the AutoCAD plug-in and of the desktop host.
    /// The open views are held as object, so reading the settings or the paths needs no WPF.
    /// </summary>
    public static class Controller
    {
        #region shared state
        public static bool IsDesktop { get; set; }
        public static bool _firstInitializing { get; private set; }
        public static MDSettings SettingsLocal { get; set; }
        public static MDUser UserCurrent => SettingsLocal.CurrentUser;

        static object vmPalette, vmSlide, vmCurrentStyle, styleSelection, dlgDesktop, dlgSlide, dlgSlideContent, dlgDrawingStyle, paletteBrowser;
        public static VMPalette _vmPalette { get => (VMPalette)vmPalette; set => vmPalette = value; }
        public static VMSlide _vmSlide { get => (VMSlide)vmSlide; set => vmSlide = value; }
        /// <summary>
        /// The style that the style dialog edits and new objects take: that of the selected curves,
        /// the ones just drawn first, or, with none selected, the settings' default style. The same
        /// one is given while that stays, so a dialog bound to it sees the changes made through it.
        /// </summary>
        public static VMDrawingStyle _vmCurrentStyle
        {
            get
            {
                // No lambda here: one naming a WPF type would keep Controller from loading without WPF.
                var selected = new List<object>(DiagramDesigner.MoveThumb.objCanvasToSelectWhenBorned);
                foreach (var control in DiagramDesigner.MoveThumb._lstSelControl)
                    selected.Add(control.DataContext);
                var curves = selected.OfType<VMCanvasCurve>().Distinct().ToList();
                var key = curves.Count > 0 ? curves.Cast<object>().ToList() : new List<object> { SettingsLocal.DefaultStyle };
                if (styleSelection == null || !key.SequenceEqual((List<object>)styleSelection))
                {
                    styleSelection = key;
                    vmCurrentStyle = curves.Count > 0 ? new VMDrawingStyle(curves) : new VMDrawingStyle(SettingsLocal.DefaultStyle);
                }
                return (VMDrawingStyle)vmCurrentStyle;
            }
        }
        public static Window _dlgDesktop { get => (Window)dlgDesktop; set => dlgDesktop = value; }
        public static VISlide _dlgSlide { get => (VISlide)dlgSlide; set => dlgSlide = value; }
        public static VISlideContent _dlgSlideContent { get => (VISlideContent)dlgSlideContent; set => dlgSlideContent = value; }
        public static VIDrawingStyle _dlgDrawingStyle { get => (VIDrawingStyle)dlgDrawingStyle; set => dlgDrawingStyle = value; }
        public static PaletteSet _paletteBrowser { get => (PaletteSet)paletteBrowser; private set => paletteBrowser = value; }
        #endregion

        #region paths
        /// <summary>The user's folder of the program (ends with a separator; created on first use).</summary>
        public static string FolderAppData => EnsureFolder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Zennetro"));
        /// <summary>Working copies of the open notebooks (ends with a separator).</summary>
        public static string FolderAppDataTemp => EnsureFolder(Path.Combine(FolderAppData, "Temp"));
        public static string SettingsFilePath => Path.Combine(FolderAppData, "Settings.db");
        public static string AssemblyLocationPath => Path.GetDirectoryName(typeof(Controller).Assembly.Location);
        /// <summary>Where the files shipped with the program (the guide notebooks) are installed.</summary>
        public static string GetTelnotixSystemLocation => AssemblyLocationPath;
        /// <summary>The guide notebook that the help command opens.</summary>
        public static string HelpFile => Path.Combine(GetTelnotixSystemLocation, Zennetro.dz.fa.CX());

        static string EnsureFolder(string folder)
        {
            Directory.CreateDirectory(folder);
            return folder + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Removes the working copies left by earlier sessions; a folder still locked by a running
        /// session stays.
        /// </summary>
        public static void DeletTempFolder()
        {
            foreach (var dir in Directory.GetDirectories(FolderAppDataTemp))
                try
                {
                    // A session keeps the lock file of each notebook it has open (MDNotebook.DBTempLockFilePath).
                    var lockFile = Path.Combine(dir, "telnotix.lock");
                    if (File.Exists(lockFile))
                        using (File.Open(lockFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
                    Directory.Delete(dir, true);
                }
                catch (IOException) { } catch (UnauthorizedAccessException) { }
            foreach (var file in Directory.GetFiles(FolderAppDataTemp))
                try { File.Delete(file); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
        #endregion

        #region databases
        public static string DBConnection(string file) => "Filename=" + file;
        public static string DBSettConnection => DBConnection(SettingsFilePath);

        /// <summary>
        /// Tells LiteDB how to create the models it cannot create by itself (a notebook record has
        /// no parameterless constructor; its file path is set by whoever opens it), then loads the
        /// local settings (row 1 of the settings database), storing the defaults the first time.
        /// </summary>
        public static void InitializeBson()
        {
            BsonMapper.Global.Entity<MDNotebook>().Ctor(doc => new MDNotebook(null));
            SettingsLocal = CRUD.GetObject<MDSettings>(DBSettConnection, MDBTables.TableMDSettings, 1);
            if (SettingsLocal == null)
            {
                SettingsLocal = new MDSettings();
                CRUD.AddObject(SettingsLocal, DBSettConnection, MDBTables.TableMDSettings);
            }
        }
        #endregion

        #region start and quit
        /// <summary>
        /// Runs the start-up steps handed in (events and ribbon in the plug-in).
        /// </summary>
        public static void Initialization(bool firstInitializing, Action initialStaff)
        {
            _firstInitializing = firstInitializing;
            initialStaff?.Invoke();
        }

        /// <summary>
        /// Closes every open notebook (each asks to save its changes) and clears the working
        /// copies. With canCancel, a notebook left open by the user stops the quit and false is
        /// returned.
        /// </summary>
        public static bool QuitProgram(bool canCancel)
        {
            if (_vmPalette != null)
                foreach (var notebook in _vmPalette.OpendNotebook.ToList())
                {
                    notebook.CloseNotebook();
                    if (canCancel && _vmPalette.OpendNotebook.Contains(notebook))
                        return false;
                }
            DeletTempFolder();
            return true;
        }

        /// <summary>
        /// The AutoCAD palette that hosts the notebooks (VIPalette); created once, hidden until a
        /// command shows it.
        /// </summary>
        public static void CreatePalette()
        {
            if (_paletteBrowser != null)
                return;
            if (_vmPalette == null)
                _vmPalette = new VMPalette();
            _paletteBrowser = new PaletteSet(Zennetro.dz.fa.CS());
            _paletteBrowser.AddVisual(Zennetro.dz.fa.CS(), new VIPalette { DataContext = _vmPalette });
        }
        #endregion

        #region dialogs
        /// <summary>
        /// On the desktop a dialog is centred on the main window; in AutoCAD on the screen (AutoCAD
        /// owns its modal windows).
        /// </summary>
        public static void SetDefaultWindowsOwner(Window window)
        {
            if (IsDesktop && _dlgDesktop != null && _dlgDesktop != window && _dlgDesktop.IsLoaded)
            {
                window.Owner = _dlgDesktop;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        public static bool? ShowDialog(Window window)
        {
            if (IsDesktop)
                return window.ShowDialog();
            return Application.ShowModalWindow(window);
        }
        #endregion

        #region drawings
        /// <summary>The open drawing of the file path, or null.</summary>
        public static Document GetOpendDoc(string path)
        {
            foreach (Document doc in Application.DocumentManager)
                if (IsDrawingOf(doc, path))
                    return doc;
            return null;
        }

        /// <summary>True when the drawing of the file path is the active one.</summary>
        public static bool ActiveDWG(string path)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            return doc != null && IsDrawingOf(doc, path);
        }

        static bool IsDrawingOf(Document doc, string path)
        {
            return !string.IsNullOrEmpty(path) && (string.Equals(doc.Name, path, StringComparison.OrdinalIgnoreCase)
                || string.Equals(doc.Database.Filename, path, StringComparison.OrdinalIgnoreCase));
        }
        #endregion
    }
}
