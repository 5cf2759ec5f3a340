/*
 * Presents one open notebook as a tree of notes for WPF binding, keeping a view-model tree under
 * RootNote and the MDNotebook model tree in step on every add, remove and drag-drop. Edits go to a
 * working copy of the notebook file in a temp directory. CretateTempStructure must run before
 * editing so that copy and its lock file exist, and CopyToOriginal writes the copy back over
 * FilePath. WasChangend records unsaved edits, and CloseNotebook uses it to offer a save before it
 * releases audio, closes the lock writer and deletes the temp directory. Selection drives scene
 * display, navigation and the visibility and enable flags the view binds to.
 */
using Arsenal.Core.Utils;
using GongSolutions.Wpf.DragDrop;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Zennetro.Model;
using Zennetro.Service;
using Zennetro.View;

namespace Zennetro.ViewModel
{
    public class VMNotebook : NotifyPropertyChangedBase, IDropTarget
    {
        #region ContextProp
        /// <summary>
        /// Backing field for SelectedNote; set it through the property so the view and the
        /// dependent flags are notified.
        /// </summary>
        private VMNote selectedNote;

        /// <summary>
        /// Writer on the lock file in the temp directory; opened in CretateTempStructure and held
        /// open until CloseNotebook closes it, which must happen before the directory is deleted.
        /// </summary>
        private StreamWriter sw;
        private bool isNew = false;

        private MDNotebook mdNotebook = null;

        /// <summary>
        /// Set by add, remove and drop; cleared only by a successful CopyToOriginal.
        /// </summary>
        private bool wasChangend = false;

        private VMPalette palette;
        private VMNote rootNote;

        #endregion
        #region ContextMethod
        public VMNotebook(MDNotebook mdNotebook, VMPalette vmPallet)
        {
            MdModel = mdNotebook;
            Palette = vmPallet;

            // The view-model root wraps the model root, so both trees start from the same node and
            // are extended side by side.
            this.RootNote = new VMNote(this.MdModel.MdRoot, this);
        }

        public void CretateTempStructure()
        {
            // Any leftover temp directory is removed first, so the File.Copy below, which does not
            // overwrite, always writes into an empty folder.
            if (Directory.Exists(DBTempDir))
                Directory.Delete(DBTempDir, true);
            Directory.CreateDirectory(DBTempDir);
            // A new notebook has no file at FilePath yet, so nothing is copied for it.
            if (!IsNew)
                File.Copy(FilePath, DBTempFilePath);
            // The stream is kept in sw and not disposed here; keeping the file open is what holds
            // the lock.
            sw = File.CreateText(DBTempLockFilePath);
        }

        public bool CopyToOriginal()
        {
            try
            {
                // Slide paths are made relative to FilePath, which SaveAsNotebook may just have
                // changed, so they resolve against the notebook's saved location; slides whose
                // file no longer exists keep their stored path.
                foreach (MDNote note in MdModel.MdRoot.GetAllNotes(false))
                {
                    if ((note.Slide != null) && (File.Exists(note.Slide.Context.AbsoluteFilePath)))
                    {
                        note.Slide.Context.RelativeFilePath = GenericUtils.MakeRelativePath(FilePath, note.Slide.Context.AbsoluteFilePath);
                        note.SaveDB();
                    }
                }

                // The copy is written beside the file first, so a failed copy leaves the last
                // saved version in place.
                File.Copy(DBTempFilePath, FilePath + ".tmp", true);
                if (File.Exists(FilePath))
                {
                    File.Delete(FilePath);
                }
                File.Move(FilePath + ".tmp", FilePath);

                // Flags are reset only after the move succeeds; on an exception they keep their
                // values, so the notebook still counts as unsaved and, if it was new, as new.
                WasChangend = false;
                IsNew = false;
            }
            catch
            {
                // Any failure in the path updates, copy, delete or move ends here and returns
                // false, which keeps CloseNotebook from closing the notebook.
                VICustomMessage.ShowDialog("An error occurred while saving the notebook:\n\nFile Path: " + FilePath + "\n", enButtonsOpt.OK,
                    GenericUtils.GetImageFromRD("Resources/ico.ico", 60), true, null, null, null, false, null, null, null, null, null,
                    GenericUtils.GetImageFromRD("Resources/attention.png", 20), null, null, null);
                return false;
            }

            return true;
        }

