namespace Zennetro.Service.Services
{
    /// <summary>
    /// Collection names of the notebook and settings databases: every writer and the loader
    /// (VMPalette) use these; a notebook's users and avatars go under MDUser.UserTable and
    /// MDUser.UserImagesTable.
    /// </summary>
    public static class MDBTables
    {
        public const string TableMDNote = Zennetro.Model.MDNotebook.TableNotes;
        public const string TableMDNotebook = "Notebooks";
        public const string TableMDSettings = "Settings";
    }
}
