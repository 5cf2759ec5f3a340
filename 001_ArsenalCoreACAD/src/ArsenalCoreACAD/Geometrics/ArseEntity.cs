/*
 * Base type for drawable items that are not database objects themselves. Each instance keeps a
 * colour, layer name, property id and visibility, and subclasses supply the real geometry by
 * overriding GetDBObjects. Drawing, exploding, adding to the current space and GetEntityObjects
 * all start from that one list, so a subclass that overrides only GetDBObjects gets every one of
 * them. The constructor calls SetProperties, which falls back to the static DefaltPorperty and
 * lets CadController.MdStyleMgd.SetStyle decide Visible. GetDNA and SetByDNA write and read the
 * same three attributes, so colour, layer and property id survive a round trip, while Visible and
 * SelectionMarker do not.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using static Arsenal.Core.Utils.GenericCadUtils;
using System;
using System.Collections.Generic;
using ArsenalCoreACAD.Service;
using Arsenal.Utils.DNA;
using ArsenalCoreACAD.Utils;

namespace ArsenalCoreACAD.Geometrics
{
    public class ArseEntity
    {
        /// <summary>
        /// Handed to SubEntityTraits.SetSelectionMarker before each object of this entity is drawn,
        /// in both the world and viewport paths.
        /// </summary>
        int selectionMarker;
        /// <summary>
        /// Colour index. AssertEnvironment converts it with Convert.ToInt16, so a value outside the
        /// short range throws OverflowException at draw time.
        /// </summary>
        int color;
        string layer;
        string propertyId;
        bool visible = true;
        public int SelectionMarker { get => selectionMarker; set => selectionMarker = value; }
        public virtual int Color { get => color; set => color = value; }
        public virtual string Layer { get => layer; set => layer = value; }
        public virtual string PropertyId { get => propertyId; set => propertyId = value; }
        public virtual bool Visible { get => visible; set => visible = value; }

        /// <summary>
        /// Trait values saved by AssertEnvironment and put back by RestoreEnvironment. The world
        /// and viewport paths share these fields, so each Assert must be followed by its Restore
        /// before the next Assert, or the saved values are overwritten.
        /// </summary>
        protected short lastColor;
        protected string lastLayer;
        protected FillType lastFillType;
        /// <summary>
        /// Property id used when null is passed to the constructor or to SetProperties. It is
        /// static, so setting it affects every entity created afterwards.
        /// </summary>
        public static string DefaltPorperty;
        /// <summary>
        /// Attribute keys shared by GetDNA and SetByDNA. Renaming one stops data written under the
        /// old key from being read back.
        /// </summary>
        public const string CONST_ATT_COLOR = "Color";
        public const string CONST_ATT_LAYER = "Layer";
        public const string CONST_ATT_PROPERTYID = "PropertyId";

        /// <summary>
        /// Because this calls the virtual SetProperties, an override runs before the subclass's own
        /// constructor body, so it cannot rely on state that body sets.
        /// </summary>
        public ArseEntity(string propertyId = null)
        {
            SetProperties(propertyId);
        }

        public virtual void SetByDNA(DNACadData dna)
        {
            // Reads the same keys GetDNA writes. The typed second arguments, 0 and (string)null,
            // choose which GetAtt overload is used.
            Color = dna.GetAtt(CONST_ATT_COLOR, 0);
            PropertyId = dna.GetAtt(CONST_ATT_PROPERTYID, (string)null);
            Layer = dna.GetAtt(CONST_ATT_LAYER, (string)null);
        }

        public virtual DNACadData GetDNA(string name)
        {
            // Visible and SelectionMarker are not stored; after SetByDNA they keep whatever values
            // the instance already had.
            var dna = new DNACadData(name, true);
            dna.AddOrSetAtt(CONST_ATT_COLOR, Color);
            dna.AddOrSetAtt(CONST_ATT_LAYER, Layer);
            dna.AddOrSetAtt(CONST_ATT_PROPERTYID, PropertyId);
            return dna;
        }

        /// <summary>
        /// The base returns null, so callers get a copy only from subclasses that override this.
        /// </summary>
        public virtual ArseEntity Clone()
        {
            return null;
        }

        public virtual void SetProperties(string propertyId)
        {
            // Only null falls back to DefaltPorperty; an empty string is kept as given.
            if (propertyId == null)
            {
                propertyId = DefaltPorperty;
            }
            PropertyId = propertyId;
            // Visibility comes from the style manager's result. An entity that gets false is
            // skipped by Draw and ViewportDraw, but Explode and AddEntInCurSpace still produce its
            // objects.
            Visible = CadController.MdStyleMgd.SetStyle(this, propertyId);
        }

        public virtual void Draw(WorldDraw wd)
        {
            if (Visible)
            {
                // The traits are set before each object and restored after it, so every object
                // draws with the entity's colour and fill.
                foreach (var item in GetDBObjects())
                {
                    AssertEnvironment(wd);
                    item.WorldDraw(wd);
                    // GetDBObjects is called anew on each draw, and each object is disposed right
                    // after it has drawn.
                    item.Dispose();
                    RestoreEnvironment(wd);
                }
            }
        }
        public virtual void ViewportDraw(ViewportDraw vp)
        {
            if (Visible)
            {
                foreach (var item in GetDBObjects())
                {
                    AssertEnvironment(vp);
                    item.ViewportDraw(vp);
                    item.Dispose();
                    RestoreEnvironment(vp);
                }
            }
        }

        public virtual void Explode(DBObjectCollection objs)
        {
            foreach (var item in GetDBObjects())
            {
                // Unlike the draw paths, the objects are not disposed here; they go into the
                // caller's collection, which then holds them.
                objs.Add(item);
            }
        }

        public virtual void AddEntInCurSpace()
        {
            List<Entity> list = new List<Entity>();
            foreach (var item in GetDBObjects())
            {
                list.Add(item as Entity);
            }
            // The list is built before the transaction opens. The callback passes it to the
            // addEntities delegate, and the ?. means nothing is added if that delegate is null.
            MGDTransaction.Open((doc, ed, db, trans, addEntities) =>
            {
                addEntities?.Invoke(list);
            });
        }

        public virtual List<DBObject> GetDBObjects()
        {
            return new List<DBObject>();
        }

        public virtual List<Entity> GetEntityObjects()
        {
            var list = GetDBObjects();
            var listEntity = new List<Entity>();
            // Each DBObject is cast with as, giving one entry per object in the same order.
            list.ForEach(b => { listEntity.Add(b as Entity); });
            return listEntity;
        }

        /// <summary>
        /// Empty in the base, so no snap points are added.
        /// </summary>
        public virtual void GetOsnap(ObjectSnapModes snapMode, IntPtr gsSelectionMark, Point3d pickPoint, Point3d lastPoint, Matrix3d viewTransform, Point3dCollection snapPoints)
        {

        }

        protected virtual void AssertEnvironment(WorldDraw wd)
        {
            wd.SubEntityTraits.SetSelectionMarker(new IntPtr(SelectionMarker));
            lastColor = wd.SubEntityTraits.Color;
            wd.SubEntityTraits.Color = System.Convert.ToInt16(Color);
            lastFillType = wd.SubEntityTraits.FillType;
            // Fill is forced off for every object. Thickness is set to 0, but RestoreEnvironment
            // puts back only colour and fill.
            wd.SubEntityTraits.FillType = FillType.FillNever;
            wd.SubEntityTraits.Thickness = 0;
        }

        protected virtual void RestoreEnvironment(WorldDraw wd)
        {
            wd.SubEntityTraits.Color = lastColor;
            wd.SubEntityTraits.FillType = lastFillType;
        }

        /// <summary>
        /// Same steps as the WorldDraw overload, applied to the viewport's traits.
        /// </summary>
        protected virtual void AssertEnvironment(ViewportDraw wd)
        {
            wd.SubEntityTraits.SetSelectionMarker(new IntPtr(SelectionMarker));
            lastColor = wd.SubEntityTraits.Color;
            wd.SubEntityTraits.Color = System.Convert.ToInt16(Color);
            lastFillType = wd.SubEntityTraits.FillType;
            wd.SubEntityTraits.FillType = FillType.FillNever;
            wd.SubEntityTraits.Thickness = 0;
        }

        protected virtual void RestoreEnvironment(ViewportDraw wd)
        {
            wd.SubEntityTraits.Color = lastColor;
            wd.SubEntityTraits.FillType = lastFillType;

        }
        public virtual Extents GetExtents()
        {
            // Base extents are a single point at default(Point3d), the origin.
            return new Extents(default(Point3d));
        }
        /// <summary>
        /// No-op hooks in the base: nothing is converted or moved unless a subclass overrides them.
        /// </summary>
        public virtual void SetToBricsCAD() { }
        public virtual void TransformBy(Matrix3d transform, Extents area = null) { }

        public virtual string GetValidLayer()
        {
            // Example: Layer "Walls" is returned only if the drawing's layer table has "Walls". An
            // unset, empty or missing layer yields GlobalConst.MdLayerBase.
            string res = Arsenal.Constant.GlobalConst.MdLayerBase;
            if (!string.IsNullOrEmpty(Layer))
            {
                MGDTransaction.Open((doc, ed, db, trans, art) =>
                {
                    var layerTable = trans.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                    if (layerTable.Has(Layer))
                    {
                        res = Layer;
                    }
                });
            }
            return res;
        }
    }
}
