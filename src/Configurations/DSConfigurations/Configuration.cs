using System;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Security;
using DSReportConfig;

namespace RenteZo
{
    /// <summary>
    /// The settings of SysazoAuditor, kept in configuration.dat: the file server name and the
    /// connection strings of the central and the destination SQL Server databases.
    /// </summary>
    public class Configuration
    {
        private const string ConfigurationFile = "configuration.dat";

        public string ServerName { get; set; }

        public string ConfigurationSqlConnectionString { get; set; }

        public string DestinationSqlConnectionString { get; set; }

        public DatabaseConfiguration CentralSqlDatabaseConfiguration { get; private set; }

        public DatabaseConfiguration DestinationDatabaseConfiguration { get; private set; }

        /// <summary>
        /// Writes the settings; the connection strings hold passwords, so they are encrypted.
        /// </summary>
        /// <returns>false if the file could not be written</returns>
        public bool SaveConfiguration()
        {
            try
            {
                File.WriteAllText(ConfigurationFile, string.Join(Common.Separator, ServerName,
                    Common.EncryptString(ConfigurationSqlConnectionString), Common.EncryptString(DestinationSqlConnectionString)));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the settings back, with the database settings taken out of the connection strings.
        /// </summary>
        /// <returns>false if the file is missing or can't be read back</returns>
        public bool LoadConfiguration()
        {
            try
            {
                string[] fields = File.ReadAllText(ConfigurationFile).Split(new[] { Common.Separator }, StringSplitOptions.None);
                if (fields.Length != 3)
                {
                    return false;
                }
                ServerName = fields[0];
                ConfigurationSqlConnectionString = Common.DecryptString(fields[1]);
                DestinationSqlConnectionString = Common.DecryptString(fields[2]);
                CentralSqlDatabaseConfiguration = new DatabaseConfiguration(ConfigurationSqlConnectionString);
                DestinationDatabaseConfiguration = new DatabaseConfiguration(DestinationSqlConnectionString);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// The settings of one SQL Server database, read out of its connection string.
    /// </summary>
    public class DatabaseConfiguration
    {
        public DatabaseConfiguration(string connectionString)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
            ServerName = builder.DataSource;
            DatabaseName = builder.InitialCatalog;
            UseWindowsAuthentication = builder.IntegratedSecurity;
            UserName = builder.UserID;
            Password = new NetworkCredential(string.Empty, builder.Password).SecurePassword;
        }

        public string ServerName { get; private set; }

        public string DatabaseName { get; private set; }

        public bool UseWindowsAuthentication { get; private set; }

        public string UserName { get; private set; }

        public SecureString Password { get; private set; }
    }
}
