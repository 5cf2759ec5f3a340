/*
 * Note in a notebook tree, persisted through LiteDB, with optional audio and a slide of canvas
 * objects. In memory the tree lives in Children, but it is stored as ChildrenId, so after loading
 * AddChildrenRecursively rebuilds it and UpdateOrder writes the order back. Parent, Number,
 * GetNext and GetPrevius all search from Notebook.MdRoot, so Notebook must be set before they are
 * used. AllBackGround gathers the background images of every note whose slide shows the same
 * drawing space and file, rescaled into this slide's pixel frame.
 */
using Arsenal.Core.Utils;
using Autodesk.AutoCAD.ApplicationServices.Core;
using LiteDB;
using Microsoft.Win32;
using PdfSharp.Drawing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Zennetro.Service.ALiteDB;
using static Zennetro.Service.Controller;
using Zennetro.Service.Services;

namespace Zennetro.Model
{
    public class MDNote
    {
        private List<MDCanvasImage> _allBackGroundCache;
        [BsonIgnore]
        public List<MDCanvasImage> _allBackGround { get => _allBackGroundCache; set => _allBackGroundCache = value; }
        /// <summary>
        /// Built anew on each read. Pixels per model unit come from this slide's background size
        /// over its zoom window: an 800 px wide background over a window from X 0 to X 400 gives
        /// ratioX 2. Each matching note's background is cloned, offset by its top-left point minus
        /// this one's times the ratio, and sized by its own zoom window times the ratio. A note
        /// whose top-left lies 100 units further right lands at X 200. Y uses the negated ratio, so
        /// a higher model Y moves the image up on the canvas.
        /// </summary>
        [BsonIgnore]
        public List<MDCanvasImage> AllBackGround
        {
            get
            {
                List<MDCanvasImage> list = new List<MDCanvasImage>();

                if (Slide == null)
                    return list;

                var notes = Notebook.MdRoot.GetAllNotes(includHinself: false);

                MDContextCAD thisContext = Slide.Context as MDContextCAD;
                MDCanvasImage thisBackGround = Slide.LstCanvasObj.FirstOrDefault(emt =>
                    emt is MDCanvasImage && (emt as MDCanvasImage).IsBackgroundImg) as MDCanvasImage;
                double thisWidthModel = thisContext.SecondPointToZoom.X - thisContext.FirstPointToZoom.X;
                double thisHeigthModel = thisContext.SecondPointToZoom.Y - thisContext.FirstPointToZoom.Y;

                double ratioX = thisBackGround.Width / thisWidthModel;
                double ratioY = thisBackGround.Height / thisHeigthModel * 1.0001;

                // Iterating a copy lets non-matching notes be removed from the original list.
                // Notes without a slide are dropped, and this note itself can remain because it
                // shares its own space and file.
                foreach (MDNote note in notes.ToList())
                {
                    if (note.Slide != null)
                    {
                        var context = note.Slide.Context as MDContextCAD;
                        if (context.SpaceIdToZoom == thisContext.SpaceIdToZoom &&
                            context.AbsoluteFilePath == thisContext.AbsoluteFilePath)
                        {
                            continue; //ok read the next
                        }
                    }
                    notes.Remove(note);
                }
                //now get all print able objects

                foreach (MDNote mdnote in notes)
                {
                    var context = mdnote.Slide.Context as MDContextCAD;
                    foreach (MDCanvasObj mdCanvasObj in mdnote.Slide.LstCanvasObj)
                    {
                        if (mdCanvasObj is MDCanvasImage image &&
                            image.IsBackgroundImg)
                        {
                            MDCanvasImage imageCertified = image.Clone(true) as MDCanvasImage;
                            imageCertified.IsBackgroundImg = false;

                            double modelWidth = context.SecondPointToZoom.X - context.FirstPointToZoom.X;
                            double modelHeight = context.SecondPointToZoom.Y - context.FirstPointToZoom.Y;
                            double scale = 1;
                            double scaleY = 1;
                            double deltaX = 1;
                            double deltaY = 1;

                            double NewLocDeltaX = (context.TopLeftPoint.X - thisContext.TopLeftPoint.X) * ratioX * deltaX;
                            double NewLocDeltaY = (context.TopLeftPoint.Y - thisContext.TopLeftPoint.Y) * -ratioY * deltaY;
                            //converte model scale to a comparison
                            System.Windows.Point pt = new System.Windows.Point(NewLocDeltaX , NewLocDeltaY);

                            imageCertified.LeftTopPt = pt;
                            modelWidth *= ratioX;
                            modelHeight *= ratioY;

                            imageCertified.Width = modelWidth * scale;
                            imageCertified.Height = modelHeight * scaleY;
                            list.Add(imageCertified);
                        }
                    }
                }

                // Tallest first, so larger images come before smaller ones in the returned order.
                list = list.OrderByDescending(emt=>emt.Height).ToList();
                return list;
            }
        }

