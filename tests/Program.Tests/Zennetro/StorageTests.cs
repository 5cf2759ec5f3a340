using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using LiteDB;
using Xunit;
using Zennetro;
using Zennetro.Model;
using Zennetro.Service;
using Zennetro.Service.ALiteDB;
using Zennetro.Service.Services;
using Zennetro.ViewModel;

namespace Program.Tests.Zennetro
{
    /// <summary>
    /// The settings and notebook databases, through the program's own model and storage code.
    /// Each test gets its own user folder (Mono's application-data folder follows XDG_CONFIG_HOME).
    /// </summary>
    [Collection("Zennetro user folder")]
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

        /// <summary>
        /// The names of the collections a method's body opens (its string constants). The loader
        /// VMPalette.LoadNotebookDataFromLiteDB, VMNotebook.AddNote and MDNotebook.AddUserInDB
        /// belong to classes that hold WPF fields, so under Mono they are read, not run.
        /// </summary>
        static HashSet<string> Names(Type type, string method)
        {
            using (var pe = new PEReader(File.OpenRead(type.Assembly.Location)))
            {
                var md = pe.GetMetadataReader();
                var body = md.MethodDefinitions.Select(md.GetMethodDefinition).Single(m => md.GetString(m.Name) == method
                    && md.GetString(md.GetTypeDefinition(m.GetDeclaringType()).Name) == type.Name);
                var il = pe.GetMethodBody(body.RelativeVirtualAddress).GetILBytes();
                // ldstr (0x72) takes a user-string token (0x70......).
                return new HashSet<string>(Enumerable.Range(0, il.Length - 4).Where(i => il[i] == 0x72 && il[i + 4] == 0x70)
                    .Select(i => md.GetUserString(MetadataTokens.UserStringHandle(BitConverter.ToInt32(il, i + 1) & 0xFFFFFF))));
            }
        }

        [Fact]
        public void ASavedNotebookIsReadBackUnderTheNamesTheLoaderReads()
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
                Assert.True(CRUD.AddObject(note, notebook.DBTempConnection, Names(typeof(VMNotebook), nameof(VMNotebook.AddNote)).Single()));
            }
            first.Text = "edited";
            first.SaveDB();
            second.DeleteNoteFromDB();
            notebook.MdRoot.Children.Remove(second);
            notebook.MdRoot.UpdateOrder();
            // Saved as VMNotebook.CopyToOriginal does: the working copy is copied over the file.
            File.Copy(notebook.DBTempFilePath, notebook.DBFilePath);

            // Every collection the file holds is one the loader opens; users go where the loader reads them.
            var loader = Names(typeof(VMPalette), "LoadNotebookDataFromLiteDB");
            var saved = Controller.DBConnection(notebook.DBFilePath);
            using (var db = new LiteDatabase(saved))
                Assert.Subset(loader, new HashSet<string>(db.GetCollectionNames()));
            Assert.Contains(MDUser.UserTable, Names(typeof(MDNotebook), nameof(MDNotebook.AddUserInDB)));
            Assert.Equal(new HashSet<string> { MDBTables.TableMDNotebook, MDUser.UserTable, MDBTables.TableMDNote }, loader);
            var book = CRUD.GetObject<MDNotebook>(saved, MDBTables.TableMDNotebook, 1);
            var notes = CRUD.GetObjectCollection<MDNote>(saved, MDBTables.TableMDNote).Cast<MDNote>().ToList();
            book.MdRoot.Notebook = book;
            book.MdRoot.AddChildrenRecursively(notes);

            var top = Assert.Single(book.MdRoot.Children);
            Assert.Equal(first.Id, top.Id);
            Assert.Equal("edited", top.Text);
            Assert.Equal("Sub", Assert.Single(top.Children).Title);
            Assert.Empty(notes);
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
