/*
 * Shows a stored block's entities as transient graphics over the active drawing and keeps that
 * display in step with edits while tracking is on. GetBlockEntities downloads the block drawing,
 * inserts it into the active database, clones its entities and erases the inserted definition;
 * Initialize then draws the clones as transients recorded in LstObjTransiente. FadedBackground and
 * IsCADAddingObj draw or remove a very large translucent hatch, and EventsIsOn attaches three
 * database handlers that send appended, modified, erased and unerased entities of the current
 * space to the add, modify and remove methods. EditMode gives untracked clones real ObjectIds by
 * appending them already erased to a chosen block record, so later events can match them by id.
 * The static _transienteEventsDesabled flag, shared by every instance, mutes the handlers while
 * this code writes to the database itself.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Arsenal.Core;
using Utils = Arsenal.Core.Utils;
using Arsenal.Core.Utils;
using ArsenalCoreACAD.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zennetro.ViewModel
{
    public class VMCADMGR : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Shared by all instances. While true, the three database handlers return at once.
        /// GetBlockEntities raises it around its Insert.
        /// </summary>
        public static bool _transienteEventsDesabled = false;

        #region Variables

        /// <summary>
        /// Backing field; true while the background hatch is shown.
        /// </summary>
        bool fadedBackground;
        /// <summary>
        /// Backing field; true once the handlers have been attached by the EventsIsOn setter.
        /// </summary>
        bool eventsIsOn;
        /// <summary>
        /// Set after the first time EventsIsOn becomes true.
        /// </summary>
        bool textInit = false;

        VMContextCAD parent;
        /// <summary>
        /// Maps each displayed entity to its ObjectId. Clones from GetBlockEntities belong to no
        /// database, so they enter with ObjectId.Null until CreateOjectIds appends them. Entities
        /// caught by the handlers enter with their database id.
        /// </summary>
        Dictionary<Entity , ObjectId> lstObjTransiente;

        Hatch hatchBackground;

        /// <summary>
        /// Set to true by the add, modify and remove handlers when a tracked entity changes; this
        /// class never resets it.
        /// </summary>
        bool wasChanged = false;

        #endregion

        #region Static

        /// <summary>
        /// Static flag set before the NDShowObjects command is queued.
        /// </summary>
        public static bool _ShowObjects = false;

        #endregion

        #region Constructors

        /// <summary>
        /// Starts with an empty tracking dictionary. No handlers are attached until EventsIsOn is
        /// set.
        /// </summary>
        public VMCADMGR(VMContextCAD parent)
        {
            Parent = parent;
            LstObjTransiente = new Dictionary<Entity , ObjectId>( );
        }


        #endregion

        #region Methods

        /// <summary>
        /// Binds the active document first, because GetBlockEntities and RedrawBox read
        /// Parent.CurrentDoc. The background then follows the adding mode, so the hatch appears at
        /// once when adding mode is already on.
        /// </summary>
        public void Initialize( )
        {
            Parent.CurrentDoc = Application.DocumentManager.MdiActiveDocument;
            List<Entity> lst = GetBlockEntities( );
            ShowTransient(lst);
            this.FadedBackground = IsCADAddingObj;
        }

        /// <summary>
        /// Entering edit mode turns tracking on only in adding mode. Outside adding mode, the
        /// clones are made resident instead so their ids exist. Leaving edit mode turns tracking
        /// off, which erases the tracked objects if tracking was on. Focus returns to the drawing
        /// view either way.
        /// </summary>
        public void EditMode(bool isEdit)
        {
            if (isEdit)
            {
                EventsIsOn = IsCADAddingObj;

                if (IsCADAddingObj == false)
                {
                    // The keys are copied first, so CreateOjectIds writes into LstObjTransiente
                    // while enumerating this separate list, not the dictionary's own key
                    // collection.
                    List<Entity> lst = LstObjTransiente.Keys.ToList( );
                    CreateOjectIds(lst);
                }
            }
            else
            {
                EventsIsOn = false;
            }
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView( );
        }

        /// <summary>
        /// Removes every tracked transient. With justEraseTransient false it also disposes the
        /// entities, replaces the dictionary and removes the background hatch. With true, entries
        /// and entities stay, so ShowTransient can draw them again.
        /// </summary>
        public void ClearTransient(Boolean justEraseTransient)
        {
            IntegerCollection intCol = new IntegerCollection( );

            MGDTransaction.Open((doc , ed , db , tr , addEntities) =>
            {
                // Using the same index i on Keys and Values pairs them, because a Dictionary
                // enumerates both collections in the same order. Each ElementAt walks from the
                // start, so the loop grows quadratically with the entry count.
                for (int i = 0; i < LstObjTransiente.Count; i++)
                {
                    Entity ent = LstObjTransiente.Keys.ElementAt(i);
                    ObjectId id = LstObjTransiente.Values.ElementAt(i);

                    // A resident entity is reopened, including an erased one through the third
                    // argument, and that object is passed to EraseTransient. A non-resident clone
                    // uses the stored key directly.
                    if (id.IsValid)
                    {
                        ent = tr.GetObject(id , OpenMode.ForRead , true , false) as Entity;
                    }

                    TransientManager.CurrentTransientManager.EraseTransient(ent , intCol);

                    // Disposes both the opened object and the dictionary key.
                    if (justEraseTransient == false)
                    {
                        ent.Dispose( );
                        LstObjTransiente.Keys.ElementAt(i).Dispose( );
                    }
                }
            } , null , true , false);

            if (justEraseTransient == false)
            {
                // A new dictionary replaces the old one after the loop instead of being cleared
                // inside it.
                LstObjTransiente = new Dictionary<Entity , ObjectId>( );
                ClearBoxTransiente( );
            }
        }

        /// <summary>
        /// Draws each entity as a short-term transient and records it. An entity already present as
        /// a key is redrawn but not added again, so repeated calls with the same list do not add
        /// duplicate entries.
        /// </summary>
        public void ShowTransient(List<Entity> lstEntity)
        {
            IntegerCollection intCol = new IntegerCollection( );
            Document currentDoc = Application.DocumentManager.MdiActiveDocument;

            foreach (Entity item in lstEntity)
            {
                TransientManager.CurrentTransientManager.AddTransient(item , TransientDrawingMode.DirectShortTerm , 128 , intCol);
                TransientManager.CurrentTransientManager.UpdateTransient(item , intCol);
                
                if (LstObjTransiente.Keys.Contains(item) == false)
                {
                    // Clones that are not yet in a database are recorded here with ObjectId.Null.
                    LstObjTransiente.Add(item , item.ObjectId);
                }
            }
            // Forces a redraw so the transients appear without waiting for a regen.
            currentDoc.Editor.UpdateScreen( );
        }

        /// <summary>
        /// Rebuilds the background as a solid, translucent hatch over a square of side 200,000,000
        /// units centred on the origin. It is drawn topmost, so it lies over the drawing's own
        /// geometry. The method does nothing when no document is bound. The previous hatch is
        /// removed first, so only one exists at a time.
        /// </summary>
        public void RedrawBox()
        {
            if (Parent.CurrentDoc != null)
            {
                ClearBoxTransiente( );

                IntegerCollection intCol = new IntegerCollection( );
                Point2dCollection vertices;

                vertices =
                    new Point2dCollection( )
                    {
                        new Point2d( -100000000 ,  -100000000 ),
                        new Point2d(  100000000 ,  -100000000 ),
                        new Point2d(  100000000 ,   100000000 ),
                        new Point2d( -100000000 ,   100000000 )
                    };

                // Repeating the first corner closes the loop, so the four corners become five
                // points.
                if (vertices.Count > 0)
                {
                    vertices.Add(vertices[0]);
                }

                // One zero bulge per point, here five, so every edge is straight.
                var aux = Enumerable.Repeat(0.0 , vertices.Count).ToArray();
                DoubleCollection bulges = new DoubleCollection(aux);
                HatchBackground = new Hatch( );

                HatchBackground.Layer = Utils.Constants.CLASSIFICATION;
                HatchBackground.SetHatchPattern(HatchPatternType.PreDefined , Utils.Constants.SOLID_HATCH_PATTERN);
                HatchBackground.Transparency = new Transparency(150);
                HatchBackground.ColorIndex = 250;
                HatchBackground.AppendLoop(HatchLoopTypes.Outermost , vertices , bulges);

                TransientManager.CurrentTransientManager.AddTransient(HatchBackground , TransientDrawingMode.DirectTopmost , 128 , intCol);
                TransientManager.CurrentTransientManager.UpdateTransient(HatchBackground , intCol);
            }
        }

        /// <summary>
        /// Erases and disposes the hatch, then nulls the reference, so a second call does nothing.
        /// </summary>
        public void ClearBoxTransiente()
        {
            IntegerCollection intCol = new IntegerCollection( );

            if (HatchBackground != null)
            {
                TransientManager.CurrentTransientManager.EraseTransient(HatchBackground , intCol);
                HatchBackground.Dispose( );
                HatchBackground = null;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Reads and writes the adding mode stored on Parent.MdMarkCAD. Setting it drives the
        /// background hatch and tracking to the same value. Each of those setters acts only on an
        /// actual change.
        /// </summary>
        public bool IsCADAddingObj
        {
            get
            {
                return this.Parent.MdMarkCAD.CADAddingMode;
            }
            set
            {
                FirePropertyChanged("IsCADAddingObj");
                this.Parent.MdMarkCAD.CADAddingMode = value;
                this.FadedBackground = value;
                this.EventsIsOn = value;

                Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView( );
            }
        }

        /// <summary>
        /// Attaches or detaches the three database handlers. Assigning the value it already holds
        /// does nothing.
        /// </summary>
        public bool EventsIsOn
        {
            get
            {
                return eventsIsOn;
            }
            set
            {
                if (eventsIsOn != value)
                {
                    if (value == true)
                    {
                        // The first time tracking turns on, _ShowObjects is set and the
                        // NDShowObjects command is queued to the editor; after that,
                        // UnereseAddingObj does the same thing.
                        if (!textInit)
                        {
                            _ShowObjects = true;
                            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(string.Empty, false, true, false);
                            Application.DocumentManager.MdiActiveDocument.SendStringToExecute("NDShowObjects ", false, false, false);
                            textInit = true;

                        }
                        else
                        {
                            UnereseAddingObj( );
                        }

                        // Handlers are attached to the database of Parent.CurrentDoc. With no
                        // document bound, tracking is marked as on, but no events arrive.
                        if (Parent.CurrentDoc != null)
                        {

                            Parent.CurrentDoc.Database.ObjectAppended += ObjectAppended;
                            Parent.CurrentDoc.Database.ObjectModified += ObjectModified;
                            Parent.CurrentDoc.Database.ObjectErased += ObjectErased;
                        }
                    }
                    else
                    {
                        // Detaching uses the document bound now. It must be the same document that
                        // was bound when tracking turned on.
                        if (Parent.CurrentDoc != null)
                        {
                            Parent.CurrentDoc.Database.ObjectAppended -= ObjectAppended;
                            Parent.CurrentDoc.Database.ObjectModified -= ObjectModified;
                            Parent.CurrentDoc.Database.ObjectErased -= ObjectErased;
                        }

                        // The handlers are detached before this erase, so the erasures are not
                        // reported to RemoveObjInTransiente and the tracked entries survive.
                        EreseAddingObj( );
                    }

                    eventsIsOn = value;
                }
            }
        }

        /// <summary>
        /// Acts only on a change: true redraws the hatch, false removes it.
        /// </summary>
        public bool FadedBackground
        {
            get
            {
                return fadedBackground;
            }
            set
            {
                if (fadedBackground != value)
                {
                    fadedBackground = value;

                    if (value == true)
                    {
                        RedrawBox( );
                    }
                    else
                    {
                        ClearBoxTransiente( );
                    }
                }
            }
        }
        #endregion
        
        /// <summary>
        /// Downloads the stored block drawing to FileBlockPath. If the file exists, Insert copies
        /// the drawing into the active database as a block definition, each entity of that block is
        /// cloned, and the definition is erased again. The returned clones belong to no database,
        /// so their ObjectId is Null. When the file is absent, the list is empty.
        /// </summary>
        public List<Entity> GetBlockEntities()
        {
            Database mainDb = Parent.CurrentDoc.Database;
            List<Entity> lstEnt = new List<Entity>( );

            Zennetro.Service.ALiteDB.CRUD.DownloadFile(Parent.MdMarkCAD.NotebookParent.DBTempConnection , Utils.DBMakitConsts.BLOB.COLL , Parent.MdMarkCAD.BlcokId , Parent.MdMarkCAD.FileBlockPath);

            // This if governs the whole using block, so the document is locked only when the
            // download produced a file.
            if(System.IO.File.Exists(Parent.MdMarkCAD.FileBlockPath))
            using (Parent.CurrentDoc.LockDocument( ))
            {
                // Side database with no default drawing and no document, read only for the file's
                // content and disposed when the using ends.
                using (Database dbExt = new Database(false , true))
                {
                    dbExt.ReadDwgFile(Parent.MdMarkCAD.FileBlockPath , System.IO.FileShare.Read , true , null);
                    ObjectId idBlock = ObjectId.Null;

                    _transienteEventsDesabled = true;
                    // Raised around the insert so the ObjectAppended handler ignores the entities
                    // this copies into the main database; reset right after, even if Insert
                    // throws, so user edits are tracked again.
                    try
                    {
                        idBlock = mainDb.Insert(Utils.Constants.VIEW_XREF , dbExt , true);
                    }
                    finally
                    {
                        _transienteEventsDesabled = false;
                    }

                    using (Transaction tr = mainDb.TransactionManager.StartTransaction( ))
                    {
                        // Opened for write because it is erased after the loop.
                        BlockTableRecord btrNested = (BlockTableRecord) tr.GetObject(idBlock , OpenMode.ForWrite);

                        foreach (ObjectId id in btrNested)
                        {
                            Entity ent = tr.GetObject(id , OpenMode.ForRead) as Entity;
                            if (ent == null)
                                continue;
                            // The clones keep the geometry after the block record is erased. The
                            // opened originals stay owned by the transaction.
                            lstEnt.Add(ent.Clone( ) as Entity);
                        }

                        // Erasing the definition and committing leaves no visible trace of the
                        // insert in the active drawing.
                        btrNested.Erase( );
                        btrNested.Dispose( );
                        tr.Commit( );
                    }
                }
            }
            return lstEnt;
        }

        /// <summary>
        /// Makes each non-resident entity a database object so it gains an ObjectId, then records
        /// every entity's id. The target block record comes from SpaceIdToZoom parsed as a
        /// hexadecimal handle; for example "1F" gives 31. When that handle does not resolve to a
        /// valid, unerased object, nothing is appended and no ids are recorded.
        /// </summary>
        public List<Entity> CreateOjectIds(List<Entity> lstEnt)
        {
            List<Entity> lstNew = new List<Entity>();

            MGDTransaction.Open((doc , ed , db , tr , addEntities) =>
            {
                long id = Convert.ToInt64(Parent.MdMarkCAD.SpaceIdToZoom, 16);
                Handle handle = new Handle(id);
                ObjectId blockRecordId = db.GetObjectId(true , handle , 0);

                if (blockRecordId.IsValid && !blockRecordId.IsErased && !blockRecordId.IsEffectivelyErased)
                {
                    BlockTableRecord graphicalSpace = tr.GetObject(blockRecordId , OpenMode.ForWrite , false , false) as BlockTableRecord;

                    foreach (Entity item in lstEnt)
                    {
                        if (!item.ObjectId.IsValid)
                        {
                            // The entity is appended, registered with the transaction, and then
                            // erased at once. It keeps its ObjectId but stays invisible in the
                            // drawing, while its transient copy remains on screen.
                            graphicalSpace.AppendEntity(item);
                            tr.AddNewlyCreatedDBObject(item , true);
                            item.Erase(true);
                        }
                        // Also runs for entities that were already resident, refreshing their
                        // stored ids.
                        LstObjTransiente[item] = item.Id;
                    }
                }
            } , null , true , true);
            return lstNew;
        }

        /// <summary>
        /// Erases every tracked entity that is resident and not yet erased. Clones with
        /// ObjectId.Null are skipped, and the dictionary is left unchanged.
        /// </summary>
        public void EreseAddingObj()
        {
            MGDTransaction.Open((doc , ed , db , tr , addEntities) =>
            {
                foreach (ObjectId id in LstObjTransiente.Values)
                {
                    if (id.IsValid && !id.IsErased)
                    {
                        Entity ent = tr.GetObject(id , OpenMode.ForWrite , false , false) as Entity;

                        if (ent != null)
                        {
                            ent.Erase(true);
                        }
                    }
                }
            } , null , true , true);
        }

        /// <summary>
        /// Raises _ShowObjects and queues NDShowObjects on the active document; the trailing space
        /// submits the command. The queued command runs only after this method returns and the
        /// editor is idle.
        /// </summary>
        public void UnereseAddingObj()
        {
            _ShowObjects = true;
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(string.Empty, false, true, false);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute("NDShowObjects ", false, false, false);
        }

#region Event trigger

        /// <summary>
        /// Only an entity of the active document's database whose id is tracked is redrawn.
        /// Matching is by ObjectId, so the event's entity need not be the stored key.
        /// </summary>
        public void ModifyObjInTransiente(Entity ent)
        {
            Database currentDb = Application.DocumentManager.MdiActiveDocument.Database;
            if (ent.Database == currentDb && this.LstObjTransiente.Values.Any(c => c == ent.ObjectId))
            {
                IntegerCollection intCol = new IntegerCollection( );
                TransientManager.CurrentTransientManager.UpdateTransient(ent , intCol);

                // Marks both the parent slide and this manager as changed.
                Parent.SlideParent.WasChanged = true;
                this.WasChanged = true;
            }
        }

        /// <summary>
        /// Handles appended and unerased entities of the active database. An untracked entity is
        /// recorded with its id and drawn as a short-term transient. In every case, the transient
        /// is then refreshed.
        /// </summary>
        public void AddObjInTransiente(Entity ent)
        {
            Database currentDb = Application.DocumentManager.MdiActiveDocument.Database;

            if (ent.Database == currentDb)
            {
                IntegerCollection intCol = new IntegerCollection( );

                // An entity already tracked under its valid id is only redrawn, not added again.
                if (!LstObjTransiente.Values.Any(c => c.IsValid && c == ent.ObjectId))
                {
                    LstObjTransiente.Add(ent , ent.ObjectId);
                    TransientManager.CurrentTransientManager.AddTransient(ent , TransientDrawingMode.DirectShortTerm , 0 , intCol);

                    Parent.SlideParent.WasChanged = true;
                    this.WasChanged = true;
                }

                TransientManager.CurrentTransientManager.UpdateTransient(ent , intCol);
            }
        }

        /// <summary>
        /// Handles erased entities. When the id is tracked, the entry keyed by ent is removed and
        /// its transient erased. Dictionary.Remove does nothing if ent is not the stored key, but
        /// the transient erase still runs.
        /// </summary>
        public void RemoveObjInTransiente(Entity ent)
        {
            Database currentDb = Application.DocumentManager.MdiActiveDocument.Database;

            if (ent.Database == currentDb)
            {
                IntegerCollection intCol = new IntegerCollection( );

                if (LstObjTransiente.Values.Any(c => c == ent.ObjectId))
                {
                    LstObjTransiente.Remove(ent);
                    TransientManager.CurrentTransientManager.EraseTransient(ent , intCol);

                    Parent.SlideParent.WasChanged = true;
                    this.WasChanged = true;
                }
                TransientManager.CurrentTransientManager.UpdateTransient(ent , intCol);
            }
        }

        #endregion
        #region Getters and Setters

        public VMContextCAD Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }

        public Dictionary<Entity , ObjectId> LstObjTransiente
        {
            get
            {
                return lstObjTransiente;
            }
            set
            {
                lstObjTransiente = value;
            }
        }

        public Hatch HatchBackground
        {
            get
            {
                return hatchBackground;
            }
            set
            {
                hatchBackground = value;
            }
        }

        public bool WasChanged
        {
            get
            {
                return wasChanged;
            }
            set
            {
                wasChanged = value;
            }
        }


        #endregion
        #region EventTrigger
        /// <summary>
        /// This event reports both erasure and unerasure. When e.Erased is true the entity leaves
        /// tracking; when it is false, as when an erase is undone, the entity is added back. Only
        /// entities owned by the working database's current space are handled.
        /// </summary>
        public void ObjectErased(object sender , ObjectErasedEventArgs e)
        {
            if (!_transienteEventsDesabled)
            {
                if (e.DBObject is Entity ent)
                {
                    if (ent != null)
                    {
                        if (ent.OwnerId == HostApplicationServices.WorkingDatabase.CurrentSpaceId)
                        {
                            if (e.Erased)
                            {
                                RemoveObjInTransiente(ent);
                            }
                            else
                            {
                                AddObjInTransiente(ent);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tracks new entities of the current space, except viewports.
        /// </summary>
        public void ObjectAppended(object sender , ObjectEventArgs e)
        {
            if (!_transienteEventsDesabled)
            {
                if (e.DBObject is Entity ent)
                {
                    if (ent != null)
                    {
                        if (ent.OwnerId == HostApplicationServices.WorkingDatabase.CurrentSpaceId)
                        {
                            if (!(ent is Autodesk.AutoCAD.DatabaseServices.Viewport))
                            {
                                AddObjInTransiente(ent);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Forwards modifications in the current space. ModifyObjInTransiente ignores ids that are
        /// not tracked.
        /// </summary>
        public void ObjectModified(object sender , ObjectEventArgs e)
        {
            if (!_transienteEventsDesabled)
            {
                if (e.DBObject is Entity ent)
                {
                    if (ent != null)
                    {
                        if (ent.OwnerId == HostApplicationServices.WorkingDatabase.CurrentSpaceId)
                        {
                            ModifyObjInTransiente(ent);
                        }
                    }
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Draws Ent through the WorldDraw context captured by the last world draw. SubWorldDraw stores
    /// that context and returns false, which asks for a viewport draw. SubViewportDraw then draws
    /// Ent only when a context has been captured and the viewport's ViewportId pointer is zero.
    /// SubSetAttributes reports RegenDraw.
    /// </summary>
    public class CustonTransient : Transient
    {
        Entity ent;
        WorldDraw wd;

        public CustonTransient(Entity ent)
        {
            Ent = ent;
        }

        public Entity Ent
        {
            get
            {
                return ent;
            }
            set
            {
                ent = value;
            }
        }

        protected override int SubSetAttributes(DrawableTraits traits)
        {
            return (int) DrawableAttributes.RegenDraw;
        }

        protected override void SubViewportDraw(ViewportDraw vd)
        {
            if (wd != null && vd.Viewport.ViewportId == System.IntPtr.Zero)
            {
                Ent.WorldDraw(wd);
            }
        }

        protected override bool SubWorldDraw(WorldDraw wd)
        {
            this.wd = wd;
            return false;
        }
    }
}
