// Stand-in for AutoCAD's managed API: an in-memory database (ids, transactions, tables, dictionaries, XData) for building and testing without AutoCAD.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using AcException = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead = 0, ForWrite = 1 }
    public enum DxfCode { Text = 1, Real = 40, Int16 = 70, Int32 = 90, Bool = 290, SoftPointerId = 330, ExtendedDataRegAppName = 1001, ExtendedDataXCoordinate = 1010, ExtendedDataReal = 1040 }
    public enum DwgVersion { Current = 0 }
    public enum DuplicateRecordCloning { Replace = 2 }
    public enum UnitsValue { Undefined = 0, Inches = 1, Feet = 2, Miles = 3, Millimeters = 4, Centimeters = 5, Meters = 6, Kilometers = 7 }

    public struct Handle : IEquatable<Handle>
    {
        public Handle(long value) { Value = value; }
        public long Value { get; }
        public bool Equals(Handle other) => Value == other.Value;
        public override bool Equals(object obj) => obj is Handle h && Equals(h);
        public override int GetHashCode() => Value.GetHashCode();
        public static bool operator ==(Handle a, Handle b) => a.Value == b.Value;
        public static bool operator !=(Handle a, Handle b) => a.Value != b.Value;
        /// <summary>Hexadecimal, as handles are written.</summary>
        public override string ToString() => Value.ToString("X");
    }

    /// <summary>Refers to the object itself; an object that is in no database has the null id.</summary>
    public struct ObjectId : IEquatable<ObjectId>
    {
        internal readonly DBObject obj;
        internal ObjectId(DBObject o) { obj = o; }
        public static ObjectId Null => default;
        public bool IsNull => obj == null;
        public bool IsValid => obj?.db != null;
        public bool IsErased => obj != null && obj.IsErased;
        public bool IsEffectivelyErased => obj != null && (obj.IsErased || obj.OwnerId.IsEffectivelyErased);
        public Database Database => obj?.db;
        public Handle Handle => new Handle(obj?.handle ?? 0);
        public RXClass ObjectClass => obj == null ? null : RXClass.For(obj.GetType());
        /// <summary>Opens through the database's top transaction when there is one.</summary>
        public DBObject GetObject(OpenMode mode)
        {
            var t = obj?.db?.TransactionManager.TopTransaction;
            if (t != null) return t.GetObject(this, mode);
            if (obj == null) throw new AcException(ErrorStatus.NullObjectId);
            return obj;
        }
        public bool Equals(ObjectId other) => obj == other.obj;
        public override bool Equals(object o) => o is ObjectId id && Equals(id);
        public override int GetHashCode() => obj == null ? 0 : RuntimeHelpers.GetHashCode(obj);
        public static bool operator ==(ObjectId a, ObjectId b) => a.obj == b.obj;
        public static bool operator !=(ObjectId a, ObjectId b) => a.obj != b.obj;
        public override string ToString() => "(" + (obj?.handle ?? 0) + ")";
    }

    public class ObjectIdCollection : DisposableWrapper, IEnumerable
    {
        readonly List<ObjectId> items = new List<ObjectId>();
        public int Count => items.Count;
        public ObjectId this[int index] { get => items[index]; set => items[index] = value; }
        public int Add(ObjectId id) { items.Add(id); return items.Count - 1; }
        public void Remove(ObjectId id) => items.Remove(id);
        public bool Contains(ObjectId id) => items.Contains(id);
        public int IndexOf(ObjectId id) => items.IndexOf(id);
        public void Clear() => items.Clear();
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class DBObjectCollection : DisposableWrapper, IEnumerable
    {
        readonly List<DBObject> items = new List<DBObject>();
        public int Count => items.Count;
        public DBObject this[int index] => items[index];
        public int Add(DBObject obj) { items.Add(obj); return items.Count - 1; }
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public TypedValue(int typeCode) : this(typeCode, null) { }
        public short TypeCode { get; }
        public object Value { get; }
        public override string ToString() => "(" + TypeCode + "," + Value + ")";
    }

    public class ResultBuffer : DisposableWrapper, IEnumerable<TypedValue>
    {
        readonly List<TypedValue> values;
        public ResultBuffer() { values = new List<TypedValue>(); }
        public ResultBuffer(params TypedValue[] values) { this.values = new List<TypedValue>(values); }
        public void Add(TypedValue value) => values.Add(value);
        public TypedValue[] AsArray() => values.ToArray();
        public IEnumerator<TypedValue> GetEnumerator() => values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => values.GetEnumerator();
    }

    public class ObjectEventArgs : EventArgs
    {
        public ObjectEventArgs(DBObject obj) { DBObject = obj; }
        public DBObject DBObject { get; }
    }

    public class ObjectErasedEventArgs : ObjectEventArgs
    {
        public ObjectErasedEventArgs(DBObject obj, bool erased) : base(obj) { Erased = erased; }
        public bool Erased { get; }
    }

    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);
    public delegate void ObjectErasedEventHandler(object sender, ObjectErasedEventArgs e);

    public static class HostApplicationServices
    {
        static Database working;
        /// <summary>The active document's database unless another one was set.</summary>
        public static Database WorkingDatabase
        {
            get => working ?? ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Database;
            set => working = value;
        }
    }

    public class TransactionManager : RXObject
    {
        internal readonly List<Transaction> active = new List<Transaction>();
        public Transaction StartTransaction()
        {
            var t = new Transaction(this);
            active.Add(t);
            return t;
        }
        public Transaction TopTransaction => active.Count > 0 ? active[active.Count - 1] : null;
    }

    /// <summary>Changes are made in place: ending without Commit does not undo them.</summary>
    public class Transaction : DisposableWrapper
    {
        readonly TransactionManager manager;
        internal readonly List<DBObject> opened = new List<DBObject>(), written = new List<DBObject>(), created = new List<DBObject>();
        bool ended;
        internal Transaction(TransactionManager manager) { this.manager = manager; }

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => GetObject(id, mode, openErased, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            var o = id.obj ?? throw new AcException(ErrorStatus.NullObjectId);
            if (o.IsErased && !openErased) throw new AcException(ErrorStatus.WasErased);
            if (!opened.Contains(o)) opened.Add(o);
            if (mode == OpenMode.ForWrite) o.UpgradeOpen();
            return o;
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (!add) { created.Remove(obj); return; }
            if (!created.Contains(obj)) created.Add(obj);
            if (!opened.Contains(obj)) opened.Add(obj);
            obj.writeEnabled = true;
        }

        public void Commit() => End(true);
        public void Abort() => End(false);
        protected override void Dispose(bool disposing) => End(false);

        /// <summary>Commit raises ObjectModified for the objects opened for write here that were neither created nor erased.</summary>
        void End(bool commit)
        {
            if (ended) return;
            ended = true;
            manager.active.Remove(this);
            if (commit)
                foreach (var o in written.Where(o => !created.Contains(o) && !o.IsErased).ToList())
                    o.db?.RaiseModified(o);
            foreach (var o in opened.Where(o => !manager.active.Any(t => t.opened.Contains(o))))
                o.writeEnabled = false;
        }
    }

    public abstract class DBObject : Drawable
    {
        [NonSerialized] internal Database db;
        [NonSerialized] internal long handle;
        [NonSerialized] internal ObjectId ownerId, extensionDictionary;
        [NonSerialized] internal bool erased, writeEnabled;
        List<TypedValue> xdata = new List<TypedValue>();

        public Database Database => db;
        public ObjectId ObjectId => db == null ? ObjectId.Null : new ObjectId(this);
        public ObjectId Id => ObjectId;
        public Handle Handle => new Handle(handle);
        public ObjectId OwnerId => ownerId;
        public bool IsErased => erased;
        public bool IsWriteEnabled => writeEnabled;
        public ObjectId ExtensionDictionary => extensionDictionary;

        /// <summary>Objects stored inside their owner rather than on their own, such as polyline vertices.</summary>
        internal virtual IEnumerable<DBObject> SubObjects => Enumerable.Empty<DBObject>();

        public void UpgradeOpen()
        {
            writeEnabled = true;
            var t = db?.TransactionManager.active.LastOrDefault(x => x.opened.Contains(this));
            if (t != null && !t.written.Contains(this)) t.written.Add(this);
        }
        public void DowngradeOpen() => writeEnabled = false;

        public void Erase() => Erase(true);
        public void Erase(bool erasing)
        {
            if (erased == erasing) return;
            erased = erasing;
            db?.RaiseErased(this, erasing);
        }

        public void CreateExtensionDictionary()
        {
            if (!extensionDictionary.IsNull && !extensionDictionary.IsErased) return;
            if (db == null) throw new AcException(ErrorStatus.NotInDatabase);
            extensionDictionary = db.AddObject(new DBDictionary(), ObjectId);
        }

        /// <summary>
        /// XData is kept per registered application. Setting a buffer replaces the data of each
        /// application it names; an application name alone removes that application's data.
        /// </summary>
        public ResultBuffer XData
        {
            get => xdata.Count == 0 ? null : new ResultBuffer(xdata.ToArray());
            set
            {
                if (value == null) return;
                var items = value.AsArray();
                for (int i = 0; i < items.Length; i++)
                {
                    if (items[i].TypeCode != (int)DxfCode.ExtendedDataRegAppName) continue;
                    int end = Array.FindIndex(items, i + 1, v => v.TypeCode == (int)DxfCode.ExtendedDataRegAppName);
                    if (end < 0) end = items.Length;
                    string app = (string)items[i].Value;
                    RemoveXData(app);
                    if (end - i > 1) xdata.AddRange(items.Skip(i).Take(end - i));
                    i = end - 1;
                }
            }
        }

        public ResultBuffer GetXDataForApplication(string appName)
        {
            var group = XDataGroup(appName).ToArray();
            return group.Length == 0 ? null : new ResultBuffer(group);
        }

        IEnumerable<TypedValue> XDataGroup(string app) =>
            xdata.SkipWhile(v => !IsApp(v, app)).TakeWhile((v, i) => i == 0 || v.TypeCode != (int)DxfCode.ExtendedDataRegAppName);

        void RemoveXData(string app)
        {
            int start = xdata.FindIndex(v => IsApp(v, app));
            if (start < 0) return;
            int end = xdata.FindIndex(start + 1, v => v.TypeCode == (int)DxfCode.ExtendedDataRegAppName);
            xdata.RemoveRange(start, (end < 0 ? xdata.Count : end) - start);
        }

        static bool IsApp(TypedValue v, string app) =>
            v.TypeCode == (int)DxfCode.ExtendedDataRegAppName && string.Equals((string)v.Value, app, StringComparison.OrdinalIgnoreCase);

        /// <summary>A copy in no database, with its own copies of the stored data.</summary>
        public override object Clone() => Filer.Copy(this, id => id);
    }

    sealed class DictEntry { internal string key; internal ObjectId value; }

    public struct DBDictionaryEntry
    {
        public DBDictionaryEntry(string key, ObjectId value) { Key = key; Value = value; }
        public string Key { get; }
        public ObjectId Value { get; }
    }

    public struct DbDictionaryEnumerator : IEnumerator
    {
        readonly DBDictionaryEntry[] entries;
        int index;
        internal DbDictionaryEnumerator(DBDictionaryEntry[] entries) { this.entries = entries; index = -1; }
        public DBDictionaryEntry Current => entries[index];
        object IEnumerator.Current => Current;
        public string Key => Current.Key;
        public ObjectId Value => Current.Value;
        public bool MoveNext() => ++index < entries.Length;
        public void Reset() => index = -1;
    }

    /// <summary>Keys are compared ignoring case and kept in order; erased entries are left out.</summary>
    public class DBDictionary : DBObject, IEnumerable
    {
        internal List<DictEntry> entries = new List<DictEntry>();
        public bool TreatElementsAsHard { get; set; }

        DictEntry Find(string key) => entries.FirstOrDefault(e => string.Equals(e.key, key, StringComparison.OrdinalIgnoreCase));
        internal IEnumerable<DictEntry> Live => entries.Where(e => !e.value.IsErased);
        public int Count => Live.Count();
        public bool Contains(string key) => Find(key) is DictEntry e && !e.value.IsErased;
        public ObjectId GetAt(string key) =>
            Find(key) is DictEntry e && !e.value.IsErased ? e.value : throw new AcException(ErrorStatus.KeyNotFound);

        /// <summary>Adds the object to the database when it is in none; an object already under the key is erased.</summary>
        public ObjectId SetAt(string key, DBObject value)
        {
            if (db == null) throw new AcException(ErrorStatus.NotInDatabase);
            return value.db == null ? db.AddObject(value, ObjectId, id => Link(id)) : Link(value.ObjectId);
            ObjectId Link(ObjectId id)
            {
                var e = Find(key);
                if (e == null) entries.Insert(entries.Count(x => string.Compare(x.key, key, StringComparison.OrdinalIgnoreCase) < 0), new DictEntry { key = key, value = id });
                else
                {
                    if (e.value != id) e.value.obj?.Erase();
                    e.value = id;
                }
                return id;
            }
        }

        public ObjectId Remove(string key)
        {
            var e = Find(key) ?? throw new AcException(ErrorStatus.KeyNotFound);
            entries.Remove(e);
            return e.value;
        }

        public DbDictionaryEnumerator GetEnumerator() => new DbDictionaryEnumerator(Live.Select(e => new DBDictionaryEntry(e.key, e.value)).ToArray());
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Xrecord : DBObject
    {
        TypedValue[] data;
        public ResultBuffer Data
        {
            get => data == null ? null : new ResultBuffer(data);
            set => data = value?.AsArray();
        }
    }

    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    /// <summary>Names are compared ignoring case; erased records are left out.</summary>
    public abstract class SymbolTable : DBObject, IEnumerable
    {
        List<ObjectId> records = new List<ObjectId>();
        internal IEnumerable<SymbolTableRecord> Records => records.Where(r => !r.IsErased).Select(r => (SymbolTableRecord)r.obj);
        internal SymbolTableRecord Find(string name) => Records.FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
        public bool Has(string name) => Find(name) != null;
        public ObjectId this[string name] => Find(name)?.ObjectId ?? throw new AcException(ErrorStatus.KeyNotFound);

        public ObjectId Add(SymbolTableRecord record)
        {
            if (db == null) throw new AcException(ErrorStatus.NotInDatabase);
            if (Has(record.Name)) throw new AcException(ErrorStatus.DuplicateRecordName);
            return db.AddObject(record, ObjectId, records.Add);
        }

        public IEnumerator GetEnumerator() => Records.Select(r => r.ObjectId).ToList().GetEnumerator();
    }

    public class BlockTable : SymbolTable { }
    public class LayerTable : SymbolTable { }
    public class LinetypeTable : SymbolTable { }
    public class TextStyleTable : SymbolTable { }
    public class DimStyleTable : SymbolTable { }
    public class RegAppTable : SymbolTable { }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";
        List<ObjectId> entities = new List<ObjectId>();
        public ObjectId LayoutId { get; internal set; }
        public bool IsLayout => !LayoutId.IsNull;

        public ObjectId AppendEntity(Entity entity)
        {
            if (db == null) throw new AcException(ErrorStatus.NotInDatabase);
            if (entity.db != null) throw new AcException(ErrorStatus.AlreadyInDb);
            return db.AddObject(entity, ObjectId, entities.Add);
        }

        /// <summary>The ids of the entities that are not erased.</summary>
        public IEnumerator GetEnumerator() => entities.Where(e => !e.IsErased).ToList().GetEnumerator();
    }

    public class LayerTableRecord : SymbolTableRecord
    {
        public Colors.Color Color { get; set; } = Colors.Color.FromColorIndex(Colors.ColorMethod.ByAci, 7);
        public bool IsFrozen { get; set; }
        public bool IsHidden { get; set; }
        public bool IsOff { get; set; }
    }

    public class LinetypeTableRecord : SymbolTableRecord { }
    public class RegAppTableRecord : SymbolTableRecord { }

    public class TextStyleTableRecord : SymbolTableRecord
    {
        public FontDescriptor Font { get; set; }
    }

    public class DimStyleTableRecord : SymbolTableRecord
    {
        public Colors.Color Dimclrd { get; set; } = Colors.Color.FromColorIndex(Colors.ColorMethod.ByBlock, 0);
        public Colors.Color Dimclre { get; set; } = Colors.Color.FromColorIndex(Colors.ColorMethod.ByBlock, 0);
        public Colors.Color Dimclrt { get; set; } = Colors.Color.FromColorIndex(Colors.ColorMethod.ByBlock, 0);
        public char Dimdsep { get; set; } = '.';
    }

    public abstract class AbstractViewTableRecord : SymbolTableRecord
    {
        public Point2d CenterPoint { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
    }

    public class ViewTableRecord : AbstractViewTableRecord
    {
        public bool IsPaperspaceView { get; set; }
    }

    public class Layout : PlotSettings
    {
        public Layout() : base(false) { }
        public string LayoutName { get; set; }
        public ObjectId BlockTableRecordId { get; internal set; }
        public Extents2d Limits { get; set; } = new Extents2d(0, 0, 420, 297);
    }

    public class LayoutManager : RXObject
    {
        public static LayoutManager Current { get; } = new LayoutManager();
        static Database Db => HostApplicationServices.WorkingDatabase;

        public ObjectId GetLayoutId(string name)
        {
            var dict = (DBDictionary)Db.LayoutDictionaryId.obj;
            return dict.Contains(name) ? dict.GetAt(name) : ObjectId.Null;
        }

        /// <summary>Setting it makes that layout's block the current space.</summary>
        public string CurrentLayout
        {
            get => ((BlockTableRecord)Db.CurrentSpaceId.obj).LayoutId.obj is Layout l ? l.LayoutName : null;
            set
            {
                var id = GetLayoutId(value);
                if (id.IsNull) throw new AcException(ErrorStatus.InvalidInput);
                Db.currentSpace = ((Layout)id.obj).BlockTableRecordId;
                ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.RaiseViewChanged();
            }
        }
    }

    /// <summary>Holds the objects by handle. Wblock, Insert, SaveAs and ReadDwgFile are in DwgFiler.cs.</summary>
    public partial class Database : DisposableWrapper
    {
        [NonSerialized] internal Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();
        [NonSerialized] readonly TransactionManager transactionManager = new TransactionManager();
        [NonSerialized] string filename = "";
        long handseed = 1;
        ObjectId blockTable, layerTable, linetypeTable, textStyleTable, dimStyleTable, regAppTable, namedObjects, layouts, mleaderStyles;
        internal ObjectId currentSpace;
        Point3d extmin = new Point3d(1e20, 1e20, 1e20), extmax = new Point3d(-1e20, -1e20, -1e20);

        public event ObjectEventHandler ObjectAppended;
        public event ObjectEventHandler ObjectModified;
        public event ObjectErasedEventHandler ObjectErased;

        public Database() : this(true, false) { }
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            if (buildDefaultDrawing) BuildDefaultDrawing();
        }

        void BuildDefaultDrawing()
        {
            blockTable = AddObject(new BlockTable(), ObjectId.Null);
            layerTable = AddTable(new LayerTable(), new LayerTableRecord { Name = "0" });
            linetypeTable = AddTable(new LinetypeTable(), new LinetypeTableRecord { Name = "ByBlock" }, new LinetypeTableRecord { Name = "ByLayer" }, new LinetypeTableRecord { Name = "Continuous" });
            textStyleTable = AddTable(new TextStyleTable(), new TextStyleTableRecord { Name = "Standard" });
            dimStyleTable = AddTable(new DimStyleTable(), new DimStyleTableRecord { Name = "Standard" });
            regAppTable = AddTable(new RegAppTable(), new RegAppTableRecord { Name = "ACAD" });
            var nod = new DBDictionary();
            namedObjects = AddObject(nod, ObjectId.Null);
            layouts = nod.SetAt("ACAD_LAYOUT", new DBDictionary());
            mleaderStyles = nod.SetAt("ACAD_MLEADERSTYLE", new DBDictionary());
            new MLeaderStyle().PostMLeaderStyleToDb(this, "Standard");
            currentSpace = AddLayout(BlockTableRecord.ModelSpace, "Model", true);
            AddLayout(BlockTableRecord.PaperSpace, "Layout1", false);
            Insunits = UnitsValue.Millimeters;
        }

        ObjectId AddTable(SymbolTable table, params SymbolTableRecord[] records)
        {
            var id = AddObject(table, ObjectId.Null);
            foreach (var r in records) table.Add(r);
            return id;
        }

        ObjectId AddLayout(string blockName, string layoutName, bool model)
        {
            var btr = new BlockTableRecord { Name = blockName };
            var btrId = ((BlockTable)blockTable.obj).Add(btr);
            var layout = new Layout { LayoutName = layoutName, BlockTableRecordId = btrId };
            layout.modelType = model;
            btr.LayoutId = ((DBDictionary)layouts.obj).SetAt(layoutName, layout);
            return btrId;
        }

        /// <summary>Gives the object a handle, lets the owner link it, then raises ObjectAppended.</summary>
        internal ObjectId AddObject(DBObject obj, ObjectId owner, Action<ObjectId> link = null)
        {
            if (obj.db != null) throw new AcException(ErrorStatus.AlreadyInDb);
            Register(obj, owner, handseed++);
            link?.Invoke(obj.ObjectId);
            ObjectAppended?.Invoke(this, new ObjectEventArgs(obj));
            return obj.ObjectId;
        }

        void Register(DBObject obj, ObjectId owner, long handle)
        {
            obj.db = this;
            obj.handle = handle;
            obj.ownerId = owner;
            objects[handle] = obj;
            foreach (var sub in obj.SubObjects) Register(sub, obj.ObjectId, handseed++);
        }

        internal void RaiseModified(DBObject obj) => ObjectModified?.Invoke(this, new ObjectEventArgs(obj));
        internal void RaiseErased(DBObject obj, bool erased) => ObjectErased?.Invoke(this, new ObjectErasedEventArgs(obj, erased));

        public TransactionManager TransactionManager => transactionManager;
        public string Filename => filename;
        public ObjectId BlockTableId => blockTable;
        public ObjectId LayerTableId => layerTable;
        public ObjectId LinetypeTableId => linetypeTable;
        public ObjectId TextStyleTableId => textStyleTable;
        public ObjectId DimStyleTableId => dimStyleTable;
        public ObjectId RegAppTableId => regAppTable;
        public ObjectId NamedObjectsDictionaryId => namedObjects;
        public ObjectId LayoutDictionaryId => layouts;
        public ObjectId MLeaderStyleDictionaryId => mleaderStyles;
        public ObjectId CurrentSpaceId => currentSpace;
        public ObjectId GeoDataObject { get; internal set; }
        public UnitsValue Insunits { get; set; }
        public Point3d Extmin => extmin;
        public Point3d Extmax => extmax;

        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            if (objects.TryGetValue(objHandle.Value, out var o)) return o.ObjectId;
            if (createIfNotFound) return ObjectId.Null;
            throw new AcException(ErrorStatus.UnknownHandle);
        }

        /// <summary>Sets Extmin and Extmax around the model space entities whose extents can be had.</summary>
        public void UpdateExt(bool bestFit)
        {
            var box = new ExtentsBuilder();
            foreach (ObjectId id in ModelSpace)
                if (id.obj is Entity e && e.TryGetExtents(out var ext)) { box.Add(ext.MinPoint); box.Add(ext.MaxPoint); }
            extmin = box.Empty ? new Point3d(1e20, 1e20, 1e20) : box.Result.MinPoint;
            extmax = box.Empty ? new Point3d(-1e20, -1e20, -1e20) : box.Result.MaxPoint;
        }
    }
}
