/*
 * Wraps one MDNote as a bindable note in a notebook tree. The constructor builds a VMNote for
 * every child model and a VMSlide when the model has one. Properties read straight from the model.
 * Setters write back, raise change notifications and save through MdNote.SaveDB, while
 * AtualizeLayout re-raises the derived Visibility values after menu actions. Audio uses NAudio:
 * InitializeAudio opens a reader and a WaveOutEvent, PlayPauseStop moves between recording,
 * playing, paused and stopped, and a 300 ms DispatcherTimer refreshes the time display. Tree walks
 * (Parent, GetNext, GetPrevius, GetAllNotes) start from the notebook's root note, and Remove
 * relies on that.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Zennetro.Model;
using UI = System.Windows;
using MW = System.Windows.Media;
using Zennetro.View;
using Arsenal.Core.Utils;
using Zennetro.Service;
using System.Windows.Threading;
using NAudio.Wave;
using System.IO;
using FW = System.Windows.Forms;

namespace Zennetro.ViewModel;

public class VMNote : NotifyPropertyChangedBase
{
    #region Constructor
    /// <summary>
    /// Builds the whole subtree at once, with every descendant sharing this notebook. Notebook and
    /// MdNote are assigned before the VMSlide is made, so the note passed to it already carries
    /// both.
    /// </summary>
    public VMNote(MDNote mdNode, VMNotebook notebook)
    {
        this.Notebook = notebook;
        this.MdNote = mdNode;

        // load scene
        if (mdNode.Slide != null)
        {
            Slide = new VMSlide(mdNode.Slide, this);
        }

        // load children
        this.Children = new();
        foreach (MDNote child in this.MdNote.Children)
        {
            Children.Add(new VMNote(child, this.Notebook));
        }
    }
    #endregion

    #region Properties

    #region Logical
    /// <summary>
    /// Button state kept apart from the player's own PlaybackState. It starts as Stoped and is
    /// changed only by the audio methods below.
    /// </summary>
    private StateAudio buttonAudio = StateAudio.Stoped;
    /// <summary>
    /// Made by TimerUpdateProgress and replaced on each call. It stays null until the first audio
    /// action.
    /// </summary>
    private DispatcherTimer timer;
    private bool isFocused = false;
    private UI.Visibility showTextBox = UI.Visibility.Collapsed;
    private VMSlide slide;
    private VMNotebook notebook;
    private AudioFileReader aFileReader;
    private WaveOutEvent player;
    /// <summary>
    /// Static, so it is shared by every note. It holds the DateTime ticks of the last selection,
    /// and the IsSelected and IsExpanded setters on any note ignore sets made within 200000 ticks
    /// (20 ms) of it.
    /// </summary>
    public static long elapsedTicks;
    private MDNote mdNote;
    private UI.Visibility showTitleBox = UI.Visibility.Collapsed;

    public VMNotebook Notebook
    {
        get { return this.notebook; }
        set { notebook = value; }
    }
    /// <summary>
    /// Found on every read by listing every note from the root and taking the one whose Children
    /// holds this note. The cost grows with the size of the tree. The result is null for the root
    /// note and for a note already detached from its parent's list.
    /// </summary>
    public VMNote Parent
    {
        get { return this.Notebook.RootNote.GetAllNotes(true).FirstOrDefault(g => g.Children.Contains(this)); }
    }
    public AudioFileReader AFileReader
    {
        get { return this.aFileReader; }
        set { this.aFileReader = value; }
    }
    public WaveOutEvent Player
    {
        get { return this.player; }
        set { this.player = value; }
    }
    public VMSlide Slide
    {
        get { return slide; }
        set 
        {
            slide = value;
            FirePropertyChanged(nameof(Slide));
            FirePropertyChanged(nameof(ShowAddSlide));
            FirePropertyChanged(nameof(ShowRemoveRep));
        }
    }
    /// <summary>
    /// Walks up through the ancestors until one has a slide. For example, a note with no slide
    /// under a parent that has one returns the parent's slide. The result is null when no note on
    /// the path has a slide.
    /// </summary>
    public VMSlide SlideParent
    {
        get 
        {
            if (this.slide == null)
            {
                return Parent?.SlideParent;
            }
            return this.slide;
        }
    }
    /// <summary>True when this note is the notebook's selected note.</summary>
    public bool IsSelected
    {
        get 
        {
            if (this.Notebook.SelectedNote == null)
                return false;
            
            return this.Notebook.SelectedNote == this;
        }
        set
        {
            // Debounce: after any note is selected, further selection sets within 20 ms are
            // dropped, deselects included.
            if (DateTime.Now.Ticks - elapsedTicks < 200000) return;

            // The note that was selected is cleared first through its own setter, which takes the
            // deselect branch and raises its change. Only then does this note become the
            // selection.
            if (value && this.Notebook.SelectedNote != this)
            {
                if (this.Notebook.SelectedNote != null)
                {
                    this.Notebook.SelectedNote.IsSelected = false;
                }
                this.Notebook.SelectedNote = this;
                FirePropertyChanged(nameof(IsSelected));
                // Only a new selection restarts the debounce window; a deselect does not.
                elapsedTicks = DateTime.Now.Ticks;
            }
            else if (!value && this.Notebook.SelectedNote == this)
            {
                this.Notebook.SelectedNote = null;
                FirePropertyChanged(nameof(IsSelected));
            }
        }
    }
    public string Title
    {
        // A model with no title shows the localized default title.
        get { return MdNote.Title ?? LSTR.Básico_Nova_nota; }
        set {
            // Runs only on a real change, so typing the same value causes no save. TitleToShow is
            // raised too, since it is derived from Title.
            if (MdNote.Title != value)
            {
                MdNote.Title = value;
                FirePropertyChanged(nameof(Title));
                FirePropertyChanged(nameof(TitleToShow));
                SaveDB();
                Notebook.WasChangend = true;
            }
        }
    }
    public string TitleToShow
    {
        // The placeholder token in the title is swapped for this note's number, so a title holding
        // it changes when notes are renumbered.
        get { return Title.Replace(LSTR.PlaceHolder_Number, Number); }
    }
    public bool IsExpanded
    {
        get { return MdNote.IsExpanded; }
        set {
            // Uses the same 20 ms window as selection. With no equality check, each accepted set
            // saves the model.
            if (DateTime.Now.Ticks - elapsedTicks < 200000) return;
            
            MdNote.IsExpanded = value;
            FirePropertyChanged(nameof(IsExpanded));
            SaveDB();            
        }
    }
    public double CurrentProgress
    {
        // Position into the loaded audio in seconds, or 0 when nothing is loaded.
        get
        {
            if (this.aFileReader != null)
            {
                return this.aFileReader.CurrentTime.TotalSeconds;
            }
            return 0;
        }
        set
        {
            // A set with no reader loads the audio first. InitializeAudio itself sets this to 0
            // only after the reader exists, so it does not loop back here.
            if (this.aFileReader == null)
            {
                InitializeAudio();
            }            
            this.aFileReader.CurrentTime = TimeSpan.FromSeconds(value);
        }
    }
    public double AudioTotalTime
    {
        get
        {
            if (this.aFileReader != null)
            {
                return this.aFileReader.TotalTime.TotalSeconds;
            }
            // With no reader this reports 1 while CurrentProgress reports 0, so an unloaded note
            // reads as 0 of 1 second.
            return 1;
        }
    }
    public string TimeToShow
    {
        get
        {
            // Priority: no audio gives null. While recording it gives the writer's running length.
            // While playing or paused it gives the reader's position, for example 12 s into a
            // file. Otherwise it gives the stored Time string, which InitializeAudio fills with
            // the total length.
            if (MdNote.MAud == null)
            {
                return null;
            }
            else if (this.MdNote.MAud.Rec.waveWriter != null && ButtonAudio == StateAudio.Recording)
            {
                return this.MdNote.MAud.Rec.waveWriter.TotalTime.ToString(LSTR.FT_Tempo_Audio);
            }
            else if (this.AFileReader != null)
            {
                if (ButtonAudio == StateAudio.Playing || ButtonAudio == StateAudio.Paused)
                {
                    return this.AFileReader.CurrentTime.ToString(LSTR.FT_Tempo_Audio);
                }
            }
            return MdNote.MAud.Time;
        }
    }
    #endregion

    #region EDITABLE MAPPED        
    private ObservableCollection<VMNote> children;
    public MDNote MdNote
    {
        get { return this.mdNote; }
        set { this.mdNote = value; }
    }
    public ObservableCollection<VMNote> Children
    {
        get { return this.children; }
        set { this.children = value; }
    }
    public string Number
    {
        get { return MdNote.Number; }
    }
    public string UserName
    {
        get { return MdNote.User.UserName; }
    }
    public string ToolTipMsg
    {
        get
        {
            // Local notebooks leave out the author and account parts of the tooltip.
            switch (Notebook.NoteStyle)
            {
                case enNoteType.Local:
                    return LSTR.Básico_Caderno + Number + LSTR.Básico_Modificado + LastChange;
                default:
                    return LSTR.Básico_Caderno + Number + LSTR.Básico_Autor + UserName + LSTR.Básico_Conta + MdNote.User.Account + LSTR.Básico_Modificado + LastChange;
            }
        }
    }
    public MW.ImageSource AvatarImage
    {
        get
        {
            return MdNote.User.AvatarImage;
        }
    }
    public string LastChange
    {
        // Joins the short date and short time of the last change with a localized separator.
        get { return MdNote.LastChange.ToShortDateString() + LSTR.Básico_às + MdNote.LastChange.ToShortTimeString(); }
    }
    public string Text
    {
        get { return MdNote.Text; }
        set {
            // Compared with the model value. Setting the description prompt stores null, so the
            // prompt is never saved as text. Each real change raises every visibility that depends
            // on the text, saves the model and marks the notebook changed.
            if (MdNote.Text != value)
            {
                MdNote.Text = value == LSTR.Básico_Inserir_descrição ? null : value;
                FirePropertyChanged(nameof(Text));
                FirePropertyChanged(nameof(ShowTextGroup));
                FirePropertyChanged(nameof(ShowRemoveText));
                FirePropertyChanged(nameof(ShowAddDescription));
                FirePropertyChanged(nameof(ShowEditDescription));
                SaveDB();
                Notebook.WasChangend = true;
            }
        }
    }
    /// <summary>
    /// No equality check, so every set raises the state and both values derived from it.
    /// </summary>
    public StateAudio ButtonAudio
    {
        get { return buttonAudio; }
        set
        {
            buttonAudio = value;
            FirePropertyChanged(nameof(ButtonAudio));
            FirePropertyChanged(nameof(IsRecording));
            FirePropertyChanged(nameof(ButtonAudioImg));
        }
    }
    public bool IsRecording
    {
        get
        {
            if (ButtonAudio == StateAudio.Recording)
            {
                return true;
            }
            return false;
        }
    }
    public MW.ImageSource ButtonAudioImg
    {
        get
        {
            // Playing shows the stop icon and recording shows the recording icon. Stopped, paused
            // and any other state show play.
            switch (ButtonAudio)
            {
                case StateAudio.Playing:
                    return GenericUtils.GetImageFromRD("_ImgVectorStop", 16);
                case StateAudio.Stoped:
                    return GenericUtils.GetImageFromRD("_ImgVectorPlay", 16);
                case StateAudio.Paused:
                    return GenericUtils.GetImageFromRD("_ImgVectorPlay", 16);
                case StateAudio.Recording:
                    return GenericUtils.GetImageFromRD("_ImgVectorRecording", 16);
                default:
                    return GenericUtils.GetImageFromRD("_ImgVectorPlay", 16); ;
            }
        }
    }
    public string ButtonAudioToolTipe
    {
        get
        {
            // Any state not listed falls to the record tooltip.
            switch (ButtonAudio)
            {
                case StateAudio.Playing:
                    return LSTR.TTip_Parar_reprodução;
                case StateAudio.Stoped:
                case StateAudio.Paused:
                    return LSTR.TTip_Continuar_reprodução;
                case StateAudio.Recording:
                    return LSTR.TTip_Parar_gravação;
                default:
                    return LSTR.TTip_Gravar_Alt;
            }
        }
    }
    public virtual UI.Visibility ShowWarning
    {
        get
        {
            // Shown only outside desktop mode, when the slide's context names a file path that
            // does not exist.
            if (!Controller.IsDesktop && Slide != null &&
                !string.IsNullOrEmpty(Slide.Context.FilePath) && !Slide.Context.FileExists)
            {
                return UI.Visibility.Visible;
            }
            return UI.Visibility.Collapsed;
        }
    }
    public UI.Visibility ShowTextGroup
    {
        get
        {
            if (MdNote.Text == null)
            {
                return UI.Visibility.Collapsed;
            }
            return UI.Visibility.Visible;
        }
    }
    public UI.Visibility ShowAudioGroup
    {
        get
        {
            if (MdNote.MAud != null || ButtonAudio == StateAudio.Recording)
            {
                return UI.Visibility.Visible;
            }
            return UI.Visibility.Collapsed;
        }
    }
    public UI.Visibility ShowUserName
    {
        get
        {
            // Parent shares this note's notebook, since the constructor passes one notebook down
            // the tree.
            if (Parent.Notebook.NoteStyle == enNoteType.User)
            {
                return UI.Visibility.Visible;
            }
            return UI.Visibility.Collapsed;
        }
    }
    public UI.Visibility ShowDateTime
    {
        get
        {
            if (Parent.Notebook.NoteStyle == enNoteType.User)
            {
                return UI.Visibility.Visible;
            }
            return UI.Visibility.Collapsed;
        }
    }
    public UI.Visibility ShowTitleBox
    {
        get { return this.showTitleBox; }
        set
        {
            this.showTitleBox = value;
            FirePropertyChanged(nameof(ShowTitleBox));
        }
    }
    public UI.Visibility ShowTextBox
    {
        get { return showTextBox; }
        set
        {
            showTextBox = value;
            FirePropertyChanged(nameof(ShowTextBox));
            FirePropertyChanged(nameof(ShowTextGroup));
        }
    }
    public UI.Visibility ShowSlide
    {
        get
        {
            return this.slide != null ? UI.Visibility.Visible : UI.Visibility.Collapsed;
        }
    }
    /// <summary>
    /// Outside desktop mode the focus state is also pushed to the palette browser's KeepFocus.
    /// </summary>
    public bool IsFocused
    {
        get { return isFocused; }
        set
        {
            isFocused = value;
            if (!Controller.IsDesktop)
            {
                Controller._paletteBrowser.KeepFocus = value;
            }
            FirePropertyChanged(nameof(IsFocused));
        }
    }
    #region Show Button icons open or close, if user has acess
    public UI.Visibility ShowBtSlide
    {
        get { return ShowUserAccess; }
    }
    /// <summary>
    /// Each button below shows only when its condition holds and ShowUserAccess allows it.
    /// </summary>
    public UI.Visibility ShowAddAudio
    {
        get
        {
            if (MdNote.MAud == null)
                return ShowUserAccess;

            return UI.Visibility.Collapsed;
        }
    }
    public UI.Visibility ShowNewAudio
    {
        get
        {
            if (MdNote.MAud != null)
                return ShowUserAccess;

            return UI.Visibility.Collapsed;
        }
    }
    public UI.Visibility ShowAddDescription
    {
        get
        {
            if (string.IsNullOrWhiteSpace(MdNote.Text))
                return ShowUserAccess;

            return UI.Visibility.Collapsed;
        }
    }
    public UI.Visibility ShowEditDescription
    {
        get
        {
            if (!string.IsNullOrWhiteSpace(MdNote.Text))
                return ShowUserAccess;

            return UI.Visibility.Collapsed;
        }
    }
    public UI.Visibility ShowAddSlide
    {
        get
        {
            if (MdNote.Slide == null)
                return ShowBtSlide;

            return UI.Visibility.Collapsed;
        }
    }
    public UI.Visibility ShowEditSlide
    {
        get
        {
            if (MdNote.Slide != null)
                return ShowBtSlide;

            return UI.Visibility.Collapsed;
        }
    }
    public UI.Visibility ShowCADOptions
    {
        get
        {
            if (!Controller.IsDesktop)
                return ShowUserAccess;

            return UI.Visibility.Collapsed;
        }
    }
    public UI.Visibility ShowRemoveAudio
    {
        get
        {
            if (MdNote.MAud != null)
                return ShowUserAccess;

            return UI.Visibility.Collapsed;
        }
    }
    public UI.Visibility ShowRemoveText
    {
        get
        {
            if (!string.IsNullOrWhiteSpace(MdNote.Text))
                return ShowUserAccess;

            return UI.Visibility.Collapsed;
        }
    }
    public UI.Visibility ShowRemoveRep
    {
        get
        {
            if (Slide != null)
                return ShowUserAccess;

            return UI.Visibility.Collapsed;
        }
    }
    #endregion

    /// <summary>
    /// Local notebooks allow editing on every note. Other notebooks allow it only when the note's
    /// user account equals the current user's.
    /// </summary>
    public UI.Visibility ShowUserAccess
    {
        get
        {
            if (Parent.Notebook.NoteStyle == enNoteType.Local)
            {
                return UI.Visibility.Visible;
            }
            if (MdNote.User.Account == Controller.UserCurrent.Account)
            {
                return UI.Visibility.Visible;
            }
            return UI.Visibility.Collapsed;
        }
    }
    /// <summary>
    /// Reading this drives the palette's progress dialog while vmProg exists. Each note reports its
    /// title and its index in LstNotes. Reading the last note in LstNotes ends the wait and clears
    /// vmProg, so notes read after it report nothing.
    /// </summary>
    public System.Windows.Media.Imaging.BitmapImage Thumbnail
    {
        get
        {
            if (this.Notebook.Palette.vmProg != null)
            {
                if (this == Notebook.LstNotes.Last())
                {
                    this.Notebook.Palette.vmProg.EndWaiting();
                    this.Notebook.Palette.vmProg = null;
                }
                else
                {
                    this.Notebook.Palette.vmProg.ChangeStatus(LSTR.TTip_Gerando_thumbnail_de + TitleToShow);
                    this.Notebook.Palette.vmProg.ChangeProgress(this.Notebook.LstNotes.IndexOf(this));
                }
            }
            return Slide?.Thumbnail;
        }
    }

    #endregion
    #region Context Menu
    #region Remove
    /// <summary>
    /// Each read returns a new RelayCommand. The command parameter is ignored here and in every
    /// command below.
    /// </summary>
    public virtual ICommand icmdRemove
    {
        get { return new RelayCommand(RemoveNote); }
    }
    private void RemoveNote(object ob)
    {        
        Remove();
    }
    #endregion
    #region Clone
    public virtual ICommand icmdClone
    {
        get { return new RelayCommand(ClonNote); }
    }
    private void ClonNote(object ob)
    {
        Clone();
    }
    #endregion
    #region AddSubnote
    public virtual ICommand icmdAddSubnote
    {
        get { return new RelayCommand(AddSubnoteTag); }
    }
    private void AddSubnoteTag(object ob)
    {
        AddSubnote();
    }
    #endregion
    #region SetAudio
    public virtual ICommand icmdSetAudio
    {
        get { return new RelayCommand(SetAudioTag); }
    }
    private void SetAudioTag(object ob)
    {
        SetAudio();
    }
    #endregion
    #region PlayPauseStopAudio
    public virtual ICommand icmdPlayPauseStopAudio
    {
        get { return new RelayCommand(PlayPauseStopAudio); }
    }
    private void PlayPauseStopAudio(object ob)
    {
        PlayPauseStop();
    }
    #endregion
    #region RemoveAudio
    public virtual ICommand icmdRemoveAudio
    {
        get { return new RelayCommand(RemoveAudioTag); }
    }
    private void RemoveAudioTag(object ob)
    {
        RemoveAudio();
    }
    #endregion
    #region SetText
    public virtual ICommand icmdSetText
    {
        get { return new RelayCommand(SetTextTag); }
    }
    private void SetTextTag(object ob)
    {
        SetText();
    }
    #endregion
    #region RemoveText
    public virtual ICommand icmdRemoveText
    {
        get { return new RelayCommand(RemoveTextTag); }
    }
    private void RemoveTextTag(object ob)
    {
        RemoveText();
    }
    #endregion
    #region SetScene
    public virtual ICommand icmdSetFile
    {
        get { return new RelayCommand(SetFiles); }
    }
    private void SetFiles(object ob)
    {
        SetFile();
    }
    #endregion
    #region SetRepresentations
    public virtual ICommand icmdSetRepresentations
    {
        get { return new RelayCommand(SetRepresentationsTag); }
    }
    private void SetRepresentationsTag(object ob)
    {
        SetCADSlide();
    }
    #endregion
    #region RemoveRepresentations
    public virtual ICommand icmdRemoveRepresentations
    {
        get { return new RelayCommand(RemoveRepresentationsTag); }
    }
    private void RemoveRepresentationsTag(object ob)
    {
        RemoveSlide();
    }
    #endregion
    #region RelinkDlg
    public virtual ICommand icmdRelinkDlg
    {
        get { return new RelayCommand(RelinkDlgTag); }
    }
    private void RelinkDlgTag(object ob)
    {
        Slide?.RelinkDlg();
    }
    #endregion
    #endregion
    #region SAVE & CONTROLLER
    public void SaveDB()
    {
        MdNote.SaveDB();
    }
    /// <summary>
    /// When the audio group is visible and playAudio is true, PlayPauseStop runs, which pauses
    /// audio that is already playing. The slide shown is the nearest one up the tree. Two child
    /// notes under the same slide-bearing parent share a NoteName, so moving between them does not
    /// show it again. With no slide anywhere, the current one is cancelled.
    /// </summary>
    public void ShowScene(bool playAudio)
    {
        VMSlide vms = this.SlideParent;
        if (this.ShowAudioGroup == UI.Visibility.Visible && playAudio)
        {
            PlayPauseStop();
        }
        if (vms != null)
        {
            if (Controller._vmSlide == null || Controller._vmSlide.NoteName != vms.NoteName)
            {
                vms.Clone().Show();
            }
        }
        else
        {
            Controller._vmSlide?.Cancel();
        }

    }
    #endregion
    #region Methods MENU

    #region Add Text
    /// <summary>
    /// With no text, the prompt is written straight into the model, bypassing the Text setter, so
    /// nothing is saved until the user edits it.
    /// </summary>
    public void SetText()
    {
        if (Text == null)
        {
            MdNote.Text = LSTR.Básico_Inserir_descrição;
            FirePropertyChanged(nameof(Text));
        }        

        this.AtualizeLayout();
        Notebook.WasChangend = true;
        this.ShowTextBox = UI.Visibility.Visible;
        // Passing through false before true makes a binding see a fresh change to focused, even
        // when the flag was already true.
        IsFocused = false;
        IsFocused = true;
        FirePropertyChanged(nameof(ShowTextGroup));
    }
    #endregion
    #region Remove Text
    /// <summary>
    /// Goes through the Text setter, so the removal is saved and the notebook is marked changed.
    /// </summary>
    public void RemoveText()
    {
        this.Text = null;        
        this.AtualizeLayout();
        Notebook.WasChangend = true;
        FirePropertyChanged(nameof(ShowTextGroup));
    }
    #endregion

    #region Add Audio
    /// <summary>
    /// Any playback is released first. Holding either Shift key imports an audio file, and
    /// otherwise recording starts.
    /// </summary>
    public void SetAudio()
    {
        FinalizeAudio();

        if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
        {
            FW.OpenFileDialog dlg = new FW.OpenFileDialog();
            dlg.Title = LSTR.Título_Load_audio_for_nota;
            dlg.Filter = LSTR.Filtro_Arquivo_de_audio_para_import;
            if (dlg.ShowDialog() == FW.DialogResult.OK)
            {
                // A fresh MDAudio replaces both a missing one and one whose earlier attempt found
                // no microphone.
                if ((MdNote.MAud == null) || MdNote.MAud.Rec.MicNotFound)
                {
                    MdNote.MAud = new MDAudio(this.MdNote);
                }

                // The chosen file overwrites the note's audio path. Opening it once fills
                // MAud.Time with its length, and finalizing then disposes the reader and player
                // before the file is added to the database.
                File.Copy(dlg.FileName, MdNote.MAud.FilePathMP3, overwrite: true);
                InitializeAudio();
                FinalizeAudio();
                MdNote.MAud.AddFileDb();
                SaveDB();
                ButtonAudio = StateAudio.Stoped;
            }
        }
        else
        {
            if ((MdNote.MAud == null) || MdNote.MAud.Rec.MicNotFound)
            {
                MdNote.MAud = new MDAudio(this.MdNote);
            }
            // The fresh MDAudio still reports no microphone, so the message is shown and the
            // method returns before the layout refresh.
            if (MdNote.MAud.Rec.MicNotFound)
            {
                VICustomMessage.ShowDialog(
                    LSTR.MSG_Não_foi_possivel_localizar_un, 
                    enButtonsOpt.OK, 
                    GenericUtils.GetImageFromRD("_ImgVectorAttention", 90));
                return;
            }

            MdNote.MAud.Record();
            ButtonAudio = StateAudio.Recording;
            // The timer lets TimeToShow follow the wave writer's growing length while recording.
            TimerUpdateProgress();
        }
        
        // Both branches reach here, including an import whose dialog was cancelled.
        this.AtualizeLayout();
        Notebook.WasChangend = true;
        FirePropertyChanged(nameof(ShowAudioGroup));
    }
    #endregion
    #region Play/Pause/Stop Audio
    /// <summary>
    /// Four cases in order. Recording is stopped and stored. Playing pauses. Paused resumes. With
    /// no player, or a stopped one, the audio is loaded and played from the start.
    /// </summary>
    public void PlayPauseStop()
    {
        if (ButtonAudio == StateAudio.Recording)
        {
            MdNote.MAud.StopRecord();
            ButtonAudio = StateAudio.Stoped;
            // Load then release fills the stored length and frees the file before it goes to the
            // database. With the player gone, the next timer tick refreshes the time once and
            // stops the timer.
            InitializeAudio();
            FinalizeAudio();
            MdNote.MAud.AddFileDb();
            SaveDB();
            TimerUpdateProgress();
        }
        else if (Player != null && Player.PlaybackState == PlaybackState.Playing)
        {
            Player.Pause();
            ButtonAudio = StateAudio.Paused;
        }
        else if (Player != null && Player.PlaybackState == PlaybackState.Paused)
        {
            // Here StopAudioPlaying receives this note, while the fresh-start branch passes null.
            this.Notebook.Palette.StopAudioPlaying(this);

            Player.Play();
            ButtonAudio = StateAudio.Playing;
            FirePropertyChanged(nameof(CurrentProgress));
            TimerUpdateProgress();
        }
        else if (Player == null || Player.PlaybackState == PlaybackState.Stopped)
        {
            this.Notebook.Palette.StopAudioPlaying(null);

            if (this.MdNote.MAud != null)
            {
                // If loading fails, Player stays null and the button state is left as it was.
                InitializeAudio();
                if (this.Player != null)
                {
                    this.Player.Play();
                    ButtonAudio = StateAudio.Playing;
                    FirePropertyChanged(nameof(CurrentProgress));
                    TimerUpdateProgress();
                }
            }
            // Sets the notebook's selection directly, so it skips the IsSelected setter and its 20
            // ms window, then raises the notebook's change itself.
            if (Notebook.SelectedNote != this)
            {
                Notebook.SelectedNote = this;
                Notebook.FirePropertyChanged(nameof(Notebook.SelectedNote));
            }
        }
    }
    /// <summary>
    /// When the audio file is missing locally, it is first downloaded from the audio table, keyed
    /// by the note Id, to the same path. Any failure inside the try shows a message instead of
    /// throwing.
    /// </summary>
    public void InitializeAudio()
    {
        if (!File.Exists(MdNote.MAud?.FilePathMP3))
        {
            ALiteDB.CRUD.DownloadFile(this.Notebook.DBTempConnection, LSTR.Básico_TBAudios, MdNote.Id.ToString(), MdNote.MAud.FilePathMP3);
        }
        try
        {
            FinalizeAudio();

            // Releases any earlier reader and player first, so only one pair per note holds the
            // file.
            AFileReader = new AudioFileReader(MdNote.MAud.FilePathMP3);
            Player = new WaveOutEvent();
            Player.Volume = 1f;
            CurrentProgress = 0;
            Player.Init(aFileReader);
            // The stored length string is what TimeToShow shows once playback is stopped.
            MdNote.MAud.Time = AFileReader.TotalTime.ToString(LSTR.FT_Tempo_Audio);
            FirePropertyChanged(nameof(TimeToShow));
            FirePropertyChanged(nameof(AudioTotalTime));
        }
        catch
        {
            VICustomMessage.ShowDialog(
                LSTR.MB_Falha_ao_inicializar_reproduto, 
                enButtonsOpt.OK,
                GenericUtils.GetImageFromRD("_ImgVectorAttention", 60));
        }
    }
    /// <summary>
    /// Disposes and clears both objects. A second call does nothing. The button state is reset only
    /// when a player existed.
    /// </summary>
    public void FinalizeAudio()
    {
        if (AFileReader != null)
        {
            AFileReader.Dispose();
            AFileReader = null;
        }
        if (Player != null)
        {
            Player.Dispose();
            Player = null;
            ButtonAudio = StateAudio.Stoped;
        }
    }
    /// <summary>
    /// Runs on every timer tick. When the player has stopped on its own and no recording is
    /// running, the button returns to stopped. For example, a 30 s file at 30 s is rewound to 0 and
    /// the timer ends.
    /// </summary>
    public void ChageButtonImageAfterPlay()
    {

        if (this.Player != null && this.Player.PlaybackState == PlaybackState.Stopped && ButtonAudio != StateAudio.Recording)
        {
            ButtonAudio = StateAudio.Stoped;
            if (CurrentProgress == AudioTotalTime)
            {
                CurrentProgress = 0;
                timer.Stop();
                FirePropertyChanged(nameof(TimeToShow));
                FirePropertyChanged(nameof(CurrentProgress));                
            }
        }
        // With no player, as after a recording stops, one tick refreshes the time and ends it.
        else if (this.Player == null && ButtonAudio != StateAudio.Recording)
            timer.Stop();
    }
    /// <summary>
    /// Handlers are attached after Start, but DispatcherTimer ticks on the same dispatcher thread,
    /// so no tick runs until this method returns.
    /// </summary>
    public void TimerUpdateProgress()
    {
        // Each call stops the last timer before making a new one, so only one ever ticks.
        timer?.Stop();
        // 300 ms between refreshes of the time text, progress and button state.
        timer = new DispatcherTimer() {
            Interval = TimeSpan.FromMilliseconds(300)
        };
        timer.Start();
        timer.Tick += (g, h) => FirePropertyChanged(nameof(TimeToShow));
        timer.Tick += (g, h) => FirePropertyChanged(nameof(CurrentProgress));
        timer.Tick += (g, h) => ChageButtonImageAfterPlay();
    }
    #endregion
    #region Remove Audio
    /// <summary>
    /// Reached from a button that ShowRemoveAudio shows only when audio exists, so MAud is set
    /// here. The audio is stopped and released before its stored file is deleted and the model link
    /// is cleared.
    /// </summary>
    public void RemoveAudio()
    {
        if (Player != null && Player.PlaybackState == PlaybackState.Playing)
        {
            Player.Stop();
        }
        FinalizeAudio();

        MdNote.MAud.DeleteFileDb();
        MdNote.MAud = null;
        SaveDB();
        AtualizeLayout();
        Notebook.WasChangend = true;
        FirePropertyChanged(nameof(ShowAudioGroup));
    }
    #endregion

    #region Set Files
    /// <summary>
    /// Uses the localized filter string as is. A cancelled dialog changes nothing.
    /// </summary>
    public void SetFile()
    {
        FW.OpenFileDialog dlg = new FW.OpenFileDialog();        
        dlg.Filter = LSTR.Básico_Regex;
        if (dlg.ShowDialog() == FW.DialogResult.OK)
        {
            if (this.Slide == null)
            {
                // The Slide setter raises ShowAddSlide before MdNote.Slide is linked on the next
                // line. The later AtualizeLayout raises it again once the model link is set.
                this.Slide = new VMSlide(new MDSlide(this.MdNote), this);
                this.MdNote.Slide = this.Slide.MdSlide;
                this.Slide.IsEditMode = true;
            }

            // Each chosen file gets a new context that replaces the slide's context in both the
            // model and the view model.
            MDContextBase mdcontext = new(this.Slide.MdSlide);
            mdcontext.AbsoluteFilePath = dlg.FileName;
            this.Slide.MdSlide.Context = mdcontext;
            this.Slide.Context = new VMContextBase(mdcontext, this.Slide);

            SaveDB();
            AtualizeLayout();
            this.Notebook.WasChangend = true;
        }
    }
    #endregion
    #region Set Cad Files
    /// <summary>
    /// Outside desktop mode the CheckLiluia call must pass first. The slide built here is shown in
    /// edit mode but is not stored on the note. SaveCADSlid is the method that links a slide whose
    /// context differs from the note's own.
    /// </summary>
    public void SetCADSlide()
    {
        if (!Controller.IsDesktop)
        {
            if (!AtobaCore.CheckLiluia(LSTR.Estado_CAD_NoSupported, null))
            {
                return;
            }
        }
            
        VMSlide vmsReturn = null;

        if (this.Slide == null)
        {
            MDSlide mdSlide = new MDSlide(this.MdNote);
            // The current document is set only outside desktop mode.
            MDContextCAD mdContext = new MDContextCAD(mdSlide, SetCurDoc: !Controller.IsDesktop);
            mdContext.SetLayout();
            mdSlide.Context = mdContext;

            vmsReturn = new VMSlide(mdSlide, this);
            VMContextCAD vmContext = vmsReturn.Context as VMContextCAD;

            if (Controller.IsDesktop)
            {
                if (Controller._vmSlide?.Context is VMContextCAD)
                {
                    VMContextCAD vmCad = Controller._vmSlide.Context as VMContextCAD;
                    // With a CAD slide already showing, the new slide copies its context and
                    // background, so it starts from the current view.
                    vmContext.MdContextBase = vmCad.MdContextBase.Clone(forEdition: false);
                    MDCanvasImage MDbackground = Controller._vmSlide.CanvBackGround.Model.Clone(false) as MDCanvasImage;
                    vmsReturn.MdSlide.LstCanvasObj.Add(MDbackground);
                    vmsReturn.LstCanvasObj.Add(new VMCanvasImage(MDbackground, vmsReturn));
                }
                else
                {
                    // With no CAD slide showing, a default 0,0 to 100,100 zoom window is used.
                    vmContext.FirstZoomCadPt = new UI.Point(0, 0);
                    vmContext.SecondZoomCadPt = new UI.Point(100, 100);
                }
            }
            else
            {
                // Outside desktop mode, the zoom comes from the current CAD view instead.
                vmContext.SetZoomBasedOnCurrentCadView();
            }
        }
        else
        {
            // An existing slide is edited as a clone, so the note's own slide changes only when
            // saved.
            vmsReturn = new VMSlide(this.slide.MdSlide.Clone(true), this);
        }

        this.AtualizeLayout();
        vmsReturn.ShowSlide();
        vmsReturn.IsEditMode = true;
    }
    /// <summary>
    /// Adopts the context's slide when it differs from the note's, in both the view model and the
    /// model, then sets the context on both. For the active context, the background is placed at
    /// 0,0 and sized to the controller slide's dWidth and dHeight before the CAD layout is set.
    /// </summary>
    public void SaveCADSlid(VMContextBase vmMartToBeSaved)
    {
        if (vmMartToBeSaved.SlideParent != slide)
        {
            this.Slide = vmMartToBeSaved.SlideParent;
            this.MdNote.Slide = vmMartToBeSaved.SlideParent.MdSlide;
        }
        this.Slide.Context = vmMartToBeSaved;
        this.MdNote.Slide.Context = vmMartToBeSaved.MdContextBase;

        if (this.slide.Context.IsActiveContext)
        {
            this.slide.CanvBackGround.Left = 0;
            this.slide.CanvBackGround.Top = 0;
            this.slide.CanvBackGround.Height = Controller._vmSlide.dHeight;
            this.slide.CanvBackGround.Width = Controller._vmSlide.dWidth;
            (this.slide.Context.MdContextBase as MDContextCAD).SetLayout();
        }

        AtualizeLayout();
        this.Notebook.WasChangend = true;
    }
    #endregion
    #region Remove Files
    /// <summary>
    /// Removal is left to the context. The Slide object itself stays on the note.
    /// </summary>
    public void RemoveSlide()
    {
        Slide?.Context.Remove();
        AtualizeLayout();
        this.Notebook.WasChangend = true;
    }
    #endregion
    #endregion
    #region ATUALIZE
    /// <summary>
    /// The derived values read model fields directly and get no notice when the model changes, so
    /// every one is raised again after each edit.
    /// </summary>
    public void AtualizeLayout()
    {
        FirePropertyChanged(nameof(ShowTextGroup));
        FirePropertyChanged(nameof(ShowAudioGroup));
        FirePropertyChanged(nameof(ShowAddAudio));
        FirePropertyChanged(nameof(ShowNewAudio));
        FirePropertyChanged(nameof(ShowAddDescription));
        FirePropertyChanged(nameof(ShowEditDescription));
        FirePropertyChanged(nameof(ShowAddSlide));
        FirePropertyChanged(nameof(ShowEditSlide));
        FirePropertyChanged(nameof(ShowRemoveAudio));
        FirePropertyChanged(nameof(ShowRemoveRep));
        FirePropertyChanged(nameof(ShowRemoveText));
        FirePropertyChanged(nameof(Text));
        FirePropertyChanged(nameof(ShowTextBox));
        FirePropertyChanged(nameof(ShowSlide));
        FirePropertyChanged(nameof(ShowWarning));
        FirePropertyChanged(nameof(ShowCADOptions));
    }
    #endregion
    #endregion
    /// <summary>
    /// Preorder step. With children A1 and A2 under A, A1 returns A2. A2 with no children asks A
    /// for its next note with false, so the walk does not go back into A's own children. A root
    /// note with no children returns null.
    /// </summary>
    public VMNote GetNext(bool considerChildrem)
    {
        if (considerChildrem && Children.Count > 0)
        {
            return Children.First();
        }
        else if (this.Parent != null)
        {
            // A null from Next is treated as this being the last sibling, and the walk climbs
            // instead.
            VMNote vmNext = this.Parent.Children.ToList().Next(this);
            if (vmNext != null)
            {
                return vmNext;
            }
            else
            {
                return this.Parent.GetNext(false);
            }
        }

        return null;
    }
    /// <summary>
    /// Returns the previous sibling's deepest last note. For example, before B, with A holding A1
    /// and A2, it returns A2, or A itself when A is collapsed and onlyIfExpanded is true. The first
    /// child returns its parent, and the root returns null.
    /// </summary>
    public VMNote GetPrevius(bool onlyIfExpanded)
    {
        if (this.Parent != null)
        {
            VMNote vmPrevious = this.Parent.Children.ToList().Previous(this);
            if (vmPrevious != null)
            {
                return vmPrevious.GetLastNote(onlyIfExpanded);
            }
            else
            {
                return this.Parent;
            }
        }

        return null;
    }
    /// <summary>
    /// At each level the descent stops at a collapsed note when onlyIfExpanded is true. The descent
    /// follows only the last child.
    /// </summary>
    public VMNote GetLastNote(bool onlyIfExpanded)
    {
        VMNote lastParent = this;
        if (onlyIfExpanded && !lastParent.IsExpanded)
            return lastParent;

        VMNote lastChild = Children.LastOrDefault();
        if (lastChild != null)
            lastParent = lastChild.GetLastNote(onlyIfExpanded);

        return lastParent;
    }
    /// <summary>
    /// Depth-first preorder. For A holding A1 (with A11) and A2, passing true gives A, A1, A11, A2,
    /// and passing false leaves out A only.
    /// </summary>
    public List<VMNote> GetAllNotes(bool includHinself)
    {
        List<VMNote> lst = new();
        if (includHinself)
        {
            lst.Add(this);
        }
        foreach (var item in this.Children)
        {
            lst.Add(item);
            lst.AddRange(item.GetAllNotes(false));
        }
        return lst;
    }
    #region ContextMenu METHODS


    #region AddSubnote
    /// <summary>
    /// Does nothing unless the login check passes. The new note is added as a child of this one.
    /// </summary>
    public void AddSubnote()
    {
        if (!AtobaCore.CheckIfUserIsLoged(LSTR.Estado_AddSubNote))
        {
            return;
        }
        this.Notebook.AddNote(this, addAsChild: true);
    }
    #endregion
    #region Clone
    /// <summary>
    /// The clone is inserted just after the original in both the model's and the view model's
    /// parent lists, so the two lists stay in the same order. It is selected directly through the
    /// notebook, then order and numbers are rebuilt.
    /// </summary>
    public void Clone()
    {
        if (!AtobaCore.CheckIfUserIsLoged(LSTR.Msg_Estado_CloneNote))
        {
            return;
        }
        MDNote mdClone = this.MdNote.Clone();
        this.MdNote.Parent.Children.Insert(this.MdNote.Parent.Children.IndexOf(this.MdNote) + 1, mdClone);

        VMNote vmClone = new VMNote(mdClone, this.Notebook);
        this.Parent.Children.Insert(this.Parent.Children.IndexOf(this) + 1, vmClone);

        this.Notebook.SelectedNote = vmClone;
        
        this.MdNote.Parent.UpdateOrder();

        this.Notebook.WasChangend = true;

        this.Notebook.UpdateNoteNumbers();
    }
    #endregion
    #region Remove
    /// <summary>
    /// If any note is selected, this note's slide is cancelled and the current selection is
    /// cleared. That selection may be another note, and clearing it still goes through the 20 ms
    /// window.
    /// </summary>
    public void Remove()
    {
        if (this.Notebook.SelectedNote != null)
        {
            this.Slide?.Cancel();
            this.Notebook.SelectedNote.IsSelected = false;
            FirePropertyChanged(nameof(IsSelected));
        }

        // The list is made before removing and walked deepest first, so every sub-note still finds
        // its parent and leaves the notebook file before the note above it is detached.
        foreach (VMNote vmNoteToBeRemoved in Enumerable.Reverse(this.GetAllNotes(true)))
        {
            VMNote parent = vmNoteToBeRemoved.Parent;
            // Only the root note has no parent. Removing the root skips the root itself, while
            // every descendant is still removed.
            if (parent != null)
            {
                // Each note's audio is released before its record is deleted and it is detached
                // from both lists, after which the parent's order is rebuilt.
                vmNoteToBeRemoved.FinalizeAudio();
                vmNoteToBeRemoved.MdNote.DeleteNoteFromDB();
                parent.Children.Remove(vmNoteToBeRemoved);                
                vmNoteToBeRemoved.MdNote.Parent.Children.Remove(vmNoteToBeRemoved.MdNote);
                parent.MdNote.UpdateOrder();
                parent.FirePropertyChanged(nameof(VMNote.Children));
            }
        }

        this.Notebook.WasChangend = true;

        // Numbers are rebuilt once, after every removal.
        this.Notebook.UpdateNoteNumbers();
    }
    #endregion
    #endregion
}
