// Stand-in for AutoCAD's managed API (application, documents, editor, system variables, colours, dialogs): plain objects that hold what is set on them and raise their events, for building and testing without AutoCAD.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    /// <summary>
    /// System variables hold what is set under the exact name given; VIEWCTR gives the active
    /// view's centre.
    /// </summary>
    public static partial class Application
    {
        static readonly Dictionary<string, object> variables = new Dictionary<string, object>();
        static DocumentCollection documents;
        public static DocumentCollection DocumentManager => documents ?? (documents = new DocumentCollection());
        public static event SystemVariableChangedEventHandler SystemVariableChanged;
        public static event EventHandler QuitWillStart;

        public static object GetSystemVariable(string name)
        {
            var ed = DocumentManager.MdiActiveDocument?.Editor;
            if (name == "VIEWCTR") return new Point3d(ed.ViewCenter.X, ed.ViewCenter.Y, 0);
            return variables.TryGetValue(name, out var v) ? v : null;
        }

        public static void SetSystemVariable(string name, object value)
        {
            if (Equals(GetSystemVariable(name), value)) return;
            var ed = DocumentManager.MdiActiveDocument?.Editor;
            if (name == "VIEWCTR") ed.ViewCenter = new Point2d(((Point3d)value).X, ((Point3d)value).Y);
            else variables[name] = value;
            SystemVariableChanged?.Invoke(null, new SystemVariableChangedEventArgs(name));
        }

        /// <summary>There is no screen to refresh.</summary>
        public static void UpdateScreen() { }

        /// <summary>Raises QuitWillStart, then closes every open drawing without saving.</summary>
        public static void Quit()
        {
            QuitWillStart?.Invoke(null, EventArgs.Empty);
            foreach (Document doc in DocumentManager) DocumentManager.Close(doc);
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;
        public static StatusBar StatusBar { get; } = new StatusBar();
        public static object Preferences { get; } = new AcadPreferences();
    }

    public sealed class AcadPreferences
    {
        public AcadPreferencesFiles Files { get; } = new AcadPreferencesFiles();
    }

    public sealed class AcadPreferencesFiles
    {
        public string TemplateDrawingLocation { get; set; } =
            System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Autodesk", "Template");
    }

    public class StatusBar
    {
        /// <summary>No balloons are shown here.</summary>
        public void CloseBubbleWindows() { }
    }

    public class SystemVariableChangedEventArgs : EventArgs
    {
        public SystemVariableChangedEventArgs(string name) { Name = name; }
        public string Name { get; }
    }

    public class CommandEventArgs : EventArgs
    {
        public CommandEventArgs(string globalCommandName) { GlobalCommandName = globalCommandName; }
        public string GlobalCommandName { get; }
    }

    public class DocumentCollectionEventArgs : EventArgs
    {
        public DocumentCollectionEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public delegate void SystemVariableChangedEventHandler(object sender, SystemVariableChangedEventArgs e);
    public delegate void CommandEventHandler(object sender, CommandEventArgs e);
    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public sealed class DocumentLock : IDisposable
    {
        public void Dispose() { }
    }

    /// <summary>Starts with one new drawing open and active.</summary>
    public class DocumentCollection : IEnumerable
    {
        readonly List<Document> documents = new List<Document>();
        Document active;
        int drawingNumber;

        internal DocumentCollection() { Add(null); }

        public event DocumentCollectionEventHandler DocumentToBeDeactivated;
        public event DocumentCollectionEventHandler DocumentToBeDestroyed;
        public event DocumentCollectionEventHandler DocumentCreated;

        public IEnumerator GetEnumerator() => documents.ToList().GetEnumerator();

        public Document MdiActiveDocument
        {
            get => active;
            set
            {
                if (active == value) return;
                if (active != null) DocumentToBeDeactivated?.Invoke(this, new DocumentCollectionEventArgs(active));
                active = value;
                HostApplicationServices.WorkingDatabase = null;
            }
        }

        /// <summary>A new drawing, made active. The template is not read.</summary>
        public Document Add(string templateFileName) => Open(new Document(new Database(), "Drawing" + ++drawingNumber + ".dwg"));

        /// <summary>Reads a drawing saved by Database.SaveAs and makes it active.</summary>
        public Document Open(string fileName, bool forReadOnly = false, string password = null)
        {
            var db = new Database(false, true);
            db.ReadDwgFile(fileName, System.IO.FileShare.Read, true, password);
            return Open(new Document(db, fileName));
        }

        Document Open(Document doc)
        {
            documents.Add(doc);
            MdiActiveDocument = doc;
            DocumentCreated?.Invoke(this, new DocumentCollectionEventArgs(doc));
            return doc;
        }

        internal void Close(Document doc)
        {
            DocumentToBeDestroyed?.Invoke(this, new DocumentCollectionEventArgs(doc));
            documents.Remove(doc);
            if (active == doc) MdiActiveDocument = documents.LastOrDefault();
        }
    }

    public class Document
    {
        readonly Dictionary<Type, object> commandObjects = new Dictionary<Type, object>();

        internal Document(Database database, string name)
        {
            Database = database;
            Name = name;
            Editor = new Editor(this);
            Window = new Windows.Window(Editor);
            GraphicsManager = new GraphicsSystem.Manager(this);
        }

        public string Name { get; }
        public Database Database { get; }
        public Editor Editor { get; }
        public Windows.Window Window { get; }
        public GraphicsSystem.Manager GraphicsManager { get; }
        public event CommandEventHandler CommandWillStart;
        public event EventHandler ViewChanged;

        public DocumentLock LockDocument() => new DocumentLock();
        internal void RaiseViewChanged() => ViewChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Takes each word of the string as a command: raises CommandWillStart for it, then runs at
        /// once, in this document, the [CommandMethod] of that name if there is one (case ignored, a
        /// leading "_" or "." allowed).
        /// </summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            if (activate) Core.Application.DocumentManager.MdiActiveDocument = this;
            foreach (var word in (command ?? "").Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var name = word.TrimStart('_', '.');
                CommandWillStart?.Invoke(this, new CommandEventArgs(name.ToUpperInvariant()));
                var method = CommandMethods.Find(name);
                if (method == null) continue;
                object target = null;
                if (!method.IsStatic && !commandObjects.TryGetValue(method.DeclaringType, out target))
                    commandObjects[method.DeclaringType] = target = Activator.CreateInstance(method.DeclaringType, true);
                try { method.Invoke(target, null); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }
    }

    /// <summary>Finds [CommandMethod] methods in the loaded assemblies that reference this one.</summary>
    static class CommandMethods
    {
        static readonly Dictionary<Assembly, KeyValuePair<string, MethodInfo>[]> scanned = new Dictionary<Assembly, KeyValuePair<string, MethodInfo>[]>();

        internal static MethodInfo Find(string name)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!scanned.TryGetValue(asm, out var commands)) scanned[asm] = commands = Scan(asm).ToArray();
                foreach (var c in commands)
                    if (string.Equals(c.Key, name, StringComparison.OrdinalIgnoreCase)) return c.Value;
            }
            return null;
        }

        static IEnumerable<KeyValuePair<string, MethodInfo>> Scan(Assembly asm)
        {
            var self = typeof(CommandMethodAttribute).Assembly;
            if (asm.IsDynamic || asm != self && !asm.GetReferencedAssemblies().Any(n => n.Name == self.GetName().Name)) yield break;
            Type[] types;
            try { types = asm.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            foreach (var type in types)
            {
                MethodInfo[] methods;
                try { methods = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly); }
                catch (System.Exception) { continue; }
                foreach (var m in methods)
                {
                    CommandMethodAttribute a = null;
                    try { a = (CommandMethodAttribute)Attribute.GetCustomAttribute(m, typeof(CommandMethodAttribute), false); }
                    catch (System.Exception) { }
                    if (a != null) yield return new KeyValuePair<string, MethodInfo>(a.GlobalName, m);
                }
            }
        }
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    public class PointMonitorEventArgs : EventArgs { }

    /// <summary>Keeps the current view (centre, height, screen size in pixels) and the UCS.</summary>
    public class Editor
    {
        internal Editor(ApplicationServices.Document document) { Document = document; }
        public ApplicationServices.Document Document { get; }
        public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;
        internal Point2d ViewCenter { get; set; }
        internal double ViewHeight { get; set; } = 100;
        internal System.Drawing.Size ScreenSize { get; set; } = new System.Drawing.Size(1600, 900);

        public void WriteMessage(string message, params object[] parameter) =>
            System.Diagnostics.Trace.Write(parameter.Length == 0 ? message : string.Format(message, parameter));

        public ViewTableRecord GetCurrentView() => new ViewTableRecord
        {
            CenterPoint = ViewCenter,
            Height = ViewHeight,
            Width = ViewHeight * ScreenSize.Width / ScreenSize.Height,
            IsPaperspaceView = Document.Database.CurrentSpaceId.Database != null && ((BlockTableRecord)Document.Database.CurrentSpaceId.obj).Name != BlockTableRecord.ModelSpace,
        };

        /// <summary>Shows all of the given width and height, keeping the screen's proportions, and raises ViewChanged.</summary>
        public void SetCurrentView(ViewTableRecord value)
        {
            ViewCenter = value.CenterPoint;
            ViewHeight = Math.Max(value.Height, value.Width * ScreenSize.Height / ScreenSize.Width);
            Document.RaiseViewChanged();
        }

        public void SwitchToPaperSpace()
        {
            if (LayoutManager.Current.CurrentLayout != "Model") return;
            var layouts = (DBDictionary)Document.Database.LayoutDictionaryId.GetObject(OpenMode.ForRead);
            foreach (DBDictionaryEntry e in layouts)
                if (e.Key != "Model") { LayoutManager.Current.CurrentLayout = e.Key; return; }
        }

        /// <summary>There is no screen to refresh.</summary>
        public void UpdateScreen() { }
    }
}

namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod { ByLayer = 192, ByBlock = 193, ByColor = 194, ByAci = 195, None = 200 }

    public struct Transparency
    {
        public Transparency(byte alpha) { Alpha = alpha; }
        public byte Alpha { get; }
    }

    /// <summary>An AutoCAD Color Index colour; index 0 is ByBlock and 256 ByLayer.</summary>
    public sealed class Color
    {
        static readonly string[] names = { "ByBlock", "red", "yellow", "green", "cyan", "blue", "magenta", "white" };
        Color(ColorMethod method, short index) { ColorMethod = method; ColorIndex = index; }
        public ColorMethod ColorMethod { get; }
        public short ColorIndex { get; }

        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex) =>
            new Color(colorIndex == 256 ? ColorMethod.ByLayer : colorIndex == 0 ? ColorMethod.ByBlock : colorMethod, colorIndex);

        public string ColorNameForDisplay => ColorIndex == 256 ? "ByLayer" : ColorIndex < names.Length ? names[ColorIndex] : ColorIndex.ToString();

        /// <summary>
        /// The index palette: 1-9 named colours, 10-249 in rows of ten per 15 degrees of hue
        /// (even indices full, odd ones half saturation, five falling brightnesses), 250-255 greys.
        /// </summary>
        public System.Drawing.Color ColorValue
        {
            get
            {
                int i = ColorIndex;
                int[] basic = { 0xFFFFFF, 0xFF0000, 0xFFFF00, 0x00FF00, 0x00FFFF, 0x0000FF, 0xFF00FF, 0xFFFFFF, 0x808080, 0xC0C0C0 };
                if (i < 10 || i > 255) return System.Drawing.Color.FromArgb(255, System.Drawing.Color.FromArgb(basic[i < 10 ? Math.Max(i, 0) : 7]));
                if (i >= 250) { int g = 51 + (i - 250) * 204 / 5; return System.Drawing.Color.FromArgb(g, g, g); }
                double h = (i / 10 - 1) * 15, s = i % 2 == 0 ? 1 : 0.5, v = new[] { 1, 0.8, 0.6, 0.5, 0.3 }[(i % 10) / 2];
                double c = v * s, x = c * (1 - Math.Abs(h / 60 % 2 - 1)), m = v - c;
                var (r, gr, b) = h < 60 ? (c, x, 0.0) : h < 120 ? (x, c, 0.0) : h < 180 ? (0.0, c, x) : h < 240 ? (0.0, x, c) : h < 300 ? (x, 0.0, c) : (c, 0.0, x);
                return System.Drawing.Color.FromArgb((int)Math.Round((r + m) * 255), (int)Math.Round((gr + m) * 255), (int)Math.Round((b + m) * 255));
            }
        }

        public override string ToString() => ColorNameForDisplay;
    }
}

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>The drawing window; its size is the editor's screen size.</summary>
    public class Window
    {
        readonly Editor editor;
        internal Window(Editor editor) { this.editor = editor; }
        public IntPtr Handle => IntPtr.Zero;
        public System.Windows.Point DeviceIndependentLocation => new System.Windows.Point(0, 0);
        public System.Drawing.Size GetSize() => editor.ScreenSize;
    }

    /// <summary>No one is here to pick a colour: ShowDialog answers Cancel.</summary>
    public class ColorDialog
    {
        public Colors.Color Color { get; set; } = Colors.Color.FromColorIndex(Colors.ColorMethod.ByAci, 7);
        public System.Windows.Forms.DialogResult ShowDialog() => System.Windows.Forms.DialogResult.Cancel;
    }

    /// <summary>No one is here to pick a linetype: ShowDialog answers Cancel.</summary>
    public class LinetypeDialog
    {
        public ObjectId Linetype { get; set; }
        public System.Windows.Forms.DialogResult ShowDialog() => System.Windows.Forms.DialogResult.Cancel;
    }
}
