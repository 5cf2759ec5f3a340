/*
 * Defines the data model for objects placed on a slide canvas and stored as BSON: a base with
 * position, type and order, a box layer adding size, rotation and mirroring, concrete curve and
 * image objects, and a drawing style. The base constructors call the virtual Initialize, so
 * subclass defaults are set before the subclass constructor body runs. Cloning is layered: each
 * Clone(MDCanvasObj) override calls its base first, then copies its own fields onto the given
 * target. Image content lives in database file storage under the image's Id, not in the serialized
 * object.
 */
using dz;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows;
using Zennetro.Model;
using Zennetro.Service.ALiteDB;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Documents;
using LiteDB;
using Zennetro.Service;
using System.IO;

namespace Zennetro.Model
{
    public abstract class MDCanvasObj
    {
        private MDSlide parentSlide;
        private Point leftTopPt;
        private CanvasType canvasType;
        private double orderIndex;
        private double scale;

        /// <summary>
        /// Initialize runs here, before any derived constructor body, so overrides cannot rely on
        /// fields that a derived constructor sets.
        /// </summary>
        protected MDCanvasObj() { Initialize(); }
        protected MDCanvasObj(MDSlide parent)
        {
            ParentSlide = parent;
            Initialize();
        }

        public virtual void Initialize() { }

        /// <summary>
        /// The base returns null; MDCanvasCurve and MDCanvasImage override it to build a fresh
        /// instance of their own type.
        /// </summary>
        public virtual MDCanvasObj Clone(bool forEdition) { return null;  }
        /// <summary>
        /// Copies the fields kept at this level onto an existing target; Scale is not copied, so
        /// the target keeps its constructor value.
        /// </summary>
        public virtual void Clone(MDCanvasObj toBeCloned)
        {
            toBeCloned.LeftTopPt = LeftTopPt;
            toBeCloned.ParentSlide = ParentSlide;
            toBeCloned.CanvasType = CanvasType;
            toBeCloned.OrderIndex = this.OrderIndex;
        }


        /// <summary>
        /// BsonIgnore keeps the slide link out of the stored document, so a loaded object has no
        /// parent until one is assigned.
        /// </summary>
        [BsonIgnore]
        public virtual MDSlide ParentSlide { get => parentSlide; set => parentSlide = value; }
        public Point LeftTopPt { get => leftTopPt; set => leftTopPt = value; }
        public virtual CanvasType CanvasType { get => canvasType; set => canvasType = value; }
        public double OrderIndex { get => orderIndex; set => orderIndex = value; }
        [BsonIgnore]
        public double Scale { get => scale; set => scale = value; }




    }


    public abstract class MDCanvasBox : MDCanvasObj
    {
        private double width;
        private double height;
        private double rotation;
        private bool horizMirrored;
        private bool vertMirrored;

        protected MDCanvasBox() {}
        protected MDCanvasBox(MDSlide parent) : base(parent){ }

        /// <summary>
        /// The casts assume the target is an MDCanvasBox; any other MDCanvasObj makes the as-cast
        /// null and the first assignment throws.
        /// </summary>
        public override void Clone(MDCanvasObj toBeCloned)
        {
            base.Clone(toBeCloned);
            (toBeCloned as MDCanvasBox).Width = this.Width;
            (toBeCloned as MDCanvasBox).Height = this.Height;
            (toBeCloned as MDCanvasBox).Rotation = this.Rotation;
            (toBeCloned as MDCanvasBox).HorizMirrored = this.HorizMirrored;
            (toBeCloned as MDCanvasBox).VertMirrored = this.VertMirrored;
        }

        public double Width { get => width; set => width = value; }
        public double Height { get => height; set => height = value; }
        public double Rotation { get => rotation; set => rotation = value; }
        public bool HorizMirrored { get => horizMirrored; set => horizMirrored = value; }
        public bool VertMirrored { get => vertMirrored; set => vertMirrored = value; }
    }

