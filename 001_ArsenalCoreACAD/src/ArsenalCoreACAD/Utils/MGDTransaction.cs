using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;
using Autodesk.AutoCAD.Windows;
using System;
using Arsenal.Core.Utils;
using Autodesk.AutoCAD.Colors;

namespace ArsenalCoreACAD.Utils
{
    /// <summary>
	/// Classe utilitária com métodos auxiliares para manipular objetos do desenho.
	/// </summary>
	public static class MGDTransaction
    {
        /// <summary>
        /// Abre uma transacao e executa uma acao
        /// </summary>
        /// <param name="action">Ex.: (doc, editor, db, trans, ret) => </param>
        public static ObjectIdCollection Open(Action<Document, Editor, Database, Transaction, Action<List<Entity>>> action, Database db = null, bool UseTopTransaction = true, bool LockDoc = false)
        {
            // Only the active document is read here, even when a different database is passed in;
            // the editor and document handed to the action always come from it.
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            var retObjs = new ObjectIdCollection();

            if (db is null)
                db = HostApplicationServices.WorkingDatabase;

            // An outer caller's top transaction is borrowed only when UseTopTransaction asks for
            // it; otherwise a transaction of this call's own is started, nested if need be.
            bool hasTopTransaction = db.TransactionManager.TopTransaction != null;
            if (UseTopTransaction)
                UseTopTransaction = hasTopTransaction;

            var trans = UseTopTransaction ? db.TransactionManager.TopTransaction : db.TransactionManager.StartTransaction();

            try
            {
                // Entities passed to this callback are appended to the current space and
                // registered with the transaction; their new ids are what Open returns. Null or
                // empty lists add nothing.
                Action<List<Entity>> retAction = entities =>
                {
                    if (entities is not null && entities.Count > 0)
                    {
                        BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                        // The current space is opened for write only when there is something to
                        // append.
                        BlockTableRecord btr = trans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;

                        foreach (Entity x in entities)
                        {
                            btr.AppendEntity(x);
                            trans.AddNewlyCreatedDBObject(x, true);
                            retObjs.Add(x.ObjectId);
                        }
                    }
                };
                // LockDoc is needed when the call comes from outside a command context, such as a
                // modeless window or event handler.
                if (LockDoc)
                    using (doc.LockDocument())
                        action(doc, ed, db, trans, retAction);
                else
                    action(doc, ed, db, trans, retAction);
                // A transaction begun here is committed only after the action returns; if the
                // action throws, the finally block disposes it without commit and the changes are
                // rolled back. A borrowed one is left to its owner.
                if (!UseTopTransaction)
                {
                    trans.Commit();
                }
            }
            finally
            {
                if (!UseTopTransaction)
                    trans?.Dispose();
            }
            return retObjs;
        }

        /// <summary>
        /// Remove da lista de Objectids
        /// </summary>
        public static void RemoveObjects(ObjectIdCollection objIdList, Database dbContext = null, bool clearObjIdColl = false)
        {
            // The document is always locked and an existing top transaction is reused if present.
            Open((doc, ed, db, trans, ret) =>
            {
                foreach (ObjectId item in objIdList)
                {
                    // Invalid or already erased ids are skipped, so the same collection can be
                    // passed twice without an error.
                    if (item.IsValid && !item.IsErased)
                    {
                        DBObject f = trans.GetObject(item, OpenMode.ForWrite);
                        f?.Erase(true);
                        f?.Dispose();
                    }
                }

                // Clearing happens inside the action, so it is skipped if an erase throws.
                if (clearObjIdColl)
                    objIdList.Clear();
            }
            , dbContext, true, true);
        }

        /// <summary>
        /// Procurar de handle de forma segura
        /// </summary>
        public static ObjectId GetObjectiIdFromHandle(long handle)
        {
            // Throws if the handle does not exist in the active drawing's database.
            return AcApp.DocumentManager.MdiActiveDocument.Database.GetObjectId
                (false, new Handle(Convert.ToInt64(handle)), 0);
        }
    }
}
