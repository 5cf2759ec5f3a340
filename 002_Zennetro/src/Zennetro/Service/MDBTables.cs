namespace Zennetro.Service.Services
{
    /// <summary>
    /// Collection names of the notebook and settings databases. A note is inserted into "Note"
    /// and the notebook record into "Notebooks", so updates go to the same collections.
    /// </summary>
    public static class MDBTables
    {
        public const string TableMDNote = "Note";
        public const string TableMDNotebook = "Notebooks";
        public const string TableMDSettings = "Settings";
    }
}
