using System;
using System.IO;
using System.Linq;
using Xunit;
using Zennetro;
using Zennetro.Model;
using Zennetro.Service;
using Zennetro.Service.ALiteDB;
using Zennetro.Service.Services;

namespace Program.Tests.Zennetro
{
    /// <summary>
    /// The settings and notebook databases, through the program's own model and storage code.
    /// Each test gets its own user folder (Mono's application-data folder follows XDG_CONFIG_HOME).
    /// </summary>
    public class StorageTests
    {
        readonly string home = Path.Combine(Path.GetTempPath(), "zennetro-" + Guid.NewGuid().ToString("N"));

        public StorageTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
        }

        [Fact]
        public void SettingsSavedAreLoadedBackAtTheNextStart()
        {
            Controller.InitializeBson();
            Assert.True(File.Exists(Controller.SettingsFilePath));
            Assert.StartsWith(home, Controller.SettingsFilePath);
            var settings = Controller.SettingsLocal;
            settings.AnimationSpeed = enAnimationSpeed.Fast;
            settings.WelcomeShown = true;
            settings.ShowUpdateDlg = false;
            settings.DefaultStyle.StrokeThickness = 9;

            settings.SaveSettingsFile();
            Controller.SettingsLocal = null;
            Controller.InitializeBson();

            var back = Controller.SettingsLocal;
            Assert.NotSame(settings, back);
            Assert.Equal(enAnimationSpeed.Fast, back.AnimationSpeed);
            Assert.True(back.WelcomeShown);
            Assert.False(back.ShowUpdateDlg);
            Assert.Equal(9, back.DefaultStyle.StrokeThickness);
        }

        [Fact]
        public void NotebookNotesStoredAreReadBackInTheirTree()
        {
            Controller.InitializeBson();
            var notebook = new MDNotebook(Path.Combine(home, "book.thp"));
            Directory.CreateDirectory(notebook.DBTempDir);
            Assert.StartsWith(Controller.FolderAppDataTemp, notebook.DBTempFilePath);
            notebook.CreateUpdateDB();
            var first = new MDNote { Notebook = notebook, Title = "First", Text = "one" };
            var sub = new MDNote { Notebook = notebook, Title = "Sub" };
            var second = new MDNote { Notebook = notebook, Title = "Second" };
            // As VMNotebook.AddNote: into the tree, its order stored, the note inserted.
            foreach (var (parent, note) in new[] { (notebook.MdRoot, first), (first, sub), (notebook.MdRoot, second) })
            {
                parent.Children.Add(note);
                parent.UpdateOrder();
                Assert.True(CRUD.AddObject(note, notebook.DBTempConnection, "Note"));
            }
            first.Text = "edited";
            first.SaveDB();
            second.DeleteNoteFromDB();
            notebook.MdRoot.Children.Remove(second);
            notebook.MdRoot.UpdateOrder();

            var book = CRUD.GetObject<MDNotebook>(notebook.DBTempConnection, "Notebooks", 1);
            var notes = CRUD.GetObjectCollection<MDNote>(notebook.DBTempConnection, MDBTables.TableMDNote).Cast<MDNote>().ToList();
            book.MdRoot.Notebook = book;
            book.MdRoot.AddChildrenRecursively(notes);

            var top = Assert.Single(book.MdRoot.Children);
            Assert.Equal(first.Id, top.Id);
            Assert.Equal("edited", top.Text);
            Assert.Equal("Sub", Assert.Single(top.Children).Title);
            Assert.Empty(notes);
        }

        [Fact]
        public void NoteAudioStoredIsFoundUnderTheNameThePlayerReads()
        {
            var notebook = new MDNotebook(null);
            Directory.CreateDirectory(notebook.DBTempDir);
            var note = new MDNote { Notebook = notebook };
            note.MAud = new MDAudio(note);
            var sound = new byte[] { 82, 73, 70, 70, 1, 2, 3 };
            File.WriteAllBytes(note.MAud.FilePathMP3, sound);

            note.MAud.AddFileDb();
            File.Delete(note.MAud.FilePathMP3);

            Assert.True(CRUD.DownloadFile(notebook.DBTempConnection, LSTR.Básico_TBAudios, note.Id.ToString(), note.MAud.FilePathMP3));
            Assert.Equal(sound, File.ReadAllBytes(note.MAud.FilePathMP3));
        }

        [Fact]
        public void TempCleanupKeepsTheWorkingCopyOfAnOpenNotebook()
        {
            var open = new MDNotebook(null);
            var stale = new MDNotebook(null);
            foreach (var notebook in new[] { open, stale })
            {
                Directory.CreateDirectory(notebook.DBTempDir);
                File.WriteAllText(notebook.DBTempFilePath, "db");
            }
            File.WriteAllText(stale.DBTempLockFilePath, "");
            // As VMNotebook.CretateTempStructure: the lock file stays open while the notebook is.
            using (File.CreateText(open.DBTempLockFilePath))
                Controller.DeletTempFolder();

            Assert.True(File.Exists(open.DBTempFilePath));
            Assert.False(Directory.Exists(stale.DBTempDir));
        }
    }
}