        public void Next()
        {
            if (SelectedNote != null)
            {
                // The selected note's expanded state is passed on, and the neighbour found is
                // started through PlayPauseStop; when no neighbour is returned nothing happens.
                VMNote next = SelectedNote.GetNext(SelectedNote.IsExpanded);
                if (next != null)
                    next.PlayPauseStop();
            }
        }

        public void PlayNote()
        {
            // Palette audio is stopped even when no note is selected.
            Palette.StopAudioPlaying();

            if (SelectedNote != null)
            {
                // A running slide is cancelled before the selected note's scene is shown with
                // true, the same call the setter makes with false.
                if(Controller._vmSlide != null )
                    Controller._vmSlide.Cancel();
                SelectedNote.ShowScene(true);
            }
        }

        public void Previous()
        {
            if (SelectedNote != null)
            {
                VMNote prev = SelectedNote.GetPrevius(true);
                if (prev != null)
                    prev.PlayPauseStop();
            }
        }

        public VMNote SelectedNote
        {
            get { return selectedNote; }
            set
            {
                // The old note is kept so that both it and the new one raise IsSelected, letting
                // the tree update the item losing selection as well as the one gaining it.
                VMNote before = selectedNote;
                selectedNote = value;
                if(before != null)
                    before.FirePropertyChanged("IsSelected");

                if (selectedNote != null)
                {
                    // The shared VMNote.elapsedTicks is stamped before the scene is shown; Drop
                    // stamps it the same way.
                    VMNote.elapsedTicks = DateTime.Now.Ticks;
                    selectedNote.FirePropertyChanged("IsSelected");
                    selectedNote.ShowScene(false);
                }

                // Focus returns to the tree view when one is set, so keyboard navigation continues
                // after selection changes from code.
                VINotebook._currentTreeView?.Focus();

                // Every property computed from SelectedNote is raised here, because none of them
                // has its own backing field.
                FirePropertyChanged(nameof(Number));
                FirePropertyChanged("ShowStart");
                FirePropertyChanged("EnableStart");
                FirePropertyChanged("ShowPreviowsNext");
                FirePropertyChanged("EnablePrevious");
                FirePropertyChanged("EnableNext");
                FirePropertyChanged("ShowListEmpty");
                FirePropertyChanged("SelectedNote");
            }
        }

        public string Number
        {
            get
            {
                // Empty text when nothing is selected.
                if (SelectedNote != null)
                    return SelectedNote.Number;
                else
                    return "";
            }
        }

        public void Add()
        {
            // Adding needs a logged-in user; when the check returns false nothing is added.
            if (!AtobaCore.CheckIfUserIsLoged("Add new note is off!"))
                return;

            // The new note goes in as a sibling after the selection, or at the end of the top
            // level when nothing is selected.
            AddNote(SelectedNote, false);
        }

