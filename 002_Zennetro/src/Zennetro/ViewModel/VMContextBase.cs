/*
 * Base view model for a file-linked slide context. It pairs a model record with its parent slide,
 * exposes the file path, name, tooltip and background brushes for binding, and offers commands to
 * show or remove the context. InitializeContext opens the linked file through the system shell
 * once CheckLink confirms the file exists or the user has relinked it. RelinkAll replaces the
 * model's absolute path from a file dialog, refreshes bindings, saves, can repoint other slides in
 * the notebook that used the old path, and then shows a clone of the slide. Most other virtual
 * members are empty hooks for derived contexts to override.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Arsenal.Core.Utils;
using Zennetro.Model;
using Zennetro.View;

namespace Zennetro.ViewModel
{
    public class VMContextBase : Arsenal.Core.Utils.NotifyPropertyChangedBase
    {
        /// <summary>
        /// Model record that supplies the path, color code and context type; the file properties
        /// below all read through it.
        /// </summary>
        private MDContextBase _mdMark;
        private VMSlide _parent;
        private bool _isActiveContext;

        public VMContextBase(MDContextBase mdMark, VMSlide parent)
        {
            MdContextBase = mdMark;
            SlideParent = parent;
        }

        /// <summary>
        /// Process.Start runs only when CheckLink returns true, so a missing file first goes
        /// through the relink prompt instead of failing to launch.
        /// </summary>
        public virtual void InitializeContext()
        {
            bool checkLink = CheckLink();
            if (checkLink)
                Process.Start(FilePath);
        }

        /// <summary>
        /// Returns true at once if the file exists. Otherwise it asks yes/no, and on yes returns
        /// RelinkAll's result with the all-files filter, so a cancelled dialog still yields false.
        /// </summary>
        public virtual bool CheckLink()
        {
            if (File.Exists(FilePath))
            {
                return true;
            }
            enDlgResult answer = VICustomMessage.ShowDialog(
                $"{"Die angegebene Datei wird nicht gefunden unter:"}\r\n" +
                $"{FilePath}\r\n" +
                $"{"Soll die Datei gesucht Verknüpft werden?"}",
                enButtonsOpt.YesNo,
                GenericUtils.GetImageFromRD("MsgQuestion32"));
            if (answer == enDlgResult.Yes)
                return RelinkAll(false);
            return false;
        }

        public bool RelinkAll(bool onlyDwg)
        {
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Filter = (onlyDwg
                ? "DWG Dateien (*.dwg)|*.dwg"
                : "Alle Dateien (*.*)|*.*");
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The old path is captured before it is overwritten, because it is needed for the
                // prompt and for matching other slides below.
                string oldFilePath = FilePath;
                var contextBase = NoteParent.Slide.Context;

                // Both the current slide's context and this instance's model get the new path. The
                // three file-derived properties are then re-announced so bound views refresh.
                contextBase.MdContextBase.AbsoluteFilePath = ofd.FileName;
                MdContextBase.AbsoluteFilePath = ofd.FileName;
                contextBase.FirePropertyChanged("FilePath");
                contextBase.FirePropertyChanged("FileName");
                contextBase.FirePropertyChanged("FilePathTooltip");
                NoteParent.SaveDB();
                Notebook.WasChangend = true;

                enDlgResult answer = VICustomMessage.ShowDialog(
                    $"{"Sollen die Verknüpfungen zu '"}" +
                    $"{oldFilePath}" +
                    $"{"' in annderen Folien in diesem Notizbuch auch angepasst werden?"}",
                    enButtonsOpt.YesNo,
                    GenericUtils.GetImageFromRD("MsgQuestion32"));

                if (answer == enDlgResult.Yes)
                {
                    // Notes without a slide are skipped. Only contexts whose FilePath string
                    // equals the old path exactly are repointed, notified and saved.
                    foreach (VMNote note in Notebook.RootNote.GetAllNotes(false))
                    {
                        if (note.Slide != null)
                        {
                            if (note.Slide.Context.FilePath == oldFilePath)
                            {
                                note.Slide.Context.MdContextBase.AbsoluteFilePath = ofd.FileName;
                                note.Slide.Context.FirePropertyChanged("FilePath");
                                note.Slide.Context.FirePropertyChanged("FileName");
                                note.Slide.Context.FirePropertyChanged("FilePathTooltip");
                                note.SaveDB();
                            }
                        }
                    }
                }
                // A fresh clone of the slide is shown after relinking, whichever answer was given
                // to the prompt.
                NoteParent.Slide.Clone().Show();

                return true;
            }
            else
                return false;
        }

        public virtual void SetFocus() { }

        public virtual void SetOwnerWindows(Window win) { }

        public virtual void Context_Tick() { }

        public virtual void Apply() { }

        public virtual void Cancel() { }

        /// <summary>
        /// Deletes the model from the database and detaches the slide from both the note view model
        /// and the note model. It then saves the note and flags the notebook as changed.
        /// </summary>
        public virtual void Remove()
        {
            MdContextBase.DeleteFromDb();
            NoteParent.Slide = null;
            NoteParent.MdNote.Slide = null;
            NoteParent.SaveDB();
            Notebook.WasChangend = true;
        }

        public virtual void SetAnk()
        {

        }
        public virtual void SetCanvasObjTransform()
        {

        }

        public virtual void SetZoomBasedOnScreenSize()
        {

        }

        public virtual void EditMode(bool isEdit)
        {
            return;
        }


        /// <summary>
        /// The getter parses the stored color code with BrushConverter, and with no code it falls
        /// back to opaque RGB 33,40,48. The setter stores the color's string form, for example
        /// #FF212830, which the getter can parse back.
        /// </summary>
        public Brush ContextBackgroundColor
        {
            get
            {
                if (MdContextBase.BackgroundColorCode != null)
                    return (SolidColorBrush)(new BrushConverter().ConvertFromString(MdContextBase.BackgroundColorCode));
                else
                    return new SolidColorBrush(Color.FromArgb(255, 33, 40, 48));
            }
            set
            {
                MdContextBase.BackgroundColorCode = ((SolidColorBrush)value).Color.ToString();
                FirePropertyChanged("ContextBackgroundColor");
            }
        }

        /// <summary>
        /// Active contexts return a transparent brush and inactive ones return
        /// ContextBackgroundColor. The IsActiveContext setter raises no change notification for
        /// this property.
        /// </summary>
        public virtual Brush BackgroundColor
        {
            get
            {
                if (IsActiveContext) return Brushes.Transparent;
                else return ContextBackgroundColor;
            }
        }

        public virtual string ContextType => MdContextBase.ContextType;

        public Zennetro.Model.MDContextBase MdContextBase
        {
            get { return _mdMark; }
            set { _mdMark = value; }
        }

        public VMNotebook Notebook => SlideParent.NotebookParent;
        public VMNote NoteParent => SlideParent.NoteParent;
        public VMSlide SlideParent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        public virtual bool FileExists => File.Exists(FilePath);
        /// <summary>
        /// FileName and FilePath read the model's FilePath, while RelinkAll writes
        /// AbsoluteFilePath.
        /// </summary>
        public string FileName => Path.GetFileName(MdContextBase.FilePath);
        public string FilePath => MdContextBase.FilePath;

        /// <summary>
        /// Checks the disk on every read and appends a not-found marker to the path when the file
        /// is missing.
        /// </summary>
        public virtual string FilePathTooltip
        {
            get
            {
                if (File.Exists(FilePath))
                    return FilePath;
                else
                    return FilePath + " NichtGefunden";
            }
        }

        public virtual bool IsActiveContext
        {
            get { return _isActiveContext; }
            set { _isActiveContext = value; }
        }
        /// <summary>
        /// A new RelayCommand is built on each read. Show opens a clone of the parent slide, and
        /// remove goes through the virtual Remove so that overrides apply.
        /// </summary>
        public virtual ICommand icmdShow => new RelayCommand(new Action<object>(this.Show));
        public virtual ICommand icmdRemove => new RelayCommand(new Action<object>(this.ExecRemove));



        private void Show(object anything) { SlideParent.Clone().Show(); }
        private void ExecRemove(object anything) { Remove(); }
    }
}
