// Stand-in for AutoCAD's managed API: saving, reading, cloning, wblock and insert of the in-memory database, in the stand-in's own file format (not DWG).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using AcException = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Writes values and objects field by field ([NonSerialized] fields and delegates left out);
    /// ObjectIds go through the given mapping.
    /// </summary>
    internal sealed class Filer
    {
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
        readonly BinaryWriter w;
        readonly BinaryReader r;
        readonly Func<ObjectId, long> idOut;
        readonly Func<long, ObjectId> idIn;

        internal Filer(BinaryWriter w, Func<ObjectId, long> idOut) { this.w = w; this.idOut = idOut; }
        internal Filer(BinaryReader r, Func<long, ObjectId> idIn) { this.r = r; this.idIn = idIn; }

        static FieldInfo[] Fields(Type type)
        {
            lock (fields)
            {
                if (fields.TryGetValue(type, out var f)) return f;
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => !x.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(x.FieldType)).OrderBy(x => x.Name, StringComparer.Ordinal));
                return fields[type] = list.ToArray();
            }
        }

        internal void WriteFields(object o) { foreach (var f in Fields(o.GetType())) Write(f.GetValue(o)); }
        internal void ReadFields(object o) { foreach (var f in Fields(o.GetType())) f.SetValue(o, Read()); }

        internal void Write(object v)
        {
            var type = v?.GetType();
            switch (v)
            {
                case null: w.Write((byte)0); break;
                case bool x: w.Write((byte)1); w.Write(x); break;
                case int x: w.Write((byte)2); w.Write(x); break;
                case double x: w.Write((byte)3); w.Write(x); break;
                case string x: w.Write((byte)4); w.Write(x); break;
                case long x: w.Write((byte)5); w.Write(x); break;
                case short x: w.Write((byte)6); w.Write(x); break;
                case byte x: w.Write((byte)7); w.Write(x); break;
                case char x: w.Write((byte)8); w.Write(x); break;
                case Enum x: w.Write((byte)9); w.Write(type.AssemblyQualifiedName); w.Write(Convert.ToInt64(x)); break;
                case ObjectId x: w.Write((byte)10); w.Write(idOut(x)); break;
                case IList x when type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>):
                    w.Write((byte)11); w.Write(type.AssemblyQualifiedName); w.Write(x.Count);
                    foreach (var item in x) Write(item);
                    break;
                default: w.Write((byte)12); w.Write(type.AssemblyQualifiedName); WriteFields(v); break;
            }
        }

        internal object Read()
        {
            switch (r.ReadByte())
            {
                case 0: return null;
                case 1: return r.ReadBoolean();
                case 2: return r.ReadInt32();
                case 3: return r.ReadDouble();
                case 4: return r.ReadString();
                case 5: return r.ReadInt64();
                case 6: return r.ReadInt16();
                case 7: return r.ReadByte();
                case 8: return r.ReadChar();
                case 9: return Enum.ToObject(Type.GetType(r.ReadString(), true), r.ReadInt64());
                case 10: return idIn(r.ReadInt64());
                case 11:
                    var listType = Type.GetType(r.ReadString(), true);
                    int n = r.ReadInt32();
                    var list = listType.IsArray ? Array.CreateInstance(listType.GetElementType(), n) : (IList)Activator.CreateInstance(listType);
                    for (int i = 0; i < n; i++)
                        if (listType.IsArray) list[i] = Read(); else list.Add(Read());
                    return list;
                case 12:
                    var o = FormatterServices.GetUninitializedObject(Type.GetType(r.ReadString(), true));
                    ReadFields(o);
                    return o;
            }
            throw new AcException(ErrorStatus.FilerError);
        }

        /// <summary>A copy of the object in no database, its ObjectId fields passed through map.</summary>
        internal static DBObject Copy(DBObject source, Func<ObjectId, ObjectId> map)
        {
            var ids = new List<ObjectId>();
            using (var ms = new MemoryStream())
            {
                var bw = new BinaryWriter(ms);
                new Filer(bw, id => { ids.Add(id); return ids.Count - 1; }).Write(source);
                bw.Flush();
                ms.Position = 0;
                return (DBObject)new Filer(new BinaryReader(ms), i => map(ids[(int)i])).Read();
            }
        }
    }

    /// <summary>
    /// Copies objects into another database with their extension dictionaries. References to
    /// symbol table records and multileader styles go to the record of the same name there,
    /// which is copied over when missing; other references to the source database are dropped.
    /// </summary>
    internal sealed class DeepCloner
    {
        readonly Database dest;
        readonly Dictionary<DBObject, ObjectId> map = new Dictionary<DBObject, ObjectId>();
        internal DeepCloner(Database dest) { this.dest = dest; }

        internal ObjectId CloneInto(DBObject src, Func<DBObject, ObjectId> attach)
        {
            if (src is Entity e) Ensure(src.db?.LayerTableId, dest.LayerTableId, e.Layer);
            foreach (var v in src.XData?.AsArray() ?? new TypedValue[0])
                if (v.TypeCode == (int)DxfCode.ExtendedDataRegAppName) Ensure(src.db?.RegAppTableId, dest.RegAppTableId, (string)v.Value);
            var copy = Filer.Copy(src, Ref);
            if (copy is DBDictionary copyDict) copyDict.entries.Clear();
            var id = map[src] = attach(copy);
            if (src is DBDictionary dict) CloneEntries(dict, (DBDictionary)copy);
            if (src.extensionDictionary.obj is DBDictionary ext && !ext.IsErased)
            {
                copy.CreateExtensionDictionary();
                CloneEntries(ext, (DBDictionary)copy.extensionDictionary.obj);
            }
            return id;
        }

        void CloneEntries(DBDictionary from, DBDictionary to)
        {
            foreach (var e in from.Live.ToList()) CloneInto(e.value.obj, c => to.SetAt(e.key, c));
        }

        void Ensure(ObjectId? srcTable, ObjectId destTable, string name)
        {
            if (name != null && !((SymbolTable)destTable.obj).Has(name) && (srcTable?.obj as SymbolTable)?.Find(name) is SymbolTableRecord r)
                Ref(r.ObjectId);
        }

        ObjectId Ref(ObjectId id)
        {
            var o = id.obj;
            if (o == null || o.db == dest) return id;
            if (map.TryGetValue(o, out var mapped)) return mapped;
            if (o is SymbolTableRecord r && o.ownerId.obj is SymbolTable table)
            {
                var destTable = (SymbolTable)dest.Tables.First(t => t.obj.GetType() == table.GetType()).obj;
                return destTable.Find(r.Name)?.ObjectId ?? CloneInto(r, c => destTable.Add((SymbolTableRecord)c));
            }
            if (o is MLeaderStyle s)
            {
                var styles = (DBDictionary)dest.MLeaderStyleDictionaryId.obj;
                return styles.Contains(s.Name) ? styles.GetAt(s.Name) : CloneInto(s, c => styles.SetAt(s.Name, c));
            }
            return ObjectId.Null;
        }
    }

    public partial class Database
    {
        const string Magic = "AutoCAD stand-in drawing 1";

        internal IEnumerable<ObjectId> Tables => new[] { blockTable, layerTable, linetypeTable, textStyleTable, dimStyleTable, regAppTable };
        internal BlockTableRecord ModelSpace => (BlockTableRecord)((BlockTable)blockTable.obj)[BlockTableRecord.ModelSpace].obj;

        /// <summary>Writes every object, erased ones included, so that ReadDwgFile gives the same drawing back.</summary>
        public void SaveAs(string fileName, DwgVersion version)
        {
            var top = objects.Values.Where(o => !(o.ownerId.obj?.SubObjects.Contains(o) ?? false)).ToList();
            using (var w = new BinaryWriter(File.Create(fileName)))
            {
                var f = new Filer(w, id => id.obj?.db == this ? id.obj.handle : 0);
                w.Write(Magic);
                w.Write(top.Count);
                foreach (var o in top) { w.Write(o.GetType().AssemblyQualifiedName); w.Write(o.handle); }
                foreach (var o in top)
                {
                    f.Write(o.ownerId);
                    f.Write(o.extensionDictionary);
                    w.Write(o.erased);
                    f.WriteFields(o);
                }
                f.WriteFields(this);
            }
            filename = fileName;
        }

        /// <summary>Replaces this database's contents with a drawing written by SaveAs.</summary>
        public void ReadDwgFile(string fileName, FileShare fileSharing, bool allowCPConversion, string password)
        {
            if (!File.Exists(fileName)) throw new AcException(ErrorStatus.FileNotFound);
            using (var r = new BinaryReader(File.Open(fileName, FileMode.Open, FileAccess.Read, fileSharing)))
            {
                if (r.ReadString() != Magic) throw new AcException(ErrorStatus.FilerError);
                objects.Clear();
                var f = new Filer(r, h => objects.TryGetValue(h, out var o) ? o.ObjectId : ObjectId.Null);
                var loaded = new DBObject[r.ReadInt32()];
                for (int i = 0; i < loaded.Length; i++)
                {
                    var o = loaded[i] = (DBObject)FormatterServices.GetUninitializedObject(Type.GetType(r.ReadString(), true));
                    o.db = this;
                    o.handle = r.ReadInt64();
                    objects[o.handle] = o;
                }
                foreach (var o in loaded)
                {
                    o.ownerId = (ObjectId)f.Read();
                    o.extensionDictionary = (ObjectId)f.Read();
                    o.erased = r.ReadBoolean();
                    f.ReadFields(o);
                }
                f.ReadFields(this);
                foreach (var o in loaded)
                    foreach (var sub in o.SubObjects) Register(sub, o.ObjectId, handseed++);
            }
            filename = fileName;
        }

        /// <summary>Copies the entities into the model space of the output database; they keep their coordinates.</summary>
        public void Wblock(Database outputDatabase, ObjectIdCollection outObjIds, Point3d basePoint, DuplicateRecordCloning duplicateRecordCloning)
        {
            var cloner = new DeepCloner(outputDatabase);
            var ms = outputDatabase.ModelSpace;
            foreach (ObjectId id in outObjIds)
                if (id.obj is Entity e && !e.IsErased) cloner.CloneInto(e, c => ms.AppendEntity((Entity)c));
        }

        /// <summary>Copies the model space of the source database into the block of that name, which is made or emptied.</summary>
        public ObjectId Insert(string blockName, Database dataBase, bool preserveSourceDatabase)
        {
            var bt = (BlockTable)blockTable.obj;
            if (!(bt.Find(blockName) is BlockTableRecord btr)) bt.Add(btr = new BlockTableRecord { Name = blockName });
            else foreach (ObjectId id in btr) id.obj.Erase();
            var cloner = new DeepCloner(this);
            foreach (ObjectId id in dataBase.ModelSpace) cloner.CloneInto(id.obj, c => btr.AppendEntity((Entity)c));
            return btr.ObjectId;
        }
    }
}