        private MDNotebook _Notebook;
        [BsonIgnore]
        public MDNotebook Notebook
        {
            get => _Notebook;
            set
            {
                _Notebook = value;
            }
        }
        [BsonIgnore]
        public MDNote Parent
        {
            // Linear scan of the whole tree for the note whose Children holds this one; the root,
            // and any note not in the tree, gets null.
            get
            {
                return Notebook.MdRoot.GetAllNotes(true).FirstOrDefault(emt =>
                    emt.Children.Contains(this));

            }
        }


        private List<MDNote> _Children;
        [BsonIgnore]
        public List<MDNote> Children { get => _Children; set => _Children = value; }
        private List<Guid> _ChildrenId;
        public List<Guid> ChildrenId { get => _ChildrenId; set => _ChildrenId = value; }
        #region constructor

        public MDNote()
        {
            //this constructor is used by litedb and drag n drop
            Initialize();
        }
        /// <summary>
        /// Unlike the parameterless form, this stamps LastChange and the current user and registers
        /// that user with the notebook, so Notebook must be non-null.
        /// </summary>
        public MDNote(MDNotebook notebook)
        {
            //this constructor is used app's code
            Notebook = notebook;
            Initialize();
            LastChange = DateTime.Now;
            UserIdAppStore = SettingsLocal.CurrentUser.UserIdAppStore;
            Notebook.AddUserInDB();
        }
        /// <summary>
        /// Every call gives a new Guid, so calling it on an existing note changes its identity and
        /// empties its child lists.
        /// </summary>
        public void Initialize()
        {
            Children = new List<MDNote>();
            ChildrenId = new List<Guid>();
            Id = Guid.NewGuid();
            IsExpanded = true;
        }

        /// <summary>
        /// Attaches children in ChildrenId order from the candidate pool. Each found note is
        /// removed from the pool so it is attached only once, and ids with no matching candidate
        /// are skipped.
        /// </summary>
        public void AddChildrenRecursively(List<MDNote> canditates)
        {
            foreach (Guid item in ChildrenId)
            {
                var child = canditates.FirstOrDefault(emt => emt.Id == item);
                if (child != null)
                {
                    Children.Add(child);
                    canditates.Remove(child);
                    child.AddChildrenRecursively(canditates);
                }
            }
        }
        #endregion

        #region litedb
        public void SaveDB()
        {
            CRUD.UpdateObject(this, Notebook.DBTempConnection, MDBTables.TableMDNote);
        }
        /// <summary>
        /// Removes the audio file and the slide data first, then the note record; children are not
        /// touched here.
        /// </summary>
        public void DeleteNoteFromDB()
        {
            if (MAud != null)
                MAud.DeleteFileDb();
            if (Slide != null)
                Slide.DeleteFromDb();
            CRUD.DeleteObject<MDNote>(Notebook.DBTempConnection, MDBTables.TableMDNote, Id);
        }
        #endregion

