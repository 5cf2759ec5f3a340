/*
 * Root of a notebook, holding the tree of notes under MdRoot, the users known to the notebook, and
 * paths derived from the saved file and from a temporary working copy. Each instance gets a new
 * TempID, so its temporary database, block files and lock file sit in their own folder under the
 * application temp folder. User records and avatar images are written to that temporary database.
 * The table-name constants name the collections that contexts and users store into.
 */
using Arsenal.Core.Utils;
using LiteDB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Zennetro.Service;
using Zennetro.Service.ALiteDB;
using Zennetro.Service.Services;

namespace Zennetro.Model
{
    public class MDNotebook
    {
        //Columns
        public const string TableProperties = "Properties";
        public const string TableNotes = "Notes";
        public const string TableFileLinks = "FileLinks";
        public const string ImagesTable = "Images";
        public const string PrintTable = "Print";
        public const string AudioTable = "Audio";
        public const string BlocksTable = "Blocks";
        public const string ObjectsTable = "Objects";
        public const string DocTable = "Documents";

        //Properties
        public int Id { get; set; } = 1;
        public enNoteType NoteType { get; set; }
        public string UserAdminID { get; set; }
        public MDNote MdRoot { get; set; }

        [BsonIgnore]
        public string DBTempConnection { get {
                // Points to the temporary .nodb copy rather than to DBFilePath; every write in
                // this class goes through it.
                return Controller.DBConnection(DBTempFilePath);  } }
        [BsonIgnore]
        public string Name { get { return Path.GetFileNameWithoutExtension(DBFilePath); } }
        [BsonIgnore]
        public string DBFilePath { get; set; }
        /// <summary>
        /// A blank DBFilePath marks a notebook that has never been saved to a file.
        /// </summary>
        [BsonIgnore]
        public bool NotSaved { get { return string.IsNullOrWhiteSpace(DBFilePath); } }
        [BsonIgnore]
        public Guid TempID { get; set; }
        [BsonIgnore]
        public string DBTempDir { get { return Path.Combine(Controller.FolderAppDataTemp, TempID.ToString()); } }
        [BsonIgnore]
        public string DBTempFilePath { get {  return Path.Combine(DBTempDir, TempID.ToString()+ ".nodb"); } }
        [BsonIgnore]
        public string DBTempLockFilePath { get { return Path.Combine(DBTempDir, "telnotix.lock"); } }
        [BsonIgnore]
        public Dictionary<string, bool> LinkedDWGs { get; set; }
        [BsonIgnore]
        public List<MDUser> ListUsersInDb { get; set; }

        public MDNotebook(string dbFilePath)
        {
            ListUsersInDb = new List<MDUser>();
            MdRoot = new MDNote();
            // Back-reference from the root note to this notebook.
            MdRoot.Notebook = this;
            DBFilePath =  dbFilePath;
            TempID = Guid.NewGuid();
            LinkedDWGs = new Dictionary<string, bool>();
        }

        public void CheckCurrentUser()
        {
            // Replaces the stored record that has the same app-store id with the live
            // Controller.UserCurrent object, which ends up last in the list. Nothing changes if
            // the current user is absent.
            MDUser user = ListUsersInDb.Where(u => u.UserIdAppStore == Controller.UserCurrent.UserIdAppStore).FirstOrDefault();
            if (user != null)
            {
                ListUsersInDb.Remove(user);
                ListUsersInDb.Add(Controller.UserCurrent);
            }
        }

        public bool CreateUpdateDB()
        {
            CRUD.AddObject(this, DBTempConnection, MDBTables.TableMDNotebook);
            return true;
        }

        /// <summary>
        /// Avatar is loaded lazily from the temporary database, then a generic image is used when
        /// none is stored. Returns null when no user in the notebook has the id.
        /// </summary>
        public MDUser GetUser(string id)
        {
            MDUser user = ListUsersInDb.Where(u => u.UserIdAppStore == id).FirstOrDefault();
            if (user == null)
                return null;
            if (user.AvatarImage == null)
            {
                user.AvatarImage = CRUD.GetImage(DBTempConnection, MDUser.UserImagesTable, user.Id.ToString());
            }
            if(user.AvatarImage == null)
            {
                user.AvatarImage = GenericUtils.GetImageFromRD("UnknownUser", 128, null);
            }

            return user;
        }

        public void AddUserInDB()
        {
            // A user not yet listed is added both to the list and to the user table of the
            // temporary database.
            if (!ListUsersInDb.Any(b => b.UserIdAppStore == Controller.SettingsLocal.CurrentUser.UserIdAppStore))
            {
                ListUsersInDb.Add(Controller.SettingsLocal.CurrentUser);
                CRUD.AddObject(Controller.SettingsLocal.CurrentUser, DBTempConnection, MDUser.UserTable);

                if (Controller.SettingsLocal.CurrentUser.AvatarImage != null)
                {
                    // The avatar moves from the settings database to the temporary one through an
                    // intermediate PNG in DBTempDir, which is deleted once uploaded.
                    string filename = Path.Combine(DBTempDir, Controller.SettingsLocal.CurrentUser.Id.ToString() + ".png");
                    CRUD.DownloadFile(Controller.DBSettConnection, MDUser.UserImagesTable, Controller.SettingsLocal.CurrentUser.Id.ToString(), filename);
                    CRUD.AddFile(DBTempConnection, MDUser.UserImagesTable, Controller.SettingsLocal.CurrentUser.Id.ToString(), filename);
                    File.Delete(filename);
                }
            }
        }
    }
}