        public Visibility ShowPreviowsNext
        {
            get
            {
                if (SelectedNote != null)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public Visibility ShowListEmpty
        {
            get
            {
                // Counts only top-level notes, the root's direct children.
                if (LstNotes.Count() > 0)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        public Visibility ShowStart
        {
            get
            {
                if (SelectedNote != null)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        public Visibility ShowPDFOpt
        {
            get
            {
                if (!Controller.IsDesktop)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public bool EnablePrevious
        {
            get
            {
                // Disabled with no selection or when the selection is the first top-level note.
                if ((SelectedNote != null) && (SelectedNote != LstNotes.FirstOrDefault()))
                    return true;

                return false;
            }
        }

        public bool EnableNext
        {
            get
            {
                if (SelectedNote != null)
                {
                    VMNote lastNote = LstNotes.LastOrDefault();

                    // The end of the tree is the note that GetLastNote(false) returns for the
                    // final top-level note; Next is disabled only when that note is selected.
                    if (SelectedNote != lastNote.GetLastNote(false))
                        return true;
                }

                return false;
            }
        }

        public bool EnableStart
        {
            get
            {
                if (LstNotes.Count > 0)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Each change is made to the model list and to the matching view-model list in the same
        /// way, so indexes stay aligned between the two trees.
        /// </summary>
        public void AddNote(VMNote SelNote, bool addAsChild)
        {
            MDNote mdNote = new MDNote(this.MdModel);
            VMNote newNote = new VMNote(mdNote, this);

            if (SelNote != null)
            {
                if (addAsChild)
                {
                    SelNote.MdNote.Children.Add(mdNote);
                    SelNote.Children.Add(newNote);
                }
                else
                {
                    // Inserted right after the selected note in its parent: a selected note at
                    // index 2 puts the new one at 3 and shifts later siblings down by one.
                    SelNote.MdNote.Parent.Children.Insert(SelNote.MdNote.Parent.Children.IndexOf(SelNote.MdNote) + 1, mdNote);
                    SelNote.Parent.Children.Insert(SelNote.Parent.Children.IndexOf(SelNote) + 1, newNote);
                }
            }
            else
            {
                this.RootNote.MdNote.Children.Add(mdNote);
                this.RootNote.Children.Add(newNote);
            }

            // The parent's order is renumbered for the new layout, then the note is added to the
            // temp database through DBTempConnection, not to the file at FilePath.
            mdNote.Parent.UpdateOrder();

            ALiteDB.CRUD.AddObject<MDNote>(mdNote, DBTempConnection, Service.Services.MDBTables.TableMDNote);

            // Selecting the new note runs the SelectedNote setter, which shows its scene and
            // refreshes the bound flags.
            SelectedNote = newNote;
            WasChangend = true;
            this.UpdateNoteNumbers();
        }

        public void Remove()
        {
            if (SelectedNote == null)
            {
                VICustomMessage.ShowDialog(LocalizationManager.GetString("NoteVM_SelectNoteToDelete"), enButtonsOpt.OK,
                GenericUtils.GetImageFromRD("Resources/Help.png", 60), true, null, null, null, false, null, null, null, null, null, null, null, null, null);

                return;
            }

            // Deepest first, so every sub-note still finds its parent and leaves the notebook file
            // before the selected note is detached.
            foreach (VMNote note in Enumerable.Reverse(SelectedNote.GetAllNotes(true)))
            {
                // Notes without a parent are skipped.
                VMNote parentNote = note.Parent;
                if (parentNote != null)
                {
                    // Audio is released and the database record deleted before the note is
                    // detached from both trees; the parent is then renumbered and raises
                    // HasChildren, since it may have lost its last child.
                    note.FinalizeAudio();
                    note.MdNote.DeleteNoteFromDB();
                    parentNote.Children.Remove(note);
                    note.MdNote.Parent.Children.Remove(note.MdNote);
                    parentNote.MdNote.UpdateOrder();
                    parentNote.FirePropertyChanged("HasChildren");
                }
            }

            // Clearing the removed note's flag clears the notebook's selection too.
            SelectedNote.IsSelected = false;

            // Number is raised so the shown number clears along with the selection.
            FirePropertyChanged("Number");
            WasChangend = true;
            UpdateNoteNumbers();
        }

        public void UpdateNoteNumbers()
        {
            // Only the visibility properties are raised on every note in the tree, so bindings
            // read each note's current state again.
            foreach (VMNote note in this.RootNote.GetAllNotes(false))
            {
                note.FirePropertyChanged("IconVisibility");
                note.FirePropertyChanged("SceneVisibility");
                note.FirePropertyChanged("NoSceneVisibility");
            }
        }

        /// <summary>
        /// Drag feedback comes entirely from the library's default handler.
        /// </summary>
        public void DragOver(IDropInfo dropInfo) => GongSolutions.Wpf.DragDrop.DragDrop.DefaultDropHandler.DragOver(dropInfo);

        public void Drop(IDropInfo dropInfo)
        {
            if (!AtobaCore.CheckIfUserIsLoged("Drag/Drop on Zennetro is off!"))
                return;

            if (dropInfo.Data is VMNote)
            {
                // almost everything is handled by base Drop, but we need to care about updating model
                // data: Any time the order changes (move within a notebook or copy/move to a new notebook),
                // we have to reposition the item in the corresponding list.
                VMNote source = (dropInfo.Data as VMNote);
                // The parent before the drop is captured now, because the default handler moves
                // the view-model note.
                VMNote oldParent = source.Parent;

                // Notes created under another account cannot be moved; the drop is refused before
                // anything changes.
                if (source.MdNote.User.Account != Controller.UserCurrent.Account)
                {
                    VICustomMessage.ShowDialog(LocalizationManager.GetString("NoteVM_CantCopyOtherUsers"), enButtonsOpt.OK,
                        GenericUtils.GetImageFromRD("Resources/attention.png", 60), true, null, null, null, false, null, null, null, null, null, null, null, null, null);
                    return;
                }

                VMNote.elapsedTicks = DateTime.Now.Ticks;
                GongSolutions.Wpf.DragDrop.DragDrop.DefaultDropHandler.Drop(dropInfo);
                source = (dropInfo.Data as VMNote);     // source is updated by base.Drop() when you copy and paste into the same location
                VMNote newParent = source.Parent;

                // if we've changed parents, remove from the old and add to the new
                if (oldParent != newParent)
                {
                    // Across parents, the model note leaves the old list and is inserted at the
                    // index the note now has in the new parent's view-model list, then both
                    // parents are renumbered.
                    oldParent.MdNote.Children.Remove(source.MdNote);
                    newParent.MdNote.Children.Insert(newParent.Children.IndexOf(source), source.MdNote);
                    oldParent.MdNote.UpdateOrder();
                    newParent.MdNote.UpdateOrder();
                }
                else // otherwise, just move
                {
                    // Within one parent the model note is removed and reinserted at its new
                    // view-model index: children A, B, C with A dropped after C become B, C, A in
                    // the view model; removing A from the model gives B, C, and inserting at
                    // IndexOf(A) = 2 gives B, C, A.
                    newParent.MdNote.Children.Remove(source.MdNote);
                    newParent.MdNote.Children.Insert(newParent.Children.IndexOf(source), source.MdNote);
                    newParent.MdNote.UpdateOrder();
                }

                WasChangend = true;
                UpdateNoteNumbers();
            }
        }
        #endregion
        #region ndCommandNOTE
        /// <summary>
        /// Each command getter builds a new RelayCommand on every read, wrapping the method it
        /// names.
        /// </summary>
        public virtual ICommand icmdNewNotebook
        {
            get { return new RelayCommand(o => Palette.NewNotebook()); }
        }

        public virtual ICommand icmdOpenNotebook
        {
            get { return new RelayCommand(o => Palette.OpenNotebook()); }
        }

        public virtual ICommand icmdSaveNotebook
        {
            get { return new RelayCommand(o => SaveNotebook()); }
        }

        public virtual ICommand icmdSaveAsNotebook
        {
            get { return new RelayCommand(o => SaveAsNotebook()); }
        }

        public virtual ICommand icmdCloseNotebook
        {
            get { return new RelayCommand(o => CloseNotebook()); }
        }

        public void CloseNotebook()
        {
            // A running slide is stopped before the close prompt.
            if(Controller._vmSlide != null)
                Controller._vmSlide.Cancel();

            if (WasChangend)
            {
                VICustomMessage.ShowDialog(LocalizationManager.GetString("NotebookVM_SaveChangesOn") + this.Name +LocalizationManager.GetString("NotebookVM_SaveChangesOff"), enButtonsOpt.YesNoCancel,
                    GenericUtils.GetImageFromRD("Resources/ico.ico", 60), true, null, null, null, false, null, null, null, null, null, null, null, null, null);

                // No discards edits: the notebook leaves the palette, note audio is released, and
                // the temp directory with the working copy is deleted.
                if (VICustomMessage.LastDlg.DlgResult == enDlgResult.No)
                {
                    Palette.OpendNotebook.Remove(this);
                    RootNote.GetAllNotes(false).ForEach(x => x.FinalizeAudio());
                    // sw is closed before Directory.Delete, because the open lock file would stop
                    // the directory from being deleted.
                    sw.Close();
                    Directory.Delete(DBTempDir, true);
                }
                else if (VICustomMessage.LastDlg.DlgResult == enDlgResult.Yes)
                {
                    // Yes closes only if the save succeeds; a cancelled Save As or a failed copy
                    // leaves the notebook open with its temp files.
                    if (SaveNotebook())
                    {
                        Palette.OpendNotebook.Remove(this);
                        RootNote.GetAllNotes(false).ForEach(x => x.FinalizeAudio());
                        sw.Close();
                        Directory.Delete(DBTempDir, true);
                    }
                }
                else if (VICustomMessage.LastDlg.DlgResult == enDlgResult.Cancel)
                { }
            }
            else
            {
                Palette.OpendNotebook.Remove(this);
                RootNote.GetAllNotes(false).ForEach(x => x.FinalizeAudio());
                sw.Close();
                Directory.Delete(DBTempDir, true);

                // OpenNotebookHeaderVisibility is raised only on this unchanged path.
                Palette.FirePropertyChanged("OpenNotebookHeaderVisibility");
            }

            // Raised after every outcome, including Cancel.
            Palette.FirePropertyChanged("IsSelected");
        }

        public bool SaveAsNotebook()
        {
            using (System.Windows.Forms.SaveFileDialog saveDlg = new System.Windows.Forms.SaveFileDialog())
            {
                saveDlg.Filter = "thp files (*.thp)|*.thp|json files (*.json)|*.json|bin files (*.bin)|*.bin|All files (*.*)|*.*";
                saveDlg.FilterIndex = 0;
                saveDlg.DefaultExt = "thp";
                saveDlg.AddExtension = true;
                saveDlg.RestoreDirectory = true;
                saveDlg.Title = "Please select a location to save the notebook!";
                // The dialog starts from the notebook's name; AddExtension with DefaultExt appends
                // .thp when the user types no extension.
                saveDlg.FileName = this.Name;

                if (saveDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Assigning FilePath raises FilePath and Name, so the comparison skips those
                    // notifications when the same file is chosen again.
                    if (this.FilePath != saveDlg.FileName)
                        this.FilePath = saveDlg.FileName;
                    // CopyToOriginal's result is returned; a cancelled dialog returns false
                    // without writing anything.
                    return this.CopyToOriginal();
                }
                else
                { return false; }
            }
        }

        public bool SaveNotebook()
        {
            // A new notebook has no saved location yet, so saving goes through Save As.
            if (this.IsNew)
                return SaveAsNotebook();

            return CopyToOriginal();
        }

        public void FindNote()
        {
        }

        public virtual ICommand icmdRemove
        {
            get { return new RelayCommand(o => Remove()); }
        }

        public virtual ICommand icmdAdd
        {
            get { return new RelayCommand(o => Add()); }
        }

        public virtual ICommand icmdFindNotebook
        {
            get { return new RelayCommand(o => FindNote()); }
        }

        public virtual ICommand icmdNext
        {
            get { return new RelayCommand(o => Next()); }
        }

        public virtual ICommand icmdPrevious
        {
            get { return new RelayCommand(o => Previous()); }
        }

        public virtual ICommand icmdShowScene
        {
            get { return new RelayCommand(o => PlayNote()); }
        }


        public bool IsNew
        {
            get { return isNew; }
            set { isNew = value; }
        }

        public string Name
        {
            get { return MdModel.Name; }
        }

        public virtual ICommand icmdExportToPDF
        {
            get { return new RelayCommand(o => ExportToPDF()); }
        }

        public void ExportToPDF()
        {
            // Export runs only when AtobaCore.CheckLiluia returns true; every note from
            // GetAllNotes(false) is passed to the exporter.
            if (!AtobaCore.CheckLiluia("EXPORT TO PDF"))
                return;



            ExportPDF.ExportScenesPDFSharp(RootNote.GetAllNotes(false));
        }
        #endregion
        #region ndPropertyNOTE
        public MDNotebook MdModel
        {
            get { return mdNotebook; }
            set { mdNotebook = value; }
        }

        public bool WasChangend
        {
            get { return wasChangend; }
            set { wasChangend = value; }
        }

        public string FilePath
        {
            get { return MdModel.DBFilePath; }
            // The path is stored on the model; Name is raised too so bindings read it again after
            // the path changes.
            set
            {
                this.MdModel.DBFilePath = value;
                FirePropertyChanged("FilePath");
                FirePropertyChanged("Name");
            }
        }

        public Guid TempID
        {
            get { return MdModel.TempID; }
        }

        /// <summary>
        /// The temp directory, working-copy path, lock-file path and connection string all come
        /// from the model, so CretateTempStructure, CopyToOriginal and the database calls use the
        /// same locations.
        /// </summary>
        public string DBTempDir
        {
            get { return MdModel.DBTempDir; }
        }

        public string DBTempFilePath
        {
            get { return MdModel.DBTempFilePath; }
        }

        public string DBTempLockFilePath
        {
            get { return MdModel.DBTempLockFilePath; }
        }

        public enNoteType NoteStyle
        {
            get { return MdModel.NoteType; }
            set { MdModel.NoteType = value; }
        }

        public string DBTempConnection
        {
            get { return MdModel.DBTempConnection; }
        }

        public VMPalette Palette
        {
            get { return palette; }
            set { palette = value; }
        }

        public VMNote RootNote
        {
            get { return rootNote; }
            set { rootNote = value; }
        }

        public ObservableCollection<VMNote> LstNotes
        {
            get
            {
                // Top-level notes are the root's children; the root has no item of its own in this
                // list.
                return this.RootNote.Children;
            }
        }
#endregion
        #region ndMethodNotebook
        /// <summary>
        /// Updates the current user name and account in the tempDB file.
        /// This methods should be used when the local users change their
        /// user name or account, to take these changes in the tempDB.
        /// </summary>
        public void UpdateCurrentUserInFileDB()
        {
            // Matched on UserIdAppStore, which the settings screen does not edit, so the old
            // record is found even after the account or user name changed.
            MDUser userInFile = MdModel.ListUsersInDb.FirstOrDefault(x => x.UserIdAppStore == Controller.SettingsLocal.CurrentUser.UserIdAppStore);
            // if user exist in file: remove it
            if (userInFile != null)
            {
                // remove the user from db
                ALiteDB.CRUD.DeleteObject<MDUser>(DBTempConnection, MDUser.UserTable, userInFile.Id);

                // remove the user image (if it has)
                if (userInFile.AvatarImage != null)
                    ALiteDB.CRUD.DeleteFile(DBTempConnection, MDUser.UserImagesTable, userInFile.Id.ToString());

                // remove the user from the in-memory collection
                MdModel.ListUsersInDb.Remove(userInFile);

                // and add it again with new info / image
                MdModel.AddUserInDB();

                // update the creator name of all notes show in treeview.
                foreach (VMNote note in RootNote.GetAllNotes(false))
                {
                    // Clearing User and raising User and UserName makes bindings read each note's
                    // creator again after the record is replaced.
                    note.MdNote.User = null;
                    note.FirePropertyChanged("User");
                    note.FirePropertyChanged("UserName");
                }
            }
        }
    #endregion
    }
}
