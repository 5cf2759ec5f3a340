/*
 * Gives an entity a line type and a line type scale and carries both through the record (DNA)
 * format. In memory the line type is a linetype table record ObjectId, but records store it by
 * name: SetByDNA looks the name up in the drawing's linetype table through the transaction
 * callback, and GetDNA reads the record's name back. Subclasses call base SetByDNA and
 * GetDNA(name), then add their own attributes.
 */
using Arsenal.Core.Utils;
using Arsenal.Utils.DNA;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using ArsenalCoreACAD.Geometrics;

using ArsenalCoreACAD.Utils;

namespace ArsenalCoreACAD.Geometrics
{
    #region ArseCurve
    public class ArseCurve : ArseEntity
    {
        public const string CONST_ATT_LINETYPE = "LineType";
        public const string CONST_ATT_LINETYPE_SCALE = "LineTypeScale";

        private ObjectId m_lineType;

        private double m_lineTypeScale;

        /// <summary>
        /// Creates an instance of the ArsenalCoreACAD.Geometrics.ArseCurve class.
        /// </summary>
        /// <param name="propertyId">Curve identifier.</param>
        public ArseCurve(string propertyId = null)
            : base(propertyId)
        {
        }

        public override void SetByDNA(DNACadData dna)
        {
            base.SetByDNA(dna);

            // An absent scale reads as 0.0, which callers such as the circle's GetDBObjects treat
            // as unset and do not assign.
            LineTypeScale = dna.GetAtt(CONST_ATT_LINETYPE_SCALE, 0.0);

            var lineTypeName = dna.GetAtt<string>(CONST_ATT_LINETYPE);
            // A null or empty name skips the lookup, so LineType keeps its current value.
            if (lineTypeName?.Length > 0)
            {
                MGDTransaction.Open((Document doc,
                       Editor editor,
                       Database db,
                       Transaction tr,
                       Action<List<Entity>> postAction) =>
               {
                   LinetypeTable linetypeTable = tr.GetObject(db.LinetypeTableId, OpenMode.ForRead) as LinetypeTable;
                   // A name that the current drawing's table lacks leaves LineType unchanged
                   // rather than failing.
                   if (linetypeTable.Has(lineTypeName))
                       LineType = linetypeTable[lineTypeName];
               });
            }
        }

        public override DNACadData GetDNA(string name)
        {
            var dna = base.GetDNA(name);
            dna.AddOrSetAtt(CONST_ATT_LINETYPE_SCALE, LineTypeScale);

            // An invalid id writes no name attribute, so reading the record later finds no name
            // and skips the lookup.
            if (LineType.IsValid)
            {
                MGDTransaction.Open((Document doc,
                      Editor editor,
                      Database db,
                      Transaction tr,
                      Action<List<Entity>> postAction) =>
                {
                    var line = tr.GetObject(LineType, OpenMode.ForRead) as LinetypeTableRecord;

                    // If the id does not open as a LinetypeTableRecord, no name is written.
                    if (line != null)
                        dna.AddOrSetAtt(CONST_ATT_LINETYPE, line.Name);
                });
            }

            return dna;
        }


        /// <summary>
        /// Gets and sets an Autodesk.AutoCAD.DatabaseServices.ObjectId of
        /// LinetypeTableRecord representing the line type of a curve.
        /// </summary>
        public ObjectId LineType { get { return m_lineType; } set { m_lineType = value; } }
        /// <summary>
        /// Gets and sets a double, the scale factor for linetype of a curve.
        /// </summary>
        public double LineTypeScale { get { return m_lineTypeScale; } set { m_lineTypeScale = value; } }


    }
    #endregion ArseCurve


}
