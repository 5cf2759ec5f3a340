/*
 * Slide of a note: a drawing context plus a list of canvas objects, linked back to its notebook
 * through Parent. The combined list is not stored itself. LiteDB sees the images and free-hand
 * curves through the two typed views, whose setters rebuild the combined list on load.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using LiteDB;
using System.Collections.Generic;

namespace Zennetro.Model
{
    public class MDSlide
    {
        public MDSlide()
        {
            Initialize();
        }
        public MDSlide(MDNote parent)
        {
            Parent = parent;
            Initialize();
        }
        public void Initialize()
        {
            LstCanvasObj = new List<MDCanvasObj>();
            LstCanvasObjRemoved = new List<MDCanvasObj>();
        }


        private MDContextBase _Context;
        public MDContextBase Context { get => _Context; set => _Context = value; }

        /// <summary>
        /// Deletion is delegated wholly to the context.
        /// </summary>
        public virtual void DeleteFromDb()
        {
            Context.DeleteFromDb();
        }

        [BsonIgnore]
        public MDNotebook Notebook
        {
            // Throws if Parent is unset, so a slide built with the parameterless constructor needs
            // Parent assigned before this is read.
            get
            {
                return Parent.Notebook;
            }
        }


        private MDNote _Parent;

        [BsonIgnore]
        public MDNote Parent
        {
            get => _Parent;
            set
            {
                _Parent = value;
            }
        }

        private List<MDCanvasObj> _LstCanvasObj;
        [BsonIgnore]
        public List<MDCanvasObj> LstCanvasObj { get => _LstCanvasObj; set => _LstCanvasObj = value; }
        private List<MDCanvasObj> _LstCanvasObjRemoved;
        [BsonIgnore]
        public List<MDCanvasObj> LstCanvasObjRemoved { get => _LstCanvasObjRemoved; set => _LstCanvasObjRemoved = value; }

        #region deep clone

        /// <summary>
        /// The copy keeps the same Parent until the caller reassigns it, as MDNote.Clone does. The
        /// context and every canvas object are cloned with the same forEdition flag, and the
        /// removed-objects list starts empty.
        /// </summary>
        public virtual MDSlide Clone(bool forEdition)
        {
            MDSlide slide = new MDSlide(Parent);
            slide.Height = Height;
            slide.Width = Width;
            slide.ThumbnailBase64 = ThumbnailBase64;
            MDContextBase context = Context.Clone(forEdition);
            context.SlideParent = slide;
            slide.Context = context;

            slide.LstCanvasObj = new List<MDCanvasObj>();
            foreach (MDCanvasObj item in LstCanvasObj)
            {
                slide.LstCanvasObj.Add(item.Clone(forEdition));
            }
            return slide;
        }
        #endregion


        #region For Serialization only
        private double _Width;
        public double Width { get => _Width; set => _Width = value; }

        private double _Height;
        public double Height { get => _Height; set => _Height = value; }
        /// <summary>
        /// The getter returns a new list each time, so adding to it does not change the slide. The
        /// setter drops every image and appends the given ones after the objects of other types.
        /// </summary>
        public List<MDCanvasImage> MdCanvasImages
        {
            get
            {
                List<MDCanvasImage> list = new List<MDCanvasImage>();
                foreach (var item in LstCanvasObj)
                {
                    if (item is MDCanvasImage)
                        list.Add((MDCanvasImage)item);
                }
                return list;
            }
            set
            {
                LstCanvasObj.RemoveAll(emt => emt is MDCanvasImage);
                LstCanvasObj.AddRange(value);
            }
        }
        /// <summary>
        /// Same scheme for curves: assigning replaces all MDCanvasCurve objects and appends the new
        /// ones at the end.
        /// </summary>
        public List<MDCanvasCurve> MdCanvasFreeLine
        {
            get
            {
                List<MDCanvasCurve> list = new List<MDCanvasCurve>();
                foreach (var item in LstCanvasObj)
                {
                    if (item is MDCanvasCurve)
                        list.Add((MDCanvasCurve)item);
                }
                return list;
            }
            set
            {
                LstCanvasObj.RemoveAll(emt => emt is MDCanvasCurve);
                LstCanvasObj.AddRange(value);
            }
        }
        private string _ThumbnailBase64;
        public string ThumbnailBase64 { get => _ThumbnailBase64; set => _ThumbnailBase64 = value; }
        #endregion
    }

}
