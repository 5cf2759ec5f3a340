/*
 * Manages the notebooks open in the palette: it creates new notebooks, opens notebook database
 * files picked in a dialog or passed as a path, and tracks the selected one. Opening reads a
 * LiteDB file into an MDNotebook, relinks each note to its notebook, slide and audio, wraps it in
 * a VMNotebook and adds it to OpendNotebook. A path that is already open is reselected instead of
 * read again. Property-change notifications keep bound views in step with the list, the selection
 * and the slide options, and two commands expose creating and opening.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Arsenal.Core.Utils;
using System.IO;
using LiteDB;
using System.Windows.Forms;
using Zennetro.Model;
using System.Timers;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows;
using Zennetro.Service;
using System.Windows.Threading;
using NAudio.Wave;
using System.Windows.Input;
using System.Windows.Controls;
using System.Net.Http;
using Newtonsoft.Json;
using Zennetro.View;

namespace Zennetro.ViewModel
{
    public class VMPalette : NotifyPropertyChangedBase
    {
        private ObservableCollection<VMNotebook> _OpendNotebook;
        private VMNotebook _SelectedNotebook;

        private BitmapImage _TitleIcon;
        private bool _ShowSlideInDesktop;

        private Dock _TabSide = Dock.Right;
        private VMProgressBar _vmProg;

        public VMPalette()
        {
            // The collection must exist before anything else runs, because ShowNotebookList and
            // both open paths read it without a null check.
            OpendNotebook = new ObservableCollection<VMNotebook>();
            Controller.DeletTempFolder();
        }

        /// <summary>
        /// Picks the first free name by counting up from 1. For example, with "strNewNotebook1" and
        /// "strNewNotebook2" already open, x ends at 3. It then builds the database, registers the
        /// current user and selects the new notebook.
        /// </summary>
        public void NewNotebook()
        {
            //Create a new Notebook with a unique name
            int x = 1;
            string Name = "strNewNotebook1";
            while (true)
            {
                Name = string.Format("strNewNotebook{0}", x);

                if (!OpendNotebook.Any(it => it.Name == Name))
                    break;

                x++;
            }

            var nb = new MDNotebook(Name);

            var vmNote = new VMNotebook(nb, this);
            vmNote.NoteStyle = enNoteType.User;
            vmNote.IsNew = true;

            vmNote.CretateTempStructure();

            nb.CreateUpdateDB();
            nb.AddUserInDB();
            // GetUser runs after AddUserInDB, so the lookup relies on the user having just been
            // stored. The admin is the current local user's app-store id.
            nb.UserAdminID = nb.GetUser(Controller.SettingsLocal.CurrentUser.UserIdAppStore).UserIdAppStore;
            OpendNotebook.Add(vmNote);

            SelectedNotebook = vmNote;


            FirePropertyChanged("SelectedNotebook");
            // ShowNotebookList is computed from the collection count and has no setter, so adding
            // a notebook must raise it by name.
            FirePropertyChanged("ShowNotebookList");
        }

        public void OpenNotebook()
        {
            //Select DB and open it
            var dlg = new OpenFileDialog();
            dlg.Title = "strOpenNotebook";
            // The filter only narrows the choice. Any file is still passed to OpenNotebook and
            // read as a LiteDB database.
            dlg.Filter = "thp files (*.thp)|*.thp|json files (*.json)|*.json|bin files (*.bin)|*.bin|All files (*.*)|*.*";
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var fileName = dlg.FileName;
                OpenNotebook(fileName);
            }
        }

        /// <summary>
        /// Shows a waiting progress bar, reuses an open notebook with the same exact path string,
        /// and otherwise loads the file. Any failure ends the wait, shows the error dialog and
        /// leaves the list unchanged.
        /// </summary>
        public void OpenNotebook(string fileName)
        {
            //check is notebook is already opened
            vmProg = new VMProgressBar();
            vmProg.BeginWaiting ();
            vmProg.ChangeStatus ("strOpeningNotebook" + Path.GetFileName (fileName));
            var mdNotebookFound = default(MDNotebook);

            var vmNotebookFound = OpendNotebook.FirstOrDefault(it => it.FilePath == fileName);
            if (vmNotebookFound == null)
            {
                var notebookLoadedSuccessfully = false;

                //get DB
                try
                {
                    LoadNotebookDataFromLiteDB(fileName, out mdNotebookFound);
                    notebookLoadedSuccessfully = mdNotebookFound != null;
                }
                catch (Exception E)
                {
                    // Only this error code triggers the fallback. Any other exception leaves the
                    // flag false, so the error dialog appears.
                    if (E.HResult == -2147024891)
                    {
                        //access denied, work from copy a temp local
                        var dstPath = Path.Combine(Controller.FolderAppDataTemp, "strNotebookPath" + Guid.NewGuid().ToString() + "strNotebookExtension");
                        Directory.CreateDirectory(Path.GetDirectoryName(dstPath));
                        // The copy gets a new Guid in its name, so repeated opens never overwrite
                        // each other.
                        File.Copy(fileName, dstPath, true);

                        try
                        {
                            LoadNotebookDataFromLiteDB(dstPath, out mdNotebookFound);
                            // The notebook was read from the temp copy, but DBFilePath is set back
                            // to the chosen file. That keeps it matching the duplicate check on
                            // later opens.
                            mdNotebookFound.DBFilePath = fileName;
                            notebookLoadedSuccessfully = true;
                        }
                        catch
                        {
                        }
                    }
                }

                if (!notebookLoadedSuccessfully)
                {
                    //Not Sucessfully loaded
                    vmProg.EndWaiting();
                    VICustomMessage.ShowDialog ("strErrorOpening", enButtonsOpt.OK, GenericUtils.GetImageFromRD("imgLockedBig", 60), true, null, null, null, false, null, null, null, null, null, GenericUtils.GetImageFromRD("imgWindowClose", 20), null, null, null);

                    return;
                }

                vmNotebookFound = new VMNotebook(mdNotebookFound, this);
                vmNotebookFound.IsNew = false;

                //Add into our views
                vmNotebookFound.CretateTempStructure();
                OpendNotebook.Add(vmNotebookFound);
            }

            // The progress maximum is the note count. Only an empty notebook ends the wait here.
            // Otherwise the bar stays open with that maximum.
            vmProg.SetProgressMaxValue (vmNotebookFound.LstNotes.Count());
            SelectedNotebook = vmNotebookFound;
            FirePropertyChanged("SelectedNotebook");
            FirePropertyChanged("ShowNotebookList");
            //Force win resize
            SelectedNotebook.LstNotes.ForEach(it => it.FirePropertyChanged("Win"));

            if (SelectedNotebook.LstNotes.Count == 0) {
                //Normalize
                vmProg.EndWaiting();
            }


        }

        /// <summary>
        /// The database is disposed when the using block ends, so everything the caller needs is
        /// copied into mdNotebook and its notes first.
        /// </summary>
        void LoadNotebookDataFromLiteDB(string fn, out MDNotebook mdNotebook)
        {
            using (LiteDatabase db = new LiteDatabase(Controller.DBConnection(fn)))
            {
                var cd = db.GetCollection<MDNotebook>(Service.Services.MDBTables.TableMDNotebook);
                // A database without record 1 in this collection is treated as an invalid file.
                // mdNotebook then stays null, the method returns early and the caller reports the
                // file as not opened.
                mdNotebook = cd.FindById(1);

                if (mdNotebook == null)
                {
                    //Invalid File
                    return;
                }

                #region Get users list
                var users = db.GetCollection<MDUser>(MDUser.UserTable);

                var userList = users.FindAll();

                // CheckCurrentUser needs the full user list, so the list is loaded before it is
                // called.
                mdNotebook.ListUsersInDb = userList.ToList();

                //Checks for current user
                //Check if exist, and if current user is between users
                mdNotebook.CheckCurrentUser();

                #endregion

                //Local file
                mdNotebook.DBFilePath = fn;

                //Complete Tree
                mdNotebook.MdRoot.Notebook = mdNotebook;

                var colNotes = db.GetCollection<MDNote>(Service.Services.MDBTables.TableMDNote);
                var lstNotes = colNotes.FindAll().ToList();
                // The loaded notes have no links back to their owners, so each note gets its
                // notebook set. Notes with a slide also get the slide, its context and its canvas
                // objects linked back, and notes with audio get the audio linked to the note,
                // before the tree is built.
                foreach (var n in lstNotes)
                {
                    if (n.Slide != null)
                    {
                        n.Slide.Parent = n;
                        n.Slide.Context.SlideParent = n.Slide;
                        n.Slide.LstCanvasObj.ForEach(it => it.ParentSlide = n.Slide);
                    }
                    n.Notebook = mdNotebook;
                    if (n.MAud != null)
                        n.MAud.NoteParent = n;
                }
                // The flat list is handed to the root, which builds the note hierarchy from it.
                mdNotebook.MdRoot.AddChildrenRecursively(lstNotes);
            }
        }


        /// <summary>
        /// Walks every note of every open notebook. Any note that is playing is stopped and its
        /// progress reset to 0. Audio is finalized for every note except skipNote, so skipNote is
        /// stopped if playing but keeps its audio.
        /// </summary>
        public void StopAudioPlaying(VMNote skipNote = null)
        {
            foreach (var vmNb in OpendNotebook)
            {
                var lstNotes = vmNb.RootNote.GetAllNotes(false);

                foreach (var vmNote in lstNotes)
                {
                    if (vmNote.Player != null && vmNote.Player.PlaybackState == PlaybackState.Playing)
                    {
                        vmNote.Player.Stop();
                        vmNote.CurrentProgress = 0;
                        vmNote.FirePropertyChanged("PlayerCaption");
                    }
                    if (vmNote != skipNote)
                        vmNote.FinalizeAudio();
                }
            }
        }

        #region Props

        public ObservableCollection<VMNotebook> OpendNotebook
        {
            get { return _OpendNotebook; }
            set
            {
                _OpendNotebook = value;
            }
        }

        /// <summary>
        /// Collapsed on desktop and visible otherwise.
        /// </summary>
        public Visibility ShowCADOptions
        {
            get
            {
                if (Controller.IsDesktop)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        public Visibility ShowNotebookList
        {
            get
            {
                // Becomes visible once at least one notebook is in OpendNotebook.
                if (OpendNotebook.Count > 0)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public bool ShowSlideInDesktop
        {
            get { return _ShowSlideInDesktop; }
            set
            {
                _ShowSlideInDesktop = value;
                FirePropertyChanged("ShowSlideInDesktop");
                // ShowSlideInDesktopVisib is derived from this flag, so both names are raised on
                // every set.
                FirePropertyChanged("ShowSlideInDesktopVisib");
            }
        }

        public Visibility ShowSlideInDesktopVisib
        {
            get
            {

                if (ShowSlideInDesktop == false)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }

        }

        public VMNotebook SelectedNotebook
        {
            get { return _SelectedNotebook; }
            set
            {
                _SelectedNotebook = value;
                FirePropertyChanged("SelectedNotebook");
            }
        }

        /// <summary>
        /// Defaults to Dock.Right. The setter raises no notification, so bindings only see the
        /// value that was current when they first read it.
        /// </summary>
        public Dock TabSide
        {
            get { return _TabSide; }
            set
            {
                _TabSide = value;
            }
        }

        public VMProgressBar vmProg { get => _vmProg; set => _vmProg = value; }
        #endregion

        #region Comandos

        #region icmdNewNotebook

        public virtual ICommand icmdNewNotebook
        {
            // Each read returns a new RelayCommand wrapping NewNotebookExec, which ignores its
            // parameter.
            get { return new RelayCommand(NewNotebookExec); }
        }

        private void NewNotebookExec(object p)
        {
            NewNotebook();
        }
        #endregion

        #region icmdOpenNotebook

        public virtual ICommand icmdOpenNotebook
        {
            // Each read returns a new RelayCommand. Its execution goes through the dialog overload
            // of OpenNotebook.
            get { return new RelayCommand(OpenNotebookExec); }
        }

        private void OpenNotebookExec(object p)
        {
            OpenNotebook();
        }
        #endregion

        #endregion

    }
}