        /// <summary>
        /// The copy goes through the notebook constructor, so it gets a new Id, the current user
        /// and the present time. Children are not copied, and the cloned slide is re-parented to
        /// the copy before the record is inserted.
        /// </summary>
        public MDNote Clone()
        {
            MDNote note = new MDNote(Notebook);
            note.Text = Text;
            note.Title = Title;
            note.IsExpanded = IsExpanded;

            if (MAud != null)
                note.MAud = MAud.Clone(note);
            if (Slide != null)
            {
                note.Slide = Slide.Clone(false);
                note.Slide.Parent = note;
            }
            CRUD.AddObject(note, Notebook.DBTempConnection, MDBTables.TableMDNote);
            return note;
        }
        /// <summary>
        /// Rewrites ChildrenId to match the current Children order. The root has no Parent and is
        /// saved as part of the notebook record; other notes save their own record.
        /// </summary>
        public void UpdateOrder()
        {
            ChildrenId.Clear();
            Children.ForEach(note => ChildrenId.Add(note.Id));

            if (Parent == null)
                CRUD.UpdateObject<MDNotebook>(Notebook, Notebook.DBTempConnection, MDBTables.TableMDNotebook);
            else
                CRUD.UpdateObject(this, Notebook.DBTempConnection, MDBTables.TableMDNote);
        }

        /// <summary>
        /// Depth-first, parent before its children: for a root with children A (holding A1) and B,
        /// the result is A, A1, B.
        /// </summary>
        public List<MDNote> GetAllNotes(bool includHinself)
        {
            var list = new List<MDNote>();
            if (includHinself)
                list.Add(this);

            foreach (MDNote item in Children)
            {
                list.Add(item);
                list.AddRange(item.GetAllNotes(false));
            }
            return list;
        }

        /// <summary>
        /// Next note in that same pre-order: the first child when allowed, else the following
        /// sibling, else the parent's following sibling, searched with children excluded. With
        /// A(A1) and B, the note after A1 is B, and the last note gets null.
        /// </summary>
        public MDNote GetNext(bool considerChildrem)
        {
            if (considerChildrem && Children.Count > 0)
                return Children.First();

            if (Parent != null)
            {
                var note = Parent.Children.ToList().Next(this, false);
                if (note != null)
                    return note;
                else
                    return Parent.GetNext(false);
            }
            return null;
        }

        /// <summary>
        /// Inverse of GetNext: the deepest last descendant of the preceding sibling, or the parent
        /// when this is the first child; the root gets null.
        /// </summary>
        public MDNote GetPrevius()
        {
            if (Parent != null)
            {
                var note = Parent.Children.ToList().Previous(this, false);
                if (note != null)
                    return note.GetLastNote();
                else
                    return Parent;
            }
            return null;
        }

        public MDNote GetLastNote()
        {
            MDNote internalNote = this;
            var last = Children.LastOrDefault();
            if (last != null)
                internalNote = last.GetLastNote();
            return internalNote;
        }
        [BsonIgnore]
        public string Number
        {
            get
            {
                // Outline label built from 1-based sibling positions. The root yields an empty
                // string, so its second child is "2" and that child's first child is "2.1".
                if (Parent != null && Parent.Children.Contains(this))
                {
                    var level = "";
                    if (Parent != null && !string.IsNullOrWhiteSpace(Parent.Number))
                        level = Parent.Number + ".";
                    level += (Parent.Children.IndexOf(this) + 1).ToString();
                    return level;
                }
                else
                    return "";
            }
        }

        private Guid _Id;
        public Guid Id { get => _Id; set => _Id = value; }


        private MDAudio _MAud;
        public MDAudio MAud { get => _MAud; set => _MAud = value; }

        private string _Text;
        public string Text { get => _Text; set => _Text = value; }


        private string _Title = "Title";

        public string Title { get => _Title; set => _Title = value; }

        private MDSlide _Slide;
        public MDSlide Slide { get => _Slide; set => _Slide = value; }

        private string _UserIdAppStore;
        public string UserIdAppStore { get => _UserIdAppStore; set => _UserIdAppStore = value; }
        private MDUser _User;
        [BsonIgnore]
        public MDUser User
        {
            // Looked up once from the notebook by UserIdAppStore and cached; setting it to null
            // makes the next read look it up again.
            get
            {
                if (_User == null)
                    _User = Notebook.GetUser(UserIdAppStore);
                return _User;
            }
            set
            {
                _User = value;
            }
        }
        private DateTime _LastChange;
        public DateTime LastChange { get => _LastChange; set => _LastChange = value; }

        private bool _IsExpanded;
        public bool IsExpanded { get => _IsExpanded; set => _IsExpanded = value; }
    }
}
