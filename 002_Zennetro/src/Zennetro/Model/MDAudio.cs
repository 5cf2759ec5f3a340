/*
 * Records audio for a note, converts it, and keeps the result in the notebook's temporary database
 * file storage under the parent note's id. Both file paths come from NoteParent's notebook temp
 * directory and id, so NoteParent must be set before any path, recording or database call; the
 * parameterless constructor leaves it null. The expected order is Record, then StopRecord, then
 * AddFileDb to store the converted file.
 */
using dz;
using Zennetro.Model;
using LiteDB;
using System.IO;
using Zennetro.Service;
using Zennetro.Service.NAudio;
using Zennetro.Service.ALiteDB;

namespace Zennetro.Model
{
    public class MDAudio
    {
        string time;
        MDNote noteParent;
        Recorder rec;

        public MDAudio() { }
        public MDAudio(MDNote mdNoteParent) { NoteParent = mdNoteParent; }

        // Put MP3 file in database
        public void AddFileDb()
        {
            CRUD.AddFile(NoteParent.Notebook.DBTempConnection, fa.aL(), NoteParent.Id.ToString(), FilePathMP3);
        }

        // Delete file and release to database
        public void DeleteFileDb()
        {
            CRUD.DeleteFile(NoteParent.Notebook.DBTempConnection, fa.aL(), NoteParent.Id.ToString());
            // The stored entry is removed first; a failure while deleting the local converted file
            // is swallowed.
            try
            {
                if (File.Exists(FilePathMP3)) { File.Delete(FilePathMP3); }
            }
            catch { }
        }

        public MDAudio Clone(MDNote newParetn)
        {
            var AClone = new MDAudio(newParetn);
            AClone.Time = this.Time;
            AClone.Rec = this.Rec;

            // The original's stored audio is downloaded to a temp path named after the new
            // parent's id and uploaded under that id, so each note has its own stored copy, while
            // the Recorder reference is shared.
            var path = Controller.FolderAppDataTemp + AClone.NoteParent.Id.ToString() + fa.DD();
            CRUD.DownloadFile(NoteParent.Notebook.DBTempConnection, fa.aL(), this.NoteParent.Id.ToString(), path);
            CRUD.AddFile(NoteParent.Notebook.DBTempConnection, fa.aL(), AClone.NoteParent.Id.ToString(), path);

            return AClone;
        }


        // Start audio record
        public void Record()
        {
            Rec.StartRecording(FilePathWMA);
        }

        public void StopRecord()
        {
            Rec.StopRecord();
            Recorder.ConvertToMP3(FilePathWMA, FilePathMP3);
        }

        public string Time { get => time; set => time = value; }
        [BsonIgnore]
        public MDNote NoteParent { get => noteParent; set => noteParent = value; }
        [BsonIgnore]
        public string FilePathMP3 { get => Path.Combine(NoteParent.Notebook.DBTempDir, NoteParent.Id.ToString() + fa.DD()); }
        [BsonIgnore]
        public string FilePathWMA { get => Path.Combine(NoteParent.Notebook.DBTempDir, NoteParent.Id.ToString() + fa.Dd()); }
        [BsonIgnore]
        public Recorder Rec
        {
            get
            {
                if (rec == null) { rec = new Recorder(); }
                return rec;
            }
            set => rec = value;
        }
    }
}
