namespace Arsenal.Core.Utils
{
    /// <summary>
    /// Storage names of the notebook database that the drawing manager reads.
    /// </summary>
    public static class DBMakitConsts
    {
        public static class BLOB
        {
            /// <summary>The file storage holding each drawing slide's saved drawing part.</summary>
            public const string COLL = Zennetro.Model.MDNotebook.BlocksTable;
        }
    }
}