    public class MDCanvasCurve : MDCanvasBox
    {
        private List<Point> points;
        private MDDrawingStyle style;
        private bool isClosed;
        private string textContent;

        public MDCanvasCurve() { }
       
        // Initialize
        public override void Initialize()
        {
            // This runs from the base constructor, so every curve starts with an empty point list
            // and a default style before its own constructor body runs.
            Points = new List<Point>();
            Width = 10000;
            Height = 10000;
            Style = new MDDrawingStyle();
        }

        public MDCanvasCurve(MDSlide parent, CanvasType canvasType) : base(parent)
        {
            // This class's Initialize does not set CanvasType, so a curve built with the
            // parameterless constructor keeps the enum default.
            CanvasType = canvasType;
        }

        // Clone Model
        public override void Clone(MDCanvasObj toBeCloned)
        {
            // Style gets its own copy and Points a new list; because Point is a value type, moving
            // a point in the clone leaves the original unchanged.
            base.Clone(toBeCloned);
            (toBeCloned as MDCanvasCurve).Style = Style.Clone();
            (toBeCloned as MDCanvasCurve).Points = Points.ToList();
            (toBeCloned as MDCanvasCurve).IsClosed = IsClosed;
            (toBeCloned as MDCanvasCurve).TextContent = TextContent;
        }

        /// <summary>
        /// The flag is not read here; a curve clone is a full copy through Clone(MDCanvasObj).
        /// </summary>
        public override MDCanvasObj Clone(bool forEdition)
        {
            var clone = new MDCanvasCurve(ParentSlide, CanvasType);
            Clone(clone);
            return clone;
        }

        public virtual List<Point> Points { get => points; set => points = value; }
        public virtual MDDrawingStyle Style { get => style; set => style = value; }
        public virtual bool IsClosed { get => isClosed; set => isClosed = value; }
        public virtual string TextContent { get => textContent; set => textContent = value; }
    }

    public class MDCanvasImage : MDCanvasBox
    {
        private BitmapImage img;
        private string selectedFile;
        private bool isBackgroundImg;
        private double opacity;
        private string id;
        public MDCanvasImage() { }

        // Initialize
        public override void Initialize()
        {
            // Each construction draws a new Guid, so a new image does not share storage with
            // another image until Clone copies the Id.
            CanvasType = CanvasType.Image;
            Width = 10000;
            Height = 10000;
            Id = Guid.NewGuid().ToString();
            Opacity = 100;
        }

        public MDCanvasImage(MDSlide parent) : base(parent) { }

        // Clone Model
        public override MDCanvasObj Clone(bool notCloneDbImage)
        {
            // The new instance already has its own Guid from Initialize. When notCloneDbImage is
            // true it takes this Id and refers to the same stored file; otherwise the file is
            // copied in storage under the new Id. Reading Img here may trigger the lazy load, and
            // the clone shares that bitmap instance.
            var clone = new MDCanvasImage(ParentSlide);
            base.Clone(clone);

            clone.img = Img;
            clone.IsBackgroundImg = IsBackgroundImg;
            clone.Opacity = Opacity;

            if (notCloneDbImage) { clone.Id = Id; } else { clone.CloneImageInDB(Id); }

            return clone;
        }

        public void CloneImageInDB(string idToBeCloned)
        {
            // Downloads the source image to a temp file named from this object's Id, uploads it
            // under that Id, then removes the temp file. DownloadFile returns true at once if a
            // file is already at that path, and that file is then the one uploaded.
            SelectedFile = Path.Combine(ParentSlide.Notebook.DBTempDir, FileName);
            CRUD.DownloadFile(ParentSlide.Notebook.DBTempConnection, fa.dy(), idToBeCloned, SelectedFile);
            AddFileDb();
            File.Delete(SelectedFile);
        }

        public void AddFileDb()
        {
            // AddFile replaces any entry already stored under this Id; if SelectedFile does not
            // exist it returns false and stores nothing.
            CRUD.AddFile(ParentSlide.Notebook.DBTempConnection, fa.dy(), Id, SelectedFile);
        }

