// Stand-in for AutoCAD's managed API (runtime, classes, overrules, commands): plain objects for building and testing without AutoCAD.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.AutoCAD.Runtime
{
    public enum ErrorStatus { OK, NullObjectId, WasErased, KeyNotFound, DuplicateRecordName, NotInDatabase, AlreadyInDb, UnknownHandle, InvalidInput, InvalidExtents, NotApplicable, FileNotFound, FilerError }

    public class Exception : System.Exception
    {
        public Exception(ErrorStatus errorStatus) : this(errorStatus, "e" + errorStatus) { }
        public Exception(ErrorStatus errorStatus, string message) : base(message) { ErrorStatus = errorStatus; }
        public ErrorStatus ErrorStatus { get; }
    }

    public abstract class DisposableWrapper : IDisposable
    {
        [NonSerialized] bool disposed;
        public bool IsDisposed => disposed;
        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            Dispose(true);
        }
        protected virtual void Dispose(bool disposing) { }
    }

    public class RXObject : DisposableWrapper
    {
        public virtual object Clone() => MemberwiseClone();
        public static RXClass GetClass(Type type) => RXClass.For(type);
    }

    public sealed class RXClass : RXObject
    {
        static readonly Dictionary<Type, RXClass> classes = new Dictionary<Type, RXClass>();
        static readonly Dictionary<string, string> dxfNames = new Dictionary<string, string>
        {
            ["BlockTableRecord"] = "BLOCK_RECORD", ["DBDictionary"] = "DICTIONARY", ["Polyline"] = "LWPOLYLINE", ["Polyline2d"] = "POLYLINE",
            ["Vertex2d"] = "VERTEX", ["MLeader"] = "MULTILEADER", ["RotatedDimension"] = "DIMENSION", ["Point3AngularDimension"] = "DIMENSION",
            ["LayerTableRecord"] = "LAYER", ["LinetypeTableRecord"] = "LTYPE", ["TextStyleTableRecord"] = "STYLE", ["RegAppTableRecord"] = "APPID",
        };
        RXClass(Type type)
        {
            Type = type;
            Name = "AcDb" + type.Name;
            DxfName = dxfNames.TryGetValue(type.Name, out var n) ? n : type.Name.ToUpperInvariant();
        }
        internal Type Type { get; }
        public string Name { get; }
        public string DxfName { get; }
        internal static RXClass For(Type type)
        {
            lock (classes)
                return classes.TryGetValue(type, out var c) ? c : classes[type] = new RXClass(type);
        }
        public override string ToString() => Name;
    }

    /// <summary>Keeps the registrations; nothing here routes the host's calls through them.</summary>
    public abstract class Overrule : RXObject
    {
        static readonly List<KeyValuePair<RXClass, Overrule>> registered = new List<KeyValuePair<RXClass, Overrule>>();
        internal string XDataFilter { get; private set; }
        public static bool Overruling { get; set; }
        public static void AddOverrule(RXClass targetClass, Overrule overrule, bool addAtLast)
        {
            var entry = new KeyValuePair<RXClass, Overrule>(targetClass, overrule);
            if (addAtLast) registered.Add(entry); else registered.Insert(0, entry);
        }
        public static bool HasOverrule(RXObject overruledSubject, RXClass overruleClass) =>
            registered.Any(e => e.Key == overruleClass && e.Value == overruledSubject)
            || registered.Any(e => e.Key.Type.IsInstanceOfType(overruledSubject) && overruleClass.Type.IsInstanceOfType(e.Value));
        public void SetXDataFilter(string appName) => XDataFilter = appName;
    }

    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public string GlobalName { get; }
    }
}

namespace Autodesk.AutoCAD
{
    public sealed class UniqueString
    {
        static readonly Dictionary<string, UniqueString> interned = new Dictionary<string, UniqueString>();
        UniqueString(string value) { Value = value; }
        internal string Value { get; }
        public static UniqueString Intern(string value)
        {
            lock (interned)
                return interned.TryGetValue(value, out var u) ? u : interned[value] = new UniqueString(value);
        }
        public override string ToString() => Value;
    }
}

namespace Autodesk.AutoCAD.Internal
{
    public static class Utils
    {
        /// <summary>There is no drawing window to focus.</summary>
        public static void SetFocusToDwgView() { }
    }
}
