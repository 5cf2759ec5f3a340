/*
 * Context pointing at a region of an AutoCAD drawing: it records the drawing path, the layout to
 * show and two corner points, and keeps selected entities as a separate DWG block file. That file
 * sits in the notebook's temporary folder under the name BlcokId. AddInDb mirrors it into the
 * Blocks table of the temporary database, DeleteFromDb removes it, and Clone duplicates it.
 * SaveBlockFile writes the file from a list of entity ids, and GetSlideScript turns the stored
 * layout and corners into an AutoLISP string for the note.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices.Core;
using ArsenalCoreACAD.Utils;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Zennetro.Service;
using Zennetro.Service.ALiteDB;
using System.IO;
using Autodesk.AutoCAD.Geometry;
using System.Globalization;
using Autodesk.AutoCAD.ApplicationServices;
using LiteDB;
using ObjectId = Autodesk.AutoCAD.DatabaseServices.ObjectId;

namespace Zennetro.Model
{
    public class MDContextCAD : MDContextBase
    {

        public string SpaceIdToZoom { get; set; }
        public string SpaceNameToZoom { get; set; }
        public Point FirstPointToZoom { get; set; }
        public Point SecondPointToZoom { get; set; }
        public virtual Point AnkLeftTopCadPt { get; set;}
        public virtual double AnkHeight { get; set;}
        public bool CADAddingMode { get; set; }

        public MDContextCAD()
        {

        }
        /// <summary>
        /// With SetCurDoc, the active document supplies AbsoluteFilePath, which goes through the
        /// base setter's token replacement.
        /// </summary>
        public MDContextCAD(MDSlide slideParent, bool SetCurDoc) : base(slideParent)
        {
            if (SetCurDoc)
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                // Si le document actif n'est pas un fichier + de modification non sauvegardé, on utilise le fichier d'origine
                if (File.Exists(doc.Name))
                    AbsoluteFilePath = doc.Name;
                else
                    AbsoluteFilePath = doc.Database.Filename;
            }
        }

        /// <summary>
        /// Runs only outside desktop mode. Inside a document lock and a transaction, it records the
        /// current layout's name and its block table record handle as text.
        /// </summary>
        public void SetLayout()
        {
            if (!Controller.IsDesktop)
            {
                Document Doc = Application.DocumentManager.MdiActiveDocument;
                Database Db = Doc.Database;
                using (Doc.LockDocument())
                {
                    using (Transaction t = Db.TransactionManager.StartTransaction())
                    {
                        string cur = Autodesk.AutoCAD.DatabaseServices.LayoutManager.Current.CurrentLayout;
                        Autodesk.AutoCAD.DatabaseServices.Layout lo = (Autodesk.AutoCAD.DatabaseServices.Layout)t.GetObject(Autodesk.AutoCAD.DatabaseServices.LayoutManager.Current.GetLayoutId(cur), OpenMode.ForRead);
                        SpaceIdToZoom = lo.BlockTableRecordId.Handle.ToString();
                        SpaceNameToZoom = lo.LayoutName;
                    }
                }
            }
        }

        public void AddInDb()
        {
            // Uploads the local block file under the key BlcokId, so SaveBlockFile must have
            // written FileBlockPath first.
            CRUD.AddFile(NoteParent.Notebook.DBTempConnection, MDNotebook.BlocksTable, BlcokId, FileBlockPath);
        }

        public override void DeleteFromDb()
        {
            CRUD.DeleteFile(NoteParent.Notebook.DBTempConnection, MDNotebook.BlocksTable, BlcokId);
            if(File.Exists(FileBlockPath))
                File.Delete(FileBlockPath);
        }

        /// <summary>
        /// For edition, the copy keeps this Id, so it shares the same block file and table entry.
        /// Otherwise the constructor's new Id gives a new BlcokId. The block is then downloaded to
        /// the copy's path and stored again under that key, making an independent copy.
        /// </summary>
        public override MDContextBase Clone(bool forEdition)
        {
            MDContextCAD obj = new MDContextCAD(SlideParent, false);

            Clone(obj);

            if (forEdition)
            {
                obj.Id = Id;
            }
            else
            {
                CRUD.DownloadFile(NoteParent.Notebook.DBTempConnection, MDNotebook.BlocksTable, BlcokId, obj.FileBlockPath);
                CRUD.AddFile(NoteParent.Notebook.DBTempConnection, MDNotebook.BlocksTable, obj.BlcokId, obj.FileBlockPath);
            }

            obj.SpaceIdToZoom = SpaceIdToZoom;
            obj.SpaceNameToZoom = SpaceNameToZoom;
            obj.FirstPointToZoom = FirstPointToZoom;
            obj.SecondPointToZoom = SecondPointToZoom;
            obj.AnkLeftTopCadPt = AnkLeftTopCadPt;
            obj.AnkHeight = AnkHeight;
            obj.CADAddingMode = CADAddingMode;

            return obj;
        }

        public void SaveBlockFile(List<ObjectId> entToPersist)
        {
            // Any previous block file is removed before SaveAs writes a fresh one.
            if (File.Exists(FileBlockPath))
                File.Delete(FileBlockPath);

            MGDTransaction.Open(
            (doc, editor, db, trans, callback) =>
            {
                ObjectIdCollection oic = new ObjectIdCollection();
                List<Entity> entities = new List<Entity>();
                foreach (ObjectId entId in entToPersist)
                {
                    // Ids belonging to another database are skipped, since Wblock copies only from
                    // db.
                    if (entId.Database == db)
                    {
                        // If the entity is deleted, we need to close it in order to write it into the block dwg file (or it would throw an exception)
                        if (entId.IsValid && entId.IsErased)
                        {
                            Entity ent = trans.GetObject(entId, OpenMode.ForWrite, true) as Entity;
                            if (ent != null)
                            {
                                ent.Erase(false);
                                entities.Add(ent);
                            }
                        }
                        oic.Add(entId);
                    }
                }

                using (Database dbToSave = new Database())
                {
                    // Copies the collected entities into the new database with Point3d.Origin as
                    // base point, replacing duplicate records. The result is saved at
                    // FileBlockPath in the current DWG format.
                    db.Wblock(dbToSave, oic, Point3d.Origin, DuplicateRecordCloning.Replace);
                    dbToSave.SaveAs(FileBlockPath, DwgVersion.Current);
                }

                // Post change management for deleted objects - we open them again in order to put them back to in DB undeleted
                foreach (Entity ent in entities)
                {
                    if (ent.Id.IsValid && !ent.IsErased)
                    {
                        Entity ent2 = trans.GetObject(ent.Id, OpenMode.ForWrite, false) as Entity;
                        if (ent2 != null)
                        {
                            ent2.Erase(true);
                        }
                    }
                }

            }, null, true, true
            );
        }

        public string GetSlideScript()
        {
            // Switches ctab to the saved layout, or to Model, then runs XCLIP with both corners,
            // option P and the note number, ending with a carriage return. en-US formatting gives
            // a dot decimal separator that cannot clash with the comma between X and Y. For
            // example, corners (10.5, 2) and (30, 40) with no layout, for note 3, give (setvar
            // "ctab" "Model")(command "XCLIP" (list 10.5,2) (list 30,40) P "3").
            string script =
                (SpaceNameToZoom != null ? ("(setvar \"ctab\" \"" + SpaceNameToZoom + "\")") : ("(setvar \"ctab\" \"" + "Model" + "\")")) +
                "(command \"XCLIP\" (list " + 
                FirstPointToZoom.X.ToString(new CultureInfo("en-US")) + "," + 
                 FirstPointToZoom.Y.ToString(new CultureInfo("en-US")) + ") (list " +
                  SecondPointToZoom.X.ToString(new CultureInfo("en-US")) + "," +
                 SecondPointToZoom.Y.ToString(new CultureInfo("en-US")) + ") P \"" + this.NoteParent.Number + "\")\r";

            return script;
        }

        public override string ContextType
        {
            get
            {
                return "CAD";
            }
        }

        [BsonIgnore]
        public Point TopLeftPoint { get {
                // Treats FirstPointToZoom as the lower-left corner and SecondPointToZoom as the
                // upper-right one, with Y increasing upward. For example, (0,0) and (10,5) give
                // (0,5) here and (10,0) for BottomRightPoint.
                return new Point(FirstPointToZoom.X, SecondPointToZoom.Y);
            } }
        [BsonIgnore]
        public Point BottomRightPoint
        {
            get
            {
                return new Point(SecondPointToZoom.X, FirstPointToZoom.Y );
            }
        }
        [BsonIgnore]
        public string BlcokId { get
            {
                // Serves both as the block's file name in the temp folder and as its key in the
                // Blocks table.
                return Id.ToString() + ".dwg";
            }
        }
        [BsonIgnore]
        public string FileBlockPath { get {
                return Path.Combine(NoteParent.Notebook.DBTempDir, BlcokId);
            } }
    }
}
