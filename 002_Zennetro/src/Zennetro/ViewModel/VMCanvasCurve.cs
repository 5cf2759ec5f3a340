/*
 * Wraps a curve model (polygon, rectangle, circle, arrow, freehand, text or image frame) as a
 * bindable shape whose geometry, colors and text come from its stored points and style. While
 * drawing, points go into Points; FinalizeCanvasObj then shifts them into a local box sized to
 * include the stroke. Afterwards Width, Height and StrokeThickness keep the points and arrowheads
 * in step. Animation is driven by AnimatedStageIterator: AnimatedPoints densifies the outline,
 * AnimatedStageTotal counts the stages, and PoinstToBinding, IsClosed, ShowFill, the radii and
 * Text reveal the shape up to the current stage, with each setter raising the notifications its
 * dependents need.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Arsenal.Core.Utils;
using Microsoft.Win32;
using Zennetro.Model;
using Zennetro.Service;
using Brushes = System.Windows.Media.Brushes;
using Point = System.Windows.Point;


namespace Zennetro.ViewModel
{
    public class VMCanvasCurve : VMCanvasBox
    {
        #region Vars

        /// <summary>
        /// Image this curve stands in for; FillOpacity reads and writes through it when the canvas
        /// type is Image, so it has to be set for such curves.
        /// </summary>
        VMCanvasImage _imgHosting;

        #endregion Vars

        public VMCanvasCurve(MDCanvasCurve model, VMSlide parentSlide) : base (model, parentSlide) { }

        public override VMCanvasObj Clone()
        {
            // Passes true to the model's Clone and keeps the same parent slide; _imgHosting is not
            // copied to the new object.
            return new VMCanvasCurve(Model.Clone(true) as MDCanvasCurve, ParentSlide);
        }

        #region Methods

        // aumenta os pontos para renderizar
        private static List<Point> CropPoints(List<Point> points, double chunkSize, double min)
        {
            // Walks each segment and emits `chunks` evenly spaced points starting at its first
            // point, then shrinks chunkSize by 0.8 per segment, never below min. E.g. a 30-long
            // segment at size 6 gives points at 0, 6, 12, 18, 24, and the next segment uses 4.8. A
            // segment shorter than the current size gives zero chunks and adds nothing. An empty
            // list stays empty, and a single point comes back alone.
            var list = new List<Point>();
            if (points.Count > 0)
            {
                for (int i = 0; i < points.Count - 1; i++)
                {
                    Point p1 = points[i];
                    Point p2 = points[i + 1];

                    // Truncates, so a 17-long segment at size 6 gives 2 chunks and the points are
                    // spread 8.5 apart, not 6.
                    int chunks = (int)(GetDistance(p1, p2) / chunkSize);

                    double dx = (p2.X - p1.X) / chunks;
                    double dy = (p2.Y - p1.Y) / chunks;

                    for (int j = 0; j < chunks; j++)
                    {
                        double newX = p1.X + (j * dx);
                        double newY = p1.Y + (j * dy);
                        list.Add(new Point(newX, newY));
                    }
                    const double reduction = 0.8;
                    chunkSize = Math.Max(min, chunkSize * reduction);
                }
                // The last input point is added here because each inner loop stops before its
                // segment's end point.
                list.Add(points[points.Count - 1]);
            }
            return list;
        }

        /// <summary>
        /// Euclidean distance between the two points.
        /// </summary>
        static double GetDistance(Point point1, Point point2)
        {
            var dx = point2.X - point1.X;
            var dy = point2.Y - point1.Y;
            return Math.Sqrt((dx * dx) + (dy * dy));
        }

        #endregion Methods


        #region Props

        public override void FinalizeCanvasObj()
        {
            // Per-type cleanup runs before the bounds are measured; polygons drop their last
            // point, and freehand and image curves need nothing.
            switch (Model.CanvasType)
            {
                case Zennetro.Model.CanvasType.Poligon:
                    Points.RemoveAt(Points.Count - 1);
                    break;
                case Zennetro.Model.CanvasType.Rectangle:
                case Zennetro.Model.CanvasType.Circle:
                case Zennetro.Model.CanvasType.Arrow:
                case Zennetro.Model.CanvasType.Text:
                    // If the pointer never moved (first and last points equal), the slide is fed a
                    // mouse move 30 units right and down of that point before the bounds below are
                    // measured.
                    if (Points.First() == Points.Last())
                        ParentSlide.MouseMove(new Point(Points.Last().X + 30, Points.Last().Y + 30));
                    break;
                case Zennetro.Model.CanvasType.FreeHand:
                    break;
                case Zennetro.Model.CanvasType.Image:
                    break;
            }

            // desenha e arruma os tamanhos dos contornos
            Point maxPt = new Point(Points.Max(p => p.X), Points.Max(p => p.Y));
            // Bounds are padded by half the stroke on each side so the whole stroke fits the box.
            // E.g. points (10,20) and (50,60) at thickness 4 give Left 8, Top 18, local points
            // (2,2) and (42,42), and Width and Height 44.
            Point minPt = new Point(Points.Min(p => p.X), Points.Min(p => p.Y));
            double left = minPt.X - (StrokeThickness / 2);
            double top = minPt.Y - (StrokeThickness / 2);
            var finalPts = new List<Point>();
            foreach (Point point in Points)
            {
                finalPts.Add(new Point(point.X - left, point.Y - top));
            }
            // From here on, points are relative to Left/Top. Width and Height are assigned while
            // IsBeingDrawed is still set, so when it was set their setters skip rescaling these
            // points; an arrow still rebuilds its outline.
            Points = finalPts;
            Left = left;
            Top = top;
            Width = maxPt.X - minPt.X + StrokeThickness;
            Height = maxPt.Y - minPt.Y + StrokeThickness;

            // Clears the drawing state on both the object and the slide, and registers the object
            // in MoveThumb's list, which IsContext checks.
            IsBeingDrawed = false;
            ParentSlide.ObjBeengDrawed = null;
            DiagramDesigner.MoveThumb.objCanvasToSelectWhenBorned.Add(this);
            FirePropertyChanged(nameof(IsEditMode));
            FirePropertyChanged(nameof(Points));
            // Setting false then true raises IsFocused twice, so listeners see a change even if
            // the object was already focused.
            IsFocused = false;
            IsFocused = true;
            DiagramDesigner.DesignerItemDecorator.preventDrawAreaFocus = true;

            // reseta os dados do dlgDrawStyle
            if (Controller._dlgDrawingStyle != null && Controller._dlgDrawingStyle.IsLoaded)
                Controller._dlgDrawingStyle.DataContext = Controller._vmCurrentStyle;
        }

        /// <summary>
        /// Builds the 12-point arrow outline from tail pt1 to tip pt2. p0 lies on the shaft
        /// 3×StrokeThickness back from the tip, and p1 and p2 lie half that distance from p0 along
        /// the two perpendiculars. E.g. at thickness 2 with tail (0,0) and tip (100,0), p0 is
        /// (94,0) and the barbs are 3 units off the shaft. Index 0 is the tail and index 3 the tip,
        /// which is why the setters rebuild with Points.First() and Points[3].
        /// </summary>
        public List<Point> ArrowPts(Point pt1, Point pt2)
        {
            // desenha a seta
            Point firstPt = pt1;
            double factor = StrokeThickness * 3;

            Vector v = firstPt - pt2;
            // Normalizing before scaling makes the head size depend only on stroke thickness, not
            // on the arrow's length.
            v.Normalize();
            v *= factor;

            Point p0 = pt2 + v;

            Vector v1 = v.PerpendicularClockwise();
            v1.Normalize();
            v1 *= factor / 2;
            Point p1 = p0 + v1;

            Vector v2 = v.PerpendicularCounterClockwise();
            v2.Normalize();
            v2 *= factor / 2;
            Point p2 = p0 + v2;

            // The tip and barbs repeat, so the list traces the shaft and then the head several
            // times; AnimatedPoints and PoinstToBinding read these exact indexes 0 to 11.
            return new List<Point>() { firstPt, p0, p1, pt2, p2, p1, pt2, p2, p1, pt2, p2, p0 };
        }

        /// <summary>
        /// Returns a copy of Points prepared for stepwise reveal; the stored Points are never
        /// modified. Stroked polygons (if closed) and rectangles get their first point appended and
        /// are densified through CropPoints. An arrow has its shaft (indexes 0–1) densified with a
        /// minimum spacing of 1 and its ten head points appended unchanged. Other types come back
        /// as a plain copy.
        /// </summary>
        public List<Point> AnimatedPoints()
        {
            var animatedPoints = new List<Point>(Points);
            switch (Model.CanvasType)
            {
                case Zennetro.Model.CanvasType.Poligon:
                    if (animatedPoints.Count > 1 && ShowStroke)
                    {
                        if (Model.IsClosed)
                            animatedPoints.Add(animatedPoints.First());
                        animatedPoints = CropPoints(animatedPoints, 6, 2);
                    }
                    break;
                case Zennetro.Model.CanvasType.Rectangle:
                    if (animatedPoints.Count > 3 && ShowStroke)
                    {
                        // Rectangles always close back to their first point; polygons close only
                        // when the model is closed.
                        animatedPoints.Add(animatedPoints.First());
                        animatedPoints = CropPoints(animatedPoints, 6, 2);
                    }
                    break;
                case Zennetro.Model.CanvasType.Arrow:
                    // Reads indexes 2 to 11, the head layout built by ArrowPts.
                    if (animatedPoints.Count > 5)
                    {
                        animatedPoints = CropPoints(new List<Point>() { Points[0], Points[1] }, 6, 1);
                        animatedPoints.Add(Points[2]);
                        animatedPoints.Add(Points[3]);
                        animatedPoints.Add(Points[4]);
                        animatedPoints.Add(Points[5]);
                        animatedPoints.Add(Points[6]);
                        animatedPoints.Add(Points[7]);
                        animatedPoints.Add(Points[8]);
                        animatedPoints.Add(Points[9]);
                        animatedPoints.Add(Points[10]);
                        animatedPoints.Add(Points[11]);
                    }
                    break;
                case Zennetro.Model.CanvasType.FreeHand:
                    break;
                case Zennetro.Model.CanvasType.Text:
                    break;
                case Zennetro.Model.CanvasType.Image:
                    break;
            }
            return animatedPoints;
        }

        #endregion Props

        public new MDCanvasCurve Model { get => base.Model as MDCanvasCurve; set => base.Model = value; }

        /// <summary>
        /// Number of reveal steps. For a circle it is half the distance between its first two
        /// points (a 100-unit span gives 50); for text, one step per character; otherwise the
        /// length of AnimatedPoints, so densifying the outline adds steps.
        /// </summary>
        public override int AnimatedStageTotal
        {
            get
            {
                switch (Model.CanvasType)
                {
                    case Zennetro.Model.CanvasType.Circle:
                        if (Points.Count > 1)
                            return (int)(Extensions.GetDistance(Points[0], Points[1]) / 2);
                        else
                            return AnimatedPoints().Count;
                    case Zennetro.Model.CanvasType.Text:
                        return Model.TextContent != null ? Model.TextContent.Length : 0;
                    default:
                        return AnimatedPoints().Count;
                }
            }
        }

        /// <summary>
        /// Each step re-announces every property whose value depends on progress, so the view
        /// redraws the partial outline, fill, radii and text.
        /// </summary>
        public override int AnimatedStageIterator
        {
            get => animatedStageIterator;
            set
            {
                animatedStageIterator = value;
                FirePropertyChanged(nameof(IsClosed)); // parar o animated preenchimento
                FirePropertyChanged(nameof(PoinstToBinding)); // atualiza a view
                FirePropertyChanged(nameof(RadiusX));
                FirePropertyChanged(nameof(RadiusY));
                FirePropertyChanged(nameof(Text));
                FirePropertyChanged(nameof(FillColor));
                FirePropertyChanged(nameof(StrokeColor));
            }
        }

        // pontos q desenham a curva
        public List<Point> Points { get => Model.Points; set { Model.Points = value; FirePropertyChanged(nameof(Points)); FirePropertyChanged(nameof(PoinstToBinding)); } }

        /// <summary>
        /// The shown points as path markup: "M x,y L x,y ...", ending in " Z" when the shape is closed.
        /// </summary>
        public string StrGeoMetry
        {
            get
            {
                // Invariant culture keeps the decimal separator a dot in every locale, since the
                // comma separates X from Y.
                var pts = PoinstToBinding.Select(p => p.X.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + p.Y.ToString(System.Globalization.CultureInfo.InvariantCulture)).ToList();
                // Empty when nothing is revealed yet; e.g. points (0,0) and (10,5) give "M0,0
                // L10,5".
                return pts.Count == 0 ? "" : "M" + string.Join(" L", pts) + (IsClosed ? " Z" : "");
            }
        }

        /// <summary>
        /// The points currently visible: the first AnimatedStageIterator entries of AnimatedPoints
        /// while animating, or of Points otherwise. With the iterator at its total, everything
        /// shows.
        /// </summary>
        public PointCollection PoinstToBinding
        {
            get
            {
                var pointCollection = new PointCollection();
                var pts = IsAnimating ? AnimatedPoints() : Points;
                for (int i = 0; i < pts.Count; i++)
                {
                    if (i >= AnimatedStageIterator)
                        break;
                    Point p = pts[i];

                    pointCollection.Add(p);
                }

                // se estiver desenhando uma seta
                if (Model.CanvasType == Zennetro.Model.CanvasType.Arrow && IsAnimating && pointCollection.Count > 0)
                {
                    // While the shaft is still growing (fewer points shown than all but the last
                    // nine), the ten head points are appended, shifted by the offset from p0
                    // (Points[1]) to the last shown shaft point, so the head rides at the shaft's
                    // end. Once that is reached, the stored outline is shown as is. E.g. last
                    // shown (40,0) and p0 (94,0) shift the head by (-54,0).
                    if (pointCollection.Count < pts.Count - 9)
                    {
                        // corrigir a ponta quando variar de tamanho
                        var distanceX = pointCollection.Last().X - Points[1].X;
                        var distanceY = pointCollection.Last().Y - Points[1].Y;
                        pointCollection.Add(new Point(Points[2].X + distanceX, Points[2].Y + distanceY));
                        pointCollection.Add(new Point(Points[3].X + distanceX, Points[3].Y + distanceY));
                        pointCollection.Add(new Point(Points[4].X + distanceX, Points[4].Y + distanceY));
                        pointCollection.Add(new Point(Points[5].X + distanceX, Points[5].Y + distanceY));
                        pointCollection.Add(new Point(Points[6].X + distanceX, Points[6].Y + distanceY));
                        pointCollection.Add(new Point(Points[7].X + distanceX, Points[7].Y + distanceY));
                        pointCollection.Add(new Point(Points[8].X + distanceX, Points[8].Y + distanceY));
                        pointCollection.Add(new Point(Points[9].X + distanceX, Points[9].Y + distanceY));
                        pointCollection.Add(new Point(Points[10].X + distanceX, Points[10].Y + distanceY));
                        pointCollection.Add(new Point(Points[11].X + distanceX, Points[11].Y + distanceY));
                    }
                    else
                        pointCollection = new PointCollection(Points);
                }

                return pointCollection;
            }
        }

        /// <summary>
        /// An arrow is filled with the stroke color and stroke opacity. Other shapes use the fill
        /// color only when ShowFill and IsClosed are both true, which is never before the reveal
        /// finishes; otherwise the fill is transparent. Opacities are stored as percentages, so 50
        /// becomes 0.5.
        /// </summary>
        public Brush FillColor
        {
            get
            {
                if (Model.CanvasType == Zennetro.Model.CanvasType.Arrow)
                {
                    var freshColor = (SolidColorBrush)new BrushConverter().ConvertFromString(Model.Style.StrokeColorCode);
                    freshColor.Opacity = Model.Style.StrokeOpacity / 100;
                    return freshColor;
                }
                else if (ShowFill && IsClosed)
                {
                    var freshColor = (SolidColorBrush)new BrushConverter().ConvertFromString(Model.Style.FillColorCode);
                    freshColor.Opacity = Model.Style.FillOpacity / 100;
                    return freshColor;
                }
                else
                    return Brushes.Transparent;
            }
            set
            {
                // The value is cast to SolidColorBrush, and its color is stored as the string code
                // that the getter converts back.
                var newColor = (SolidColorBrush)value;
                Model.Style.FillColorCode = newColor.Color.ToString();
                FirePropertyChanged(nameof(FillColor));
                FirePropertyChanged(nameof(FillColor));
            }
        }

        /// <summary>
        /// Fill is hidden while an animation is unfinished, or when the iterator is 0 and nothing
        /// is animating. After that an arrow always fills, and other shapes follow the style.
        /// </summary>
        public bool ShowFill
        {
            get
            {
                if (AnimatedStageIterator < AnimatedStageTotal && (IsAnimating || AnimatedStageIterator == 0))
                    return false;
                if (Model.CanvasType == Zennetro.Model.CanvasType.Arrow)
                    return true;
                else
                    return Model.Style.ShowFill;
            }
            set
            {
                Model.Style.ShowFill = value;
                FirePropertyChanged(nameof(ShowFill));
                FirePropertyChanged(nameof(FillColor));
            }
        }

        /// <summary>
        /// Arrows report their stroke opacity and image curves their hosted image's opacity. The
        /// setter still writes the style's fill opacity for every type and also forwards the value
        /// to the image.
        /// </summary>
        public double FillOpacity
        {
            get
            {
                if (Model.CanvasType == Zennetro.Model.CanvasType.Arrow)
                    return Model.Style.StrokeOpacity;
                else if (Model.CanvasType == Zennetro.Model.CanvasType.Image)
                    return ImgHosting.FillOpacity;
                else
                    return Model.Style.FillOpacity;
            }
            set
            {
                Model.Style.FillOpacity = value;
                FirePropertyChanged(nameof(FillOpacity));
                FirePropertyChanged(nameof(FillColor));
                if (Model.CanvasType == Zennetro.Model.CanvasType.Image)
                    ImgHosting.FillOpacity = value;
            }
        }

        /// <summary>
        /// Transparent when the stroke is hidden, including at iterator 0.
        /// </summary>
        public Brush StrokeColor
        {
            get
            {
                if (!ShowStroke)
                    return Brushes.Transparent;
                var freshColor = (SolidColorBrush)new BrushConverter().ConvertFromString(Model.Style.StrokeColorCode);
                freshColor.Opacity = Model.Style.StrokeOpacity / 100;
                return freshColor;
            }
            set
            {
                var newColor = (SolidColorBrush)value;
                Model.Style.StrokeColorCode = newColor.Color.ToString();
                FirePropertyChanged(nameof(StrokeColor));
                FirePropertyChanged(nameof(StrokeColor));
                // An arrow's fill copies the stroke color, so it is re-announced as well.
                if (Model.CanvasType == Zennetro.Model.CanvasType.Arrow)
                    FirePropertyChanged(nameof(FillColor));
            }
        }

        public double StrokeOpacity
        {
            get { return Model.Style.StrokeOpacity; }
            set { Model.Style.StrokeOpacity = value; FirePropertyChanged(nameof(StrokeOpacity)); FirePropertyChanged(nameof(StrokeColor));
                if (Model.CanvasType == Zennetro.Model.CanvasType.Arrow)
                    FirePropertyChanged(nameof(FillColor));
            }
        }

        /// <summary>
        /// On an arrow, changing the thickness rebuilds the outline from its tail and tip, because
        /// the head size is 3× the thickness.
        /// </summary>
        public double StrokeThickness 
        { 
            get { return Model.Style.StrokeThickness; } 
            set { 
                Model.Style.StrokeThickness = value; 
                FirePropertyChanged(nameof(StrokeThickness));
                if (Model.CanvasType == Zennetro.Model.CanvasType.Arrow)
                    Points = ArrowPts(Points.First(), Points[3]);
            } 
        }

        public enStrockLine StrokeLine { get { return Model.Style.StrokeLine; } set { Model.Style.StrokeLine = value; FirePropertyChanged(nameof(StrokeLine)); FirePropertyChanged(nameof(StrokeLineToBinding)); } }

        /// <summary>
        /// Dash pattern for the view. WPF scales these lengths by the stroke thickness, so dashes
        /// of 3 at thickness 2 are 6 units long. Null means a solid line.
        /// </summary>
        public DoubleCollection StrokeLineToBinding
        {
            get
            {
                switch (Model.Style.StrokeLine)
                {
                    case enStrockLine.Solid:
                        return null;
                    case enStrockLine.Dashes:
                        return new DoubleCollection() { 3, 3 };
                    case enStrockLine.Dotted:
                        return new DoubleCollection() { .01, 1.8 };
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Iterator 0 means nothing is revealed yet, so the stroke is hidden whatever the style
        /// says.
        /// </summary>
        public bool ShowStroke
        {
            get
            {
                if (AnimatedStageIterator == 0) // so não tem contorno
                    return false;
                return Model.Style.ShowStroke;
            }
            set
            {
                Model.Style.ShowStroke = value;
                FirePropertyChanged(nameof(ShowStroke));
                FirePropertyChanged(nameof(StrokeColor));
                if (Model.CanvasType == Zennetro.Model.CanvasType.Arrow)
                    FirePropertyChanged(nameof(ShowFill));
            }
        }

        /// <summary>
        /// Switching animation on or off changes which points and fill are shown, so those
        /// dependents are re-announced.
        /// </summary>
        public override bool IsAnimating
        {
            get => base.IsAnimating;
            set
            {
                base.IsAnimating = value;
                FirePropertyChanged(nameof(AnimatedPoints));
                FirePropertyChanged(nameof(FillColor)); // preenchimento
            }
        }

        /// <summary>
        /// Reports open until the reveal finishes, so the fill stays off mid-animation; a finished
        /// circle is always closed.
        /// </summary>
        public bool IsClosed
        {
            get
            {
                if (AnimatedStageIterator < AnimatedStageTotal && (IsAnimating || AnimatedStageIterator == 0))
                    return false;
                return Model.CanvasType == Zennetro.Model.CanvasType.Circle || Model.IsClosed;
            }
            set { Model.IsClosed = value; FirePropertyChanged(nameof(AnimatedPoints)); FirePropertyChanged(nameof(FillColor)); }
        }

        /// <summary>
        /// When not being drawn, scales every point's X by new width over old width before storing
        /// it; e.g. going from 100 to 150 moves x 40 to 60. An arrow's outline is then rebuilt from
        /// its tail and tip so its head keeps the thickness-based size.
        /// </summary>
        public override double Width
        {
            get { return base.Width; }
            set
            {
                if (!IsBeingDrawed)
                {
                    double resize = value / Width;
                    var newPts = new List<Point>();
                    Model.Points.ForEach(p => newPts.Add(new Point(p.X * resize, p.Y)));
                    Points = newPts;
                }
                base.Width = value;
                if (Model.CanvasType == Zennetro.Model.CanvasType.Arrow)
                    Points = ArrowPts(Points.First(), Points[3]);
            }
        }

        /// <summary>
        /// Same as Width, but scales Y by new height over old height.
        /// </summary>
        public override double Height
        {
            get { return base.Height; }
            set
            {
                if (!IsBeingDrawed)
                {
                    double resize = value / Height;
                    var newPts = new List<Point>();
                    Model.Points.ForEach(p => newPts.Add(new Point(p.X, p.Y * resize)));
                    Points = newPts;
                }
                base.Height = value;
                if (Model.CanvasType == Zennetro.Model.CanvasType.Arrow)
                    Points = ArrowPts(Points.First(), Points[3]);
            }
        }

        /// <summary>
        /// Half the X distance from point 1 to point 2, grown with animation progress. It needs at
        /// least 5 points and a non-zero iterator, otherwise it is 0. E.g. points 1 and 2 at x 10
        /// and 50, halfway through: 20 × 0.5 = 10.
        /// </summary>
        public double RadiusX
        {
            get
            {     
                double progress = 1;
                if (IsAnimating)
                    progress = animatedStageIterator / (double)AnimatedStageTotal;
                if (Points.Count >= 5 && AnimatedStageIterator > 0)
                {
                    var distance = Points[2].X - Points[1].X;                  
                    return distance / 2 * progress;
                }
                else
                    return 0;                    
            }
        }

        /// <summary>
        /// Likewise, half the Y distance from point 3 to point 2, scaled by progress.
        /// </summary>
        public double RadiusY
        {
            get
            {
                double progress = 1;
                if (IsAnimating)
                    progress = animatedStageIterator / (double)AnimatedStageTotal;
                if (Points.Count >= 5 && AnimatedStageIterator > 0)
                {
                    var distance = Points[2].Y - Points[3].Y;               
                    return distance / 2 * progress;
                }
                else
                    return 0;
            }
        }

        /// <summary>
        /// Reveals a prefix in proportion to progress; with 10 characters, total 10 and iterator 4,
        /// the first 4 characters show. Math.Min keeps the length within the text if the iterator
        /// exceeds the total.
        /// </summary>
        public string Text
        {
            get
            {
                if (string.IsNullOrEmpty(Model.TextContent))
                    return string.Empty;
                double progress = 1;
                if (IsAnimating)
                    progress = animatedStageIterator / (double)AnimatedStageTotal;
                int length = Model.TextContent != null ? Model.TextContent.Length : 0;
                length = Math.Min(length, (int)(length * progress));
                return Model.TextContent.Substring(0, length);
            }
            set { Model.TextContent = value; FirePropertyChanged(nameof(Text)); }
        }

        public double TextSize { get { return Model.Style.TextSize; } set { Model.Style.TextSize = value; FirePropertyChanged(nameof(TextSize)); } }

        public enTextFont TextFont { get { return Model.Style.TextFont; } set { Model.Style.TextFont = value; FirePropertyChanged(nameof(TextFont)); FirePropertyChanged(nameof(TextFontToBinding)); } }

        /// <summary>
        /// Font family named by the description of the TextFont enum value.
        /// </summary>
        public System.Windows.Media.FontFamily TextFontToBinding => new System.Windows.Media.FontFamily(TextFont.GetDescription());

        public VMCanvasImage ImgHosting { get => _imgHosting; set => _imgHosting = value; }

    }
}
