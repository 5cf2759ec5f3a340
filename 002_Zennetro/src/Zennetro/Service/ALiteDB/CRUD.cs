/*
 * Static helpers around LiteDB. File storage calls upload, delete, download, test and read stored
 * files by string id, and collection calls insert, update, delete and read typed documents. Every
 * method opens its own LiteDatabase from the given connection string and disposes it before
 * returning, so no handle is held between calls. Most methods catch exceptions, show a message box
 * with the error text, and return false or null; GetObject, GetOrAddObject and GetObjectCollection
 * let exceptions reach the caller.
 */
using dz;
using System;
using Microsoft.Win32;
using static Zennetro.Service.Controller;
using System.Windows.Controls;
using System.Windows;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Documents;
using System.Linq;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using System.Windows.Ink;
using System.Windows.Forms;
using System.IO;
using LiteDB;
using Application = System.Windows.Application;
using Window = System.Windows.Window;
using DataObject = System.Windows.DataObject;
using DragDropEffects = System.Windows.DragDropEffects;
using DragEventArgs = System.Windows.DragEventArgs;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace Zennetro.Service.ALiteDB
{
    public static class CRUD
    {
        // ADD FILE
        public static bool AddFile(string dbConnection, string table, string id, string filePath)
        {
            if (System.IO.File.Exists(filePath))
            {
                try
                {
                    using (var db = new LiteDatabase(dbConnection))
                    {
                        // Every storage call in this class passes the same second argument, so all
                        // of them address the same file storage for a given table.
                        var storage = db.GetStorage<string>(table, fa.cU());
                        // delete if exists
                        if (storage.FindById(id) != null)
                        {
                            // An entry already stored under this id is deleted and the database
                            // rebuilt before the upload, so AddFile acts as a replace; Rebuild
                            // rewrites the database file to reclaim the freed space.
                            storage.Delete(id);
                            db.Rebuild();
                        }
                        storage.Upload(id, filePath);
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    // The message text is a per-method prefix followed by ex.Message; every method
                    // passes the same caption argument.
                    System.Windows.Forms.MessageBox.Show(fa.cu() + ex.Message, fa.cN(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }
            }
            else
            {
                // A missing source file returns false without opening the database and without
                // showing a message.
                return false;
            }
        }

        // DELETE FILE
        public static bool DeleteFile(string dbConnection, string table, string id)
        {
            try
            {
                using (var db = new LiteDatabase(dbConnection))
                {
                    var storage = db.GetStorage<string>(table, fa.cU());
                    // Deleting an id that is not stored is not an error, and the method still
                    // returns true.
                    if (storage.FindById(id) != null)
                    {
                        storage.Delete(id);
                        db.Rebuild();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(fa.cV() + ex.Message, fa.cN(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
        }

        // DOWNLOAD FILE
        public static bool DownloadFile(string dbConnection, string table, string id, string filePath)
        {
            // If the target file already exists it is kept and true is returned without reading
            // the database; for example, a second download to the same path does nothing.
            if (System.IO.File.Exists(filePath)) { return true; }

            try
            {
                using (var db = new LiteDatabase(dbConnection))
                {
                    var storage = db.GetStorage<string>(table, fa.cU());
                    var file = storage.FindById(id);
                    if (file != null)
                    {
                        // Overwrite is requested, but this line is reached only when the path did
                        // not exist at the check above.
                        file.SaveAs(filePath, true);

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(fa.cv() + ex.Message, fa.cN(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
        }

        //--------------------------------------------------------------------------------------------------------------------------
        // Add a object in table of database
        public static bool AddObject<T>(T item, string dbConnection, string table)
        {
            try
            {
                using (var db = new LiteDatabase(dbConnection))
                {
                    var col = db.GetCollection<T>(table);
                    // Insert throws when a document with the same id already exists; the catch
                    // then shows the error and returns false.
                    col.Insert(item);
                    return true;
                }

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(fa.cW() + ex.Message, fa.cN(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

        }

        // Update a object in table of database
        public static bool UpdateObject<T>(T item, string dbConnection, string table)
        {
            try
            {
                using (var db = new LiteDatabase(dbConnection))
                {
                    var col = db.GetCollection<T>(table);
                    // Unlike the two methods below, this returns LiteDB's result, which is false
                    // when no document with the item's id exists.
                    return col.Update(item);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(fa.cw() + ex.Message, fa.cN(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
        }

        // Update items in table of database
        public static bool UpdateItems<T>(T items, string dbConnection, string table)
        {
            try
            {
                using (var db = new LiteDatabase(dbConnection))
                {
                    var col = db.GetCollection<T>(table);
                    // The update result is discarded, so true is returned even when no document
                    // matched.
                    col.Update(items);
                    return true;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(fa.cX() + ex.Message, fa.cN(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
        }

        public static bool UpdateCollection<T>(T item, string dbConnection, string table)
        {
            try
            {
                using (var db = new LiteDatabase(dbConnection))
                {
                    var col = db.GetCollection<T>(table);
                    // As in UpdateItems, true here only means no exception was thrown, not that a
                    // document changed.
                    col.Update(item);
                    return true;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(fa.cx() + ex.Message, fa.cN(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
        }


        // Delete a object in table of database
        public static bool DeleteObject<T>(string dbConnection, string table, Guid id)
        {
            try
            {
                using (var db = new LiteDatabase(dbConnection))
                {
                    var col = db.GetCollection<T>(table);
                    // The Guid converts implicitly to a BsonValue; deleting an absent id still
                    // returns true.
                    col.Delete(id);
                    return true;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(fa.cY() + ex.Message, fa.cN(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

        }

        // Get a object in table of database
        public static T GetObject<T>(string dbConnection, string table, int id)
        {
            // There is no catch here, so connection or mapping errors reach the caller. A missing
            // id yields default(T), which is null for reference types.
            using (var db = new LiteDatabase(dbConnection))
            {
                var col = db.GetCollection<T>(table);
                var item = col.FindById(id);
                if (item == null) { return default; }

                return item;
            }
        }

        public static T GetOrAddObject<T>(string dbConnection, string table, int id, T addIfNotFound)
        {
            using (var db = new LiteDatabase(dbConnection))
            {
                var col = db.GetCollection<T>(table);
                var item = col.FindById(id);
                if (item == null)
                {
                    // When nothing is found, the supplied fallback is inserted and returned as is,
                    // within the same open database.
                    col.Insert(addIfNotFound);
                    item = addIfNotFound;
                }

                return item;
            }
        }

        // Check if a object exists in table of database
        public static bool ObjectExist<T>(string dbConnection, string table, Guid Id)
        {
            // Errors are shown and reported as false, so a caller sees a failure the same way as a
            // missing document.
            try
            {
                using (var db = new LiteDatabase(dbConnection))
                {
                    var col = db.GetCollection<T>(table);
                    var item = col.FindById(Id);
                    if (item != null)
                        return true;
                    else
                        return false;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(fa.cy() + ex.Message, fa.cN(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
        }

        /// <summary>
        /// Only checks that an entry with this id exists in file storage; an error is shown and
        /// reported as absent.
        /// </summary>
        public static bool FileExist(string dbConnection, string table, string Id)
        {
            try
            {
                using (var db = new LiteDatabase(dbConnection))
                {
                    var storage = db.GetStorage<string>(table, fa.cU());
                    var file = storage.FindById(Id);
                    if (file != null)
                        return true;
                    else
                        return false;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(fa.cZ() + ex.Message, fa.cN(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
        }

        // Get a file if exist in database
        public static BitmapImage GetImage(string dbConnection, string table, string Id)
        {
            try
            {
                using (var db = new LiteDatabase(dbConnection))
                {
                    var storage = db.GetStorage<string>(table, fa.cU());
                    var file = storage.FindById(Id);
                    // Null is returned both when the id is missing and when the stored MIME type
                    // does not begin with the prefix from fa.DA().
                    if (file == null) { return null; }

                    Regex regex = new Regex(fa.cz());
                    if (file.MimeType.StartsWith(fa.DA())) //todos os tipos de imagem
                    {
                        using (var stream = file.OpenRead())
                        {
                            // The stored bytes are copied into a MemoryStream because the storage
                            // stream and the database are disposed on return. OnLoad makes EndInit
                            // read all the data at once, and Freeze lets other threads use the
                            // bitmap.
                            MemoryStream ms = new MemoryStream();
                            stream.CopyTo(ms);
                            ms.Seek(0, SeekOrigin.Begin);
                            //solução para problema do caho "denied" na imagem quando ela está em um servidor de rede
                            BitmapImage image = new BitmapImage();
                            image.BeginInit();
                            image.StreamSource = ms;
                            image.CacheOption = BitmapCacheOption.OnLoad;
                            image.EndInit();
                            image.Freeze();
                            return image;
                        }
                    }
                }

                return null;

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(fa.Da() + ex.Message, fa.cN(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }
        }

        // Get a object collection in table of database
        public static IEnumerable GetObjectCollection<T>(string dbConnection, string table)
        {
            using (var db = new LiteDatabase(dbConnection))
            {
                var col = db.GetCollection<T>(table);
                // ToList reads the results while the database is still open. FindAll is lazy, so
                // returning its result directly would enumerate it only after disposal.
                var collection = col.FindAll().ToList();
                if (collection == null) { return new List<T>(); }
                return collection;
            }
        }
    }
}
