namespace pelsaZo.Database

{
    /// <summary>
    /// Default settings for the local database file. The defaults point at pelsaZo.db with pooling
    /// capped at 20 connections.
    /// </summary>
    public class ConnectionManagerConfiguration
    {
        public string DatabaseName { get; set; } = "pelsaZo.db";
        public string Password { get; set; } = "";
        public string ConnectionString { get; set; } = "Data Source=pelsaZo.db;File Mode=Read Write;Persist Security Info=False;datetimeformat=CurrentCulture;Pooling=true;Max Pool size=20;";
        public ConnectionManagerConfiguration()
        { }

        /// <summary>
        /// Rebuilds the connection string from dbName. The password is stored but not placed in the
        /// string.
        /// </summary>
        public ConnectionManagerConfiguration(string dbName, string password)
        {
            DatabaseName = dbName;
            Password = password;
            ConnectionString = "Data Source=" + DatabaseName + ";File Mode=Read Write;Persist Security Info=False;datetimeformat=CurrentCulture;Pooling=true;Max Pool size=20;";
        }
    }
}
