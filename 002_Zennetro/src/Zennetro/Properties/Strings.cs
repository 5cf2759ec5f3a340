using System.Collections.Generic;

namespace Zennetro
{
    /// <summary>
    /// Texts of the note view model. FT_Tempo_Audio is a TimeSpan format, Básico_Regex and
    /// Filtro_Arquivo_de_audio_para_import are file-dialog filters, and Básico_TBAudios is the
    /// file storage of the notes' audio (the one MDAudio stores into).
    /// </summary>
    public static class LSTR
    {
        public const string Básico_Autor = "\nAuthor: ";
        public const string Básico_Caderno = "Note ";
        public const string Básico_Conta = "\nAccount: ";
        public const string Básico_Inserir_descrição = "Insert a description";
        public const string Básico_Modificado = "\nModified: ";
        public const string Básico_Nova_nota = "New note";
        public const string Básico_Regex = "All files (*.*)|*.*";
        public static string Básico_TBAudios => global::dz.fa.aL();
        public const string Básico_às = " at ";
        public const string Estado_AddSubNote = "Add sub-note is off!";
        public const string Estado_CAD_NoSupported = "Drawing slides are off!";
        public const string FT_Tempo_Audio = @"mm\:ss";
        public const string Filtro_Arquivo_de_audio_para_import = "Audio files|*.wav;*.mp3";
        public const string MB_Falha_ao_inicializar_reproduto = "The audio player could not be started.";
        public const string MSG_Não_foi_possivel_localizar_un = "No microphone was found.";
        public const string Msg_Estado_CloneNote = "Clone note is off!";
        public const string PlaceHolder_Number = "[%Number%]";
        public const string TTip_Continuar_reprodução = "Continue playing";
        public const string TTip_Gerando_thumbnail_de = "Generating the thumbnail of ";
        public const string TTip_Gravar_Alt = "Record (Alt)";
        public const string TTip_Parar_gravação = "Stop recording";
        public const string TTip_Parar_reprodução = "Stop playing";
        public const string Título_Load_audio_for_nota = "Load audio for the note";
    }

    /// <summary>
    /// Texts of the notebook view model by key; an unknown key gives the key itself.
    /// </summary>
    public static class LocalizationManager
    {
        static readonly Dictionary<string, string> texts = new Dictionary<string, string>
        {
            ["NoteVM_CantCopyOtherUsers"] = "Only your own notes can be moved.",
            ["NoteVM_SelectNoteToDelete"] = "Select the note to delete.",
            ["NotebookVM_SaveChangesOn"] = "Save the changes to the notebook '",
            ["NotebookVM_SaveChangesOff"] = "'?",
        };

        public static string GetString(string key) => texts.TryGetValue(key, out var text) ? text : key;
    }

    /// <summary>Image keys and texts of the slide messages.</summary>
    public static class TH_Images
    {
        public const string slide_button_16 = "slide_button_16";
        public const string but_Ok = "but_Ok";
        public const string wng_Msg_5 = "wng_Msg_5";
        public const string wng_Msg_24 = "The drawing of this slide is not open.";
    }

    public static class TH_Insert_Program_Image
    {
        public const string unlink_16 = "unlink_16";
    }

    public static class TH_Insert_Program_Dlg
    {
        public const string btn_exibir = "Discard changes";
        public const string but_Cancel = "Cancel";
        public const string btlink_unlink = "Relink";
        public const string text23 = "' was changed. Save the changes?";
    }
}