        public void DeleteFileDb()
        {
            CRUD.DeleteFile(ParentSlide.Notebook.DBTempConnection, fa.dy(), Id);
        }

        [BsonIgnore]
        public string FileName { get => this.Id + fa.A(); }
        [BsonIgnore]
        public BitmapImage Img
        {
            get
            {
                // The image is loaded lazily, and only when the notebook's temp database file
                // exists. Any error is swallowed and img stays null, so the next read tries again.
                if (img == null)
                {
                    try
                    {
                        if (File.Exists(ParentSlide.Notebook.DBTempFilePath))
                            img = CRUD.GetImage(ParentSlide.Notebook.DBTempConnection, fa.dy(), Id);
                    }
                    catch { }
                }
                return img;
            }
            set => img = value;
        }

        public string SelectedFile { get => selectedFile; set => selectedFile = value; }

        public bool IsBackgroundImg { get => isBackgroundImg; set => isBackgroundImg = value; }

        public double Opacity { get => opacity; set => opacity = value; }

        public string Id { get => id; set => id = value; }
    }

    public class MDDrawingStyle
    {
        private bool showStroke;
        private string strokeColorCode;
        private double strokeOpacity;
        private double strokeThickness;
        private enStrockLine strokeLine;
        private bool showFill;
        private string fillColorCode;
        private double fillOpacity;
        private enTextFont textFont;
        private double textSize;
        /// <summary>
        /// CustomColors gets no default in the constructor and stays null until it is assigned.
        /// </summary>
        private int[] customColors;
        private bool wasChanged;

        public MDDrawingStyle()
        {
            ShowStroke = true;
            StrokeColorCode = "#FF73C5FF"; // Color.FromArgb(255, 115, 197, 255)
            StrokeOpacity = 100;
            StrokeThickness = 5;
            StrokeLine = enStrockLine.Solid;
            ShowFill = false;
            FillColorCode = "#FF73C5FF"; // Color.FromArgb(255, 115, 197, 255)
            FillOpacity = 50;
            TextFont = enTextFont.Arial;
            TextSize = 30;
        }

        public virtual bool ShowStroke { get => showStroke; set => showStroke = value; }
        public virtual string StrokeColorCode { get => strokeColorCode; set => strokeColorCode = value; }
        public virtual double StrokeOpacity { get => strokeOpacity; set => strokeOpacity = value; }
        public virtual double StrokeThickness { get => strokeThickness; set => strokeThickness = value; }
        public virtual enStrockLine StrokeLine { get => strokeLine; set => strokeLine = value; }
        public virtual bool ShowFill { get => showFill; set => showFill = value; }
        public virtual string FillColorCode { get => fillColorCode; set => fillColorCode = value; }
        public virtual double FillOpacity { get => fillOpacity; set => fillOpacity = value; }
        public virtual enTextFont TextFont { get => textFont; set => textFont = value; }
        public virtual double TextSize { get => textSize; set => textSize = value; }
        public int[] CustomColors { get => customColors; set => customColors = value; }
        [BsonIgnore]
        public bool WasChanged { get => wasChanged; set => wasChanged = value; }

        /// <summary>
        /// CustomColors is copied by reference, so the clone and the original share one array;
        /// every other field is a value type or a string.
        /// </summary>
        public MDDrawingStyle Clone()
        {
            return new MDDrawingStyle
            {
                ShowStroke = this.ShowStroke,
                StrokeColorCode = this.StrokeColorCode,
                StrokeOpacity = this.StrokeOpacity,
                StrokeThickness = this.StrokeThickness,
                StrokeLine = this.StrokeLine,
                ShowFill = this.ShowFill,
                FillColorCode = this.FillColorCode,
                FillOpacity = this.FillOpacity,
                TextFont = this.TextFont,
                TextSize = this.TextSize,
                WasChanged = this.WasChanged,
                CustomColors = this.CustomColors,
            };
        }
    }
}
