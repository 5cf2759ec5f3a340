namespace Zennetro.ViewModel
{
    /// <summary>
    /// Message texts of the slide: the relink question and the unsaved-changes question.
    /// </summary>
    public partial class VMSlide
    {
        const string Get_Wng_Msg_24 = "The drawing of this slide was found neither at\n";
        const string Get_Wng_Msg_25 = "\nnor at\n";
        const string Get_Wng_Msg_26 = "\nDo you want to pick its new location?";
        const string WngMsg30 = "The drawing of this slide was not found at\n";
        const string WngMsg_2 = "The slide of the note '";
        /// <summary>The placeholder text of a note without a description.</summary>
        const string WngMsg_7 = LSTR.Básico_Inserir_descrição;
    }
}
