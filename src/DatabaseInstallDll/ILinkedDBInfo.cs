namespace DatabaseInstallDll
{
    /// <summary>
    /// Tells the addLinkedDB.sql step which server and database to link, and the login to use.
    /// </summary>
    public interface ILinkedDBInfo
    {
        void GetLinkedDBInfo(out string DatabaseInstance, out string DatabaseName, out string UserName, out string Pwd);
    }
}
