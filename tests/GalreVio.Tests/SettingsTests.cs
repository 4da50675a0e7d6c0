/*
 * Checks the settings round trip, the handling of an unusable file, name validation and page
 * switching by driving Configuration and ViewModel without a window. Configuration reads and
 * writes configuration.dat in the current folder, so each test gets its own temporary folder as
 * the current directory: the constructor creates it and switches there, and Dispose switches back
 * and deletes it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using RenteZo;
using Xunit;

namespace GalreVio.Tests
{
    /// <summary>
    /// The settings jobs that run without WPF, through the ViewModel as App makes it. ViewModel reads
    /// configuration.dat from the current folder: each test runs in a new folder, all in this one class.
    /// </summary>
    public class SettingsTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the folder that was
        /// current before the switch, for Dispose to return to.
        /// </summary>
        private readonly string _previousFolder = Directory.GetCurrentDirectory();
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public SettingsTests()
        {
            Directory.CreateDirectory(_folder);
            Directory.SetCurrentDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(_previousFolder);
            // The recursive delete also removes configuration.dat, including the directory of that
            // name made by the second test.
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void SavedSettingsComeBackInEditMode()
        {
            // the connection strings as ViewModel.CreateConnectionString writes them
            var central = new SqlConnectionStringBuilder { DataSource = @"SQL01\CENTRAL", InitialCatalog = "AuditorConfig", UserID = "auditor", Password = "Pa55;w0rd" };
            // Integrated security puts no user ID in this string, so the view model is expected to
            // show an empty user name for the destination.
            var destination = new SqlConnectionStringBuilder { DataSource = "SQL02", InitialCatalog = "AuditorResults", IntegratedSecurity = true };
            var configuration = new Configuration
            {
                ServerName = "FILESRV01",
                ConfigurationSqlConnectionString = central.ConnectionString,
                DestinationSqlConnectionString = destination.ConnectionString
            };
            Assert.True(configuration.SaveConfiguration());
            // SaveConfiguration encrypts both connection strings, so the plain password must not
            // show up anywhere in the file.
            Assert.DoesNotContain("Pa55", File.ReadAllText("configuration.dat"));

            var viewModel = new ViewModel();
            var passwords = new List<LoadDbPasswordToViewEventArgs>();
            viewModel.LoadDbPasswordToView += passwords.Add;
            // Only the central database uses SQL authentication here, so exactly one password
            // event is expected, and it is flagged for the central database.
            viewModel.LoadDbPasswordToViewMethod();

            Assert.True(viewModel.EditMode);
            Assert.True(viewModel.LeftNavigationVisible);
            Assert.Equal("FILESRV01", viewModel.ComputerName);
            Assert.Equal(@"SQL01\CENTRAL", viewModel.CentralizedSqlServerName);
            Assert.True(viewModel.BtnSqlAuthChecked);
            Assert.Equal("auditor", viewModel.CentralizedServerUserName);
            Assert.Equal("AuditorConfig", viewModel.SelectedCentralDbName);
            Assert.Equal("SQL02", viewModel.DestinationSqlServerName);
            Assert.True(viewModel.DestinationWinAuthChecked);
            Assert.Equal(string.Empty, viewModel.DestinationSqlServerUserName);
            Assert.Equal("AuditorResults", viewModel.SelectedDestinationDbName);
            LoadDbPasswordToViewEventArgs password = Assert.Single(passwords);
            Assert.True(password.ForCentralDatabase);
            // The event carries a SecureString, and NetworkCredential turns it back into plain
            // text for the comparison. The semicolon checks that the quoting done by
            // SqlConnectionStringBuilder survives saving and loading.
            Assert.Equal("Pa55;w0rd", new NetworkCredential(string.Empty, password.Password).Password);
        }

        [Fact]
        public void ConfigurationFileThatCannotBeUsedLeavesTheWizard()
        {
            // This text has no separator, so Split gives one field instead of three and
            // LoadConfiguration returns false.
            File.WriteAllText("configuration.dat", "not a configuration");
            var viewModel = new ViewModel();
            Assert.False(viewModel.EditMode);
            Assert.False(viewModel.LeftNavigationVisible);
            Assert.True(viewModel.BottomWizardPanelVisible);

            File.Delete("configuration.dat");
            // A directory with the file's name makes File.WriteAllText throw, and
            // SaveConfiguration catches that and returns false.
            Directory.CreateDirectory("configuration.dat");
            Assert.False(new Configuration { ServerName = "FILESRV01", ConfigurationSqlConnectionString = "", DestinationSqlConnectionString = "" }.SaveConfiguration());
        }

        [Fact]
        public void FileServerNameIsCheckedThroughDataErrorInfo()
        {
            var viewModel = new ViewModel();
            IDataErrorInfo errors = viewModel;
            viewModel.ComputerName = " ";
            // The indexer calls OnValidate, which checks the DataAnnotations attributes of
            // ComputerName and returns the first error message, or null when the value passes.
            Assert.Equal("Invalid server name.", errors["ComputerName"]);
            viewModel.ComputerName = "FILE|SRV";
            Assert.StartsWith("Machine name cannot contain", errors["ComputerName"]);
            viewModel.ComputerName = "FILESRV01";
            Assert.Null(errors["ComputerName"]);
        }

        [Fact]
        public void PageCommandsSwitchPages()
        {
            var viewModel = new ViewModel();
            viewModel.TvDestinationSqlCredentialsClick.Execute(null);
            Assert.True(viewModel.Page2Visible);
            Assert.False(viewModel.Page0Visible);
            Assert.Equal("Finish", viewModel.NextButtonText);

            // Back from the destination page is expected to land on page 1, not on page 0.
            viewModel.BackButton.Execute(null);
            Assert.True(viewModel.Page1Visible);
            Assert.False(viewModel.Page2Visible);
            Assert.Equal("Next >", viewModel.NextButtonText);
        }
    }
}
