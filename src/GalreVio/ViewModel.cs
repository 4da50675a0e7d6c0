/*
 * Drives a three-page setup form that collects a machine name and the connection details for two
 * SQL Server databases, central and destination, and writes them into a Configuration object. Page
 * 0 holds the machine name, page 1 the central server and page 2 the destination server;
 * _pageIndex and the three PageNVisible flags track which page shows, and the tree-view commands,
 * Back, Next and OK all move between them. Passwords are never held in properties: the view passes
 * its PasswordBox controls in as command parameters, and saved passwords go back out through the
 * LoadDbPasswordToView event. Each server is checked in the same order: field rules first, then a
 * real connection to its Master catalog, then a chosen database name. Only after both servers pass
 * does SaveConfiguration store the connection strings and close the window; every message goes out
 * through the ShowMessagBox event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;

namespace RenteZo
{
    /// <summary>
    /// Extends BaseViewModel, whose OnValidate hook and NotifyPropertyChanged are used below; every
    /// settable property here raises a change notification under its own name.
    /// </summary>
    public class ViewModel : BaseViewModel
    {
        #region:: member declaration ::

        /// <summary>
        /// Created once in the constructor and kept for the life of the form; in edit mode it
        /// supplies the starting values, and SaveConfiguration writes the new ones into it.
        /// </summary>
        private Configuration _configuration = null;

        /// <summary>
        /// Values reach this field only through ComputerName, and ValidateComputerName checks them
        /// for blank text and path-style characters.
        /// </summary>
        [Required(AllowEmptyStrings = false, ErrorMessage = "Server name cannot be left blank.")]
        [StringLength(16, ErrorMessage = "Invalid server name")]
        private string _computerName;

        /// <summary>
        /// True only when a saved configuration file was found and loaded; it decides whether the
        /// fields start filled, which bottom panel shows, and whether OK also moves the navigation
        /// selection.
        /// </summary>
        private bool _editMode;
        /// <summary>
        /// 0 is the machine-name page, 1 the central server and 2 the destination server; Back and
        /// Next both switch on this value.
        /// </summary>
        private int _pageIndex;

        #endregion:: member declaration end ::

        #region:: constructor ::

        public ViewModel()
        {
            // The relative path resolves against the process working directory, so edit mode
            // depends on where the program is started from.
            _editMode = File.Exists("configuration.dat");

            _configuration = new Configuration();
            // A file that exists but fails to load drops back to first-run mode, so the form
            // starts blank instead of half-filled.
            if (_editMode && !_configuration.LoadConfiguration())
            {
                _editMode = false;
            }

            // In first-run mode every text field starts as an empty string rather than null, so
            // the Trim calls in the validators have a value to work on.
            ComputerName = _editMode ? _configuration.ServerName : string.Empty;
            // Page 0, the machine name, shows first in both modes.
            _page0Visible = true;
            _page1Visible = false;
            _page2Visible = false;

            #region:: command initialization ::

            // Commands are built after the configuration is loaded, and each one is given this
            // view model.
            CloseWithoutConfirm = new CloseWithoutConfirmCommand(this);
            TvFileServerClick = new EditModeFileServerClickCommand(this);
            TvCentralSqlCredentialsClick = new TvCentralSqlCredentialsClickCommand(this);
            TvDestinationSqlCredentialsClick = new TvDestinationSqlCredentialsClickCommand(this);
            BrowseCentralSqlServer = new BrowseCentralSqlServerCommand(this);
            CentralizedServerDbTest = new CentralizedServerDbTestCommand(this);
            DestTestSqlConnectionCmd = new DestTestSqlConnectionCommand(this);
            BackButton = new BackButtonCommand(this);
            NextBotton = new NextButtonCommand(this);
            OKButton = new OKButtonCommand(this);

            #endregion:: command initialization end ::
            #region:: view model properties initialization ::

            // Windows authentication is the default for a new setup; the SQL flag is set to the
            // opposite, so exactly one of the pair starts checked.
            BtnWinAuthChecked = _editMode ? _configuration.CentralSqlDatabaseConfiguration.UseWindowsAuthentication : true;
            BtnSqlAuthChecked = !BtnWinAuthChecked;
            CentralizedSqlServerName = _editMode ? _configuration.CentralSqlDatabaseConfiguration.ServerName : string.Empty;
            // A stored user name is shown only when the stored setting uses SQL authentication;
            // with Windows authentication the field starts empty.
            CentralizedServerUserName = _editMode && !_configuration.CentralSqlDatabaseConfiguration.UseWindowsAuthentication ? _configuration.CentralSqlDatabaseConfiguration.UserName : string.Empty;
            SelectedCentralDbName = _editMode ? _configuration.CentralSqlDatabaseConfiguration.DatabaseName : string.Empty;

            // The destination server is initialised the same way as the central one, from its own
            // section of the configuration.
            DestinationWinAuthChecked = _editMode ? _configuration.DestinationDatabaseConfiguration.UseWindowsAuthentication : true;
            DestnationSqlAuthChecked = !DestinationWinAuthChecked;
            DestinationSqlServerName = _editMode ? _configuration.DestinationDatabaseConfiguration.ServerName : string.Empty;
            DestinationSqlServerUserName = _editMode && !_configuration.DestinationDatabaseConfiguration.UseWindowsAuthentication ? _configuration.DestinationDatabaseConfiguration.UserName : string.Empty;
            SelectedDestinationDbName = _editMode ? _configuration.DestinationDatabaseConfiguration.DatabaseName : string.Empty;

            // First run shows the wizard buttons; edit mode shows the edit buttons and the left
            // navigation for jumping straight to any page.
            BottomWizardPanelVisible = !_editMode;
            BottomEditPanelVisible = _editMode;
            LeftNavigationVisible = _editMode;
            // Starts as "Next >" because page 0 is never the last page; only the destination page
            // switches it to "Finish".
            NextButtonText = "Next >";

            if (!_editMode)
                _leftNavigationVisible = false;
            #endregion:: view model properties initialization end ::
        }

        #endregion:: constructor ::

        // Events
        #region:: event definitions and method to register event handler ::

        public event LoadDbPasswordToViewHandler LoadDbPasswordToView;

        /// <summary>
        /// Raises LoadDbPasswordToView once for each saved database that uses SQL authentication,
        /// so zero, one or two events fire. ForCentralDatabase is true for the central server and
        /// false for the destination. Nothing is raised in first-run mode or for a database set to
        /// Windows authentication.
        /// </summary>
        public void LoadDbPasswordToViewMethod()
        {
            if (_editMode && !_configuration.CentralSqlDatabaseConfiguration.UseWindowsAuthentication)
            {
                LoadDbPasswordToView(new LoadDbPasswordToViewEventArgs(_configuration.CentralSqlDatabaseConfiguration.Password, true));
            }

            if (_editMode && !_configuration.DestinationDatabaseConfiguration.UseWindowsAuthentication)
            {
                LoadDbPasswordToView(new LoadDbPasswordToViewEventArgs(_configuration.DestinationDatabaseConfiguration.Password, false));
            }
        }

        #endregion:: event definitions and method to register event handler end ::

        #region:: property definition ::

         

        /// <summary>
        /// Read-only; the constructor fixes it for the life of the form.
        /// </summary>
        public bool EditMode
        {
            get { return _editMode; }
        }

        public string ComputerName
        {
            get
            {
                return _computerName;

            }
            set
            {
                _computerName = value;
                NotifyPropertyChanged("ComputerName");
            }
        }

        /// <summary>
        /// Page visibility flags; every method here that changes page sets all three, with exactly
        /// one of them true.
        /// </summary>
        bool _page0Visible;

        bool _page1Visible;

        bool _page2Visible;

        string _selectedDestinationDbName;

        string _selectedCentralDbName;

        string _destinationSqlServerName;

        /// <summary>
        /// Destination authentication pair; the two setters don't update each other, and the
        /// constructor starts them as opposites.
        /// </summary>
        bool _destnationSqlAuthChecked;

        bool _destinationWinAuthChecked;

        string _destinationSqlServerUserName;

        string _centralizedSqlServerName;

        /// <summary>
        /// Central authentication pair; as with the destination pair, the setters are independent
        /// and only the constructor sets them as opposites.
        /// </summary>
        bool _btnWinAuthChecked;

        bool _btnSqlAuthChecked;

        string _centralizedServerUserName;

        string _nextButtonText;

         

        public string SelectedDestinationDbName
        {
            get
            {
                return _selectedDestinationDbName;
            }
            set
            {
                _selectedDestinationDbName = value;
                NotifyPropertyChanged("SelectedDestinationDbName");
            }
        }

        public string SelectedCentralDbName
        {
            get
            {
                return _selectedCentralDbName;
            }
            set
            {
                _selectedCentralDbName = value;
                NotifyPropertyChanged("SelectedCentralDbName");
            }
        }

        public string DestinationSqlServerName
        {
            get
            {
                return _destinationSqlServerName;
            }
            set
            {
                _destinationSqlServerName = value;
                NotifyPropertyChanged("DestinationSqlServerName");
            }
        }

        /// <summary>
        /// CreateConnectionString and ValidateDestinationSqlInfo read only this flag, not
        /// DestinationWinAuthChecked, to choose between a user name and password and integrated
        /// security.
        /// </summary>
        public bool DestnationSqlAuthChecked
        {
            get
            {
                return _destnationSqlAuthChecked;
            }
            set
            {
                _destnationSqlAuthChecked = value;
                NotifyPropertyChanged("DestnationSqlAuthChecked");
            }
        }

        public bool DestinationWinAuthChecked
        {
            get
            {
                return _destinationWinAuthChecked;
            }
            set
            {
                _destinationWinAuthChecked = value;
                NotifyPropertyChanged("DestinationWinAuthChecked");
            }
        }

        public string DestinationSqlServerUserName
        {
            get
            {
                return _destinationSqlServerUserName;
            }
            set
            {
                _destinationSqlServerUserName = value;
                NotifyPropertyChanged("DestinationSqlServerUserName");
            }
        }

        public string CentralizedSqlServerName
        {
            get
            {
                return _centralizedSqlServerName;
            }
            set
            {
                _centralizedSqlServerName = value;
                NotifyPropertyChanged("CentralizedSqlServerName");
            }
        }

        /// <summary>
        /// Outside the constructor, the central connection code reads only the partner flag
        /// BtnSqlAuthChecked, not this one.
        /// </summary>
        public bool BtnWinAuthChecked
        {
            get
            {
                return _btnWinAuthChecked;
            }
            set
            {
                _btnWinAuthChecked = value;
                NotifyPropertyChanged("BtnWinAuthChecked");
            }
        }

        public bool BtnSqlAuthChecked
        {
            get
            {
                return _btnSqlAuthChecked;
            }
            set
            {
                _btnSqlAuthChecked = value;
                NotifyPropertyChanged("BtnSqlAuthChecked");
            }
        }

        public string CentralizedServerUserName
        {
            get
            {
                return _centralizedServerUserName;
            }
            set
            {
                _centralizedServerUserName = value;
                NotifyPropertyChanged("CentralizedServerUserName");
            }
        }

        public string NextButtonText
        {
            get
            {
                return _nextButtonText;
            }
            set
            {
                _nextButtonText = value;
                NotifyPropertyChanged("NextButtonText");
            }
        }

        public bool Page0Visible
        {
            get { return _page0Visible; }
            set
            {
                _page0Visible = value;
                NotifyPropertyChanged("Page0Visible");
            }
        }

        public bool Page1Visible
        {
            get { return _page1Visible; }
            set
            {
                _page1Visible = value;
                NotifyPropertyChanged("Page1Visible");
            }
        }

        public bool Page2Visible
        {
            get { return _page2Visible; }
            set
            {
                _page2Visible = value;
                NotifyPropertyChanged("Page2Visible");
            }
        }

        bool _bottomEditPanelVisible;
        public bool BottomEditPanelVisible
        {
            get { return _bottomEditPanelVisible; }
            set
            {
                _bottomEditPanelVisible = value;
                NotifyPropertyChanged("BottomEditPanelVisible");
            }
        }
        bool _bottomWizardPanelVisible;
        public bool BottomWizardPanelVisible
        {
            get { return _bottomWizardPanelVisible; }
            set
            {
                _bottomWizardPanelVisible = value;
                NotifyPropertyChanged("BottomWizardPanelVisible");
            }
        }

        bool _leftNavigationVisible;
        public bool LeftNavigationVisible
        {
            get { return _leftNavigationVisible; }
            set
            {
                _leftNavigationVisible = value;
                NotifyPropertyChanged("LeftNavigationVisible");
            }
        }
        #endregion:: property definition end ::

        #region:: validation ::

        #region:: validate property ::

        /// <summary>
        /// Database names last read from the central server by GetDatabaseNames, which refills this
        /// collection in place when it already exists.
        /// </summary>
        ObservableCollection<string> _centralDbNameList;

        public ObservableCollection<string> CentralDbNameList
        {
            get
            {
                return _centralDbNameList;
            }
            set
            {
                _centralDbNameList = value;
                NotifyPropertyChanged("CentralDbNameList");
            }
        }

        /// <summary>
        /// Destination counterpart of CentralDbNameList, filled by GetDatabaseNames when
        /// forCentralSqlServer is false.
        /// </summary>
        ObservableCollection<string> _destinationDbNameList;

        public ObservableCollection<string> DestinationDbNameList
        {
            get
            {
                return _destinationDbNameList;
            }
            set
            {
                _destinationDbNameList = value;
                NotifyPropertyChanged("DestinationDbNameList");
            }
        }


        /// <summary>
        /// Whatever column the binding asks about, a machine-name problem is returned first. For
        /// example, with ComputerName "a:b", a check on CentralizedSqlServerName still yields the
        /// machine-name character message; only a valid name lets the base class answer for the
        /// column.
        /// </summary>
        protected override string OnValidate(string columnName)
        {
            //since in this class we are interested in only one property so we are 
            //getting the error message of this property directly even if 
            //ValidateComputerName returns null we are returning null only nothing wrong with that.
            string errorMessage = ValidateComputerName();
            if (errorMessage != null)
            {
                return errorMessage;
            }
            return base.OnValidate(columnName);
        }

        #endregion:: validate property end ::

        #region:: validate method ::

        /// <summary>
        /// Validate function for computer name property null represents that there is no problem with comuter property
        /// </summary>
        /// <returns>null in case of success or error message in case of failure</returns>
        private string ValidateComputerName()
        {
            // Trim makes a name of only spaces count as blank, so "   " gives "Invalid server
            // name.".
            if (string.IsNullOrEmpty(ComputerName.Trim()))
            {
                return "Invalid server name.";
            }

            //filter some special charecters like * : / \ "
            char[] splChr = { '\\', '/', ':', '*', '?', '\"', '<', '>', '|' };
            // Resolves to StringExt.Contains below, which is true if any one listed character
            // appears; "srv\01" fails here while "srv-01" passes.
            if (ComputerName.Contains(splChr))
            {
                return "Machine name cannot contain any of these characters \"\\/:*?\"<>|\"";
            }

            // null is the success value that OKButtonExecuted, NextBottonExecuted and OnValidate
            // all test for.
            return null;
        }

        #endregion:: validate method end ::

        #endregion:: validation end ::

        #region:: message box event ::

        /// <summary>
        /// Every user-facing message in this class goes through this event; no caller here uses the
        /// MessageBoxResult the handler returns.
        /// </summary>
        public event MessageBoxShowEventHandler ShowMessagBox;

        #endregion:: message box event end ::

        #region:: browse central sql server name ::
        public ICommand BrowseCentralSqlServer { get; private set; }

        public void BrowseCentralSqlServerExecuted(object parameter)
        {
        }
        #endregion:: browse central sql server name end ::

        #region:: OK button ::
        public ICommand OKButton { get; private set; }

        /// <summary>
        /// Checks all three pages in one pass, in page order, and saves only if everything passes.
        /// The first failing check decides which page is shown, and in edit mode which navigation
        /// node is marked. The parameter must be a three-item tuple of central PasswordBox,
        /// destination PasswordBox and Window, or the casts throw.
        /// </summary>
        public void OKButtonExecuted(object parameter)
        {
            Tuple<object, object, object> tuple = (Tuple<object, object, object>)parameter;
            PasswordBox centralSqlpasswordBox = (PasswordBox)tuple.Item1;
            PasswordBox destinationSqlpasswordBox = (PasswordBox)tuple.Item2;
            Window window = (Window)tuple.Item3;

            // A machine-name error is kept in errorMessage rather than returned; that skips both
            // server checks below and falls through to the message box at the end.
            string errorMessage = ValidateComputerName();
            
            if (errorMessage == null)
            {
                // If the central field rules fail, the user is sent to page 1 and the method
                // returns at once.
                errorMessage = ValidateCentralizedSqlInfo(centralSqlpasswordBox.Password);
                if (errorMessage == null)
                {
                    // The success message is suppressed here; a failed connection still shows its
                    // own "Connection Failed." text from ValidateSqlConnection, so the else branch
                    // below only switches pages.
                    if (ValidateSqlConnection(centralSqlpasswordBox.Password, true, true))
                    {
                        // A reachable server with no database chosen also sends the user to page
                        // 1, this time with a prompt.
                        if (String.IsNullOrEmpty(SelectedCentralDbName.Trim()))
                        {
                            _pageIndex = 1;
                            Page0Visible = false;
                            Page1Visible = true;
                            Page2Visible = false;
                            if (_editMode)
                            {
                                FileServerChecked = false;
                                CentralNodeSelected = true;
                                DesitinationSelected = false;
                            }
                            ShowMessagBox(new MessageBoxShowEventArgs()
                            {
                                MessageBoxButtons = MessageBoxButton.OK,
                                MessageText = "Please provide database name"
                            });
                            return;
                        }
                    }
                    else
                    {
                        _pageIndex = 1;
                        Page0Visible = false;
                        Page1Visible = true;
                        Page2Visible = false;
                        if (_editMode)
                        {
                            FileServerChecked = false;
                            CentralNodeSelected = true;
                            DesitinationSelected = false;
                        }
                        return;//validation failed
                    }
                }
                else
                {
                    _pageIndex = 1;
                    Page0Visible = false;
                    Page1Visible = true;
                    Page2Visible = false;
                    if (_editMode)
                    {
                        FileServerChecked = false;
                        CentralNodeSelected = true;
                        DesitinationSelected = false;
                    }
                    return;//validation failed
                }
            }
            else
            {
                // Only a machine-name failure reaches this branch, so page 0, and in edit mode the
                // file-server node, are selected before the message box at the end.
                _pageIndex = 0;
                Page0Visible = true;
                Page1Visible = false;
                Page2Visible = false;
                if (_editMode)
                {
                    FileServerChecked = true;
                    CentralNodeSelected = false;
                    DesitinationSelected = false;
                }
            }


            // Reached only when the central checks passed or the name check failed, and
            // errorMessage is null only in the first case.
            if (errorMessage == null)
            {
                // A failure in the destination field rules stays in errorMessage and is reported
                // by the final message box rather than with an early return.
                errorMessage = ValidateDestinationSqlInfo(destinationSqlpasswordBox.Password);
                if (errorMessage == null)
                {
                    // As with the central server, success is silent and a failure shows its own
                    // message inside ValidateSqlConnection.
                    if (ValidateSqlConnection(destinationSqlpasswordBox.Password, false, true))
                    {
                        if (String.IsNullOrEmpty(SelectedDestinationDbName.Trim()))
                        {
                            _pageIndex = 2;
                            Page0Visible = false;
                            Page1Visible = false;
                            Page2Visible = true;
                            if (_editMode)
                            {
                                FileServerChecked = false;
                                CentralNodeSelected = false;
                                DesitinationSelected = true;
                            }
                            ShowMessagBox(new MessageBoxShowEventArgs()
                            {
                                MessageBoxButtons = MessageBoxButton.OK,
                                MessageText = "Please provide database name"
                            });

                            return;
                        }
                        else
                        {
                            // A valid destination database leaves page 2 on screen while the save
                            // below runs.
                            _pageIndex = 1;
                            Page0Visible = false;
                            Page1Visible = false;
                            Page2Visible = true;
                            if (_editMode)
                            {
                                FileServerChecked = false;
                                CentralNodeSelected = false;
                                DesitinationSelected = true;
                            }
                        }
                    }
                    else
                    {
                        // On a failed destination connection the page helper shows page 2 with
                        // "Finish" on the button, and the destination node is marked whether or
                        // not edit mode is on.
                        TvDestinationSqlCredentialsClickExecuted();
                        FileServerChecked = false;
                        CentralNodeSelected = false;
                        DesitinationSelected = true;
                        return;//validation failed
                    }
                }
                else
                {
                    _pageIndex = 1;
                    Page0Visible = false;
                    Page1Visible = false;
                    Page2Visible = true;
                    if (_editMode)
                    {
                        FileServerChecked = false;
                        CentralNodeSelected = false;
                        DesitinationSelected = true;
                    }
                }
            }

            // Both servers passed; SaveConfiguration closes the window only when the configuration
            // reports a successful save.
            if (errorMessage == null)
            {
                SaveConfiguration(window, centralSqlpasswordBox.Password, destinationSqlpasswordBox.Password);
                return;
            }
            // Reached with either the machine-name error or a destination field error.
            ShowMessagBox(new MessageBoxShowEventArgs()
            {
                MessageText = errorMessage,
                MessageBoxButtons = MessageBoxButton.OK
            });
        }

        #endregion:: OK button end ::

        #region:: CloseWithoutConfirmClick ::
        public ICommand CloseWithoutConfirm { get; private set; }

        /// <summary>
        /// Marks the window's Tag as false, then hides it; Hide, unlike Close, keeps the window
        /// instance so it can still be shown or inspected.
        /// </summary>
        public void CloseWithoutConfirmExecuted(object parameter)
        {
            Window window = (Window)parameter;

            window.Tag = false;
            window.Hide();
        }
        #endregion:: CloseWithoutConfirmClick end ::

        #region:: treeview items click events ::

        #region:: tvFileServer click ::
        public ICommand TvFileServerClick { get; private set; }

        /// <summary>
        /// Each navigation helper sets _pageIndex, shows exactly one page and sets the button text,
        /// and Back and Next reuse them, so a page's display rules belong here.
        /// </summary>
        public void TvFileServerClickExecuted()
        {
            _pageIndex = 0;
            Page0Visible = true;
            Page1Visible = false;
            Page2Visible = false;
            NextButtonText = "Next >";
        }

        /// <summary>
        /// Selection flags for the three navigation nodes, which OKButtonExecuted sets alongside
        /// the page it switches to.
        /// </summary>
        bool _fileServerChecked;

        public bool FileServerChecked
        {
            get
            {
                return _fileServerChecked;
            }
            set
            {
                _fileServerChecked = value;
                NotifyPropertyChanged("FileServerChecked");
            }
        }


        bool _centralNodeSelected;

        public bool CentralNodeSelected
        {
            get
            {
                return _centralNodeSelected;

            }
            set
            {
                _centralNodeSelected = value;
                NotifyPropertyChanged("CentralNodeSelected");
            }
        }

        bool _desitinationSelected;
        public bool DesitinationSelected
        {
            get
            {
                return _desitinationSelected;
            }
            set
            {
                _desitinationSelected = value;
                NotifyPropertyChanged("DesitinationSelected");
            }
        }
        #endregion:: tvFileServer click ::

        #region:: Centralized Sql Server Credentials click ::
        public ICommand TvCentralSqlCredentialsClick { get; private set; }

        public void TvCentralSqlCredentialsClickExecuted()
        {
            _pageIndex = 1;
            Page0Visible = false;
            Page1Visible = true;
            Page2Visible = false;
            NextButtonText = "Next >";
        }
        #endregion:: Centralized Sql Server Credentials click end ::

        #region:: Destination Sql Server Credentials click ::

        public ICommand TvDestinationSqlCredentialsClick { get; private set; }

        /// <summary>
        /// The destination page is the last one, so the button reads "Finish", and the other two
        /// helpers set it back to "Next &gt;".
        /// </summary>
        public void TvDestinationSqlCredentialsClickExecuted()
        {
            _pageIndex = 2;
            Page0Visible = false;
            Page1Visible = false;
            Page2Visible = true;
            NextButtonText = "Finish";
        }
        #endregion:: Destination Sql Server Credentials click end ::

        #endregion:: treeview items click events end ::


        #region:: centralized server test event ::
        public ICommand CentralizedServerDbTest { get; private set; }

        /// <summary>
        /// A field-rule failure shows its message and returns false. Otherwise the result comes
        /// straight from ValidateSqlConnection, which shows "Connection Successful" only when
        /// suppressSuccessMessage is false. The parameter must be a PasswordBox, since the as-cast
        /// result is used without a check.
        /// </summary>
        public bool CentralizedServerDbTestCommandExecuted(object passwordBox, bool suppressSuccessMessage)
        {

            string pass = (passwordBox as PasswordBox).Password;
            string errorMessage = ValidateCentralizedSqlInfo(pass);
            if (errorMessage == null)
            {
                return ValidateSqlConnection(pass, true, suppressSuccessMessage);
            }
            ShowMessagBox(new MessageBoxShowEventArgs()
            {
                MessageBoxButtons = MessageBoxButton.OK,
                MessageText = errorMessage
            });
            return false;
        }

        /// <summary>
        /// Lists every database on the chosen server. It first tests the connection, with failures
        /// shown there, then opens a second connection to Master and reads sys.databases. Names go
        /// both into the bound collection for that server and into a new List that is returned;
        /// null means the connection test or the query failed.
        /// </summary>
        public List<string> GetDatabaseNames(PasswordBox passwordBox, bool forCentralSqlServer)
        {
            if (ValidateSqlConnection(passwordBox.Password, forCentralSqlServer, true))
            {
                using (SqlConnection cnn = new SqlConnection(CreateConnectionString(null, passwordBox.Password, forCentralSqlServer)))
                {
                    using (SqlCommand dbTestCmd = new SqlCommand("SELECT name FROM sys.databases", cnn))
                    {

                        try
                        {
                            cnn.Open();
                            // A ref local points at whichever backing field matches
                            // forCentralSqlServer, so one body serves both lists; it writes the
                            // field directly, so the property setter's notification is not raised.
                            ref ObservableCollection<string> serverDbNameList = ref (forCentralSqlServer ? ref _centralDbNameList : ref _destinationDbNameList);
                            // An existing collection is cleared in place, so any view bound to it
                            // keeps the same instance and receives its change notifications.
                            if (serverDbNameList != null)
                            {
                                serverDbNameList.Clear();
                            }
                            else
                            {
                                serverDbNameList = new ObservableCollection<string>();
                            }
                            List<string> dbNameList = new List<string>();
                            using (System.Data.IDataReader reader = dbTestCmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    serverDbNameList.Add(reader[0].ToString());
                                    dbNameList.Add(reader[0].ToString());
                                }
                            }
                            cnn.Close();
                            return dbNameList;
                        }
                        catch
                        {
                            // Any error while opening or reading yields null with no message, and
                            // the collection may already be cleared or partly filled at that
                            // point.
                            return null;
                        }
                    }
                }
            }
            return null;
        }

        #endregion:: centralized server test event end ::

        #region:: destination server test event ::

        public ICommand DestTestSqlConnectionCmd { get; private set; }

        /// <summary>
        /// Destination counterpart of CentralizedServerDbTestCommandExecuted: field rules first,
        /// with a message and false on failure, then the live connection test.
        /// </summary>
        public bool DestTestSqlConnectionCmdExecuted(object passwordBox, bool suppressSuccessMessage)
        {
            string password = (passwordBox as PasswordBox).Password;
            string msg = ValidateDestinationSqlInfo(password);

            if (msg == null)
            {
                return ValidateSqlConnection(password, false, suppressSuccessMessage);
            }
            ShowMessagBox(new MessageBoxShowEventArgs()
            {
                MessageBoxButtons = MessageBoxButton.OK,
                MessageText = msg
            });
            return false;
        }
        #endregion:: destination server test event end ::

        #region:: extra stuff ( validation ) ::

        /// <summary>
        /// this method performs the test job which is common to both destination and central server tst
        /// for central server test set second argument to true
        /// </summary>
        /// <param name="strPassword">password for the sql server</param>
        /// <param name="forCentralSqlServer">whether perform operation for destintion or central server</param>
        /// <param name="suppressSuccessMessage">whether to skip the message on a successful connection</param>
        /// <returns>true if the connection could be opened</returns>
        private bool ValidateSqlConnection(string strPassword, bool forCentralSqlServer, bool suppressSuccessMessage)
        {
            // A null databaseName targets the Master catalog, so this only proves that the server
            // and credentials work, not that the chosen database does.
            string con = CreateConnectionString(null, strPassword, forCentralSqlServer);
            if (!String.IsNullOrEmpty(con))
            {
                using (SqlConnection cnn = new SqlConnection(con))
                {
                    try
                    {
                        // The connection is opened and closed straight away; success is announced
                        // only when not suppressed, but failures below are always shown.
                        cnn.Open();
                        cnn.Close();
                        if (!suppressSuccessMessage)
                        {
                            ShowMessagBox(new MessageBoxShowEventArgs()
                            {
                                MessageBoxButtons = MessageBoxButton.OK,
                                MessageText = "Connection Successful"
                            });
                        }
                        return true;
                    }
                    catch (Exception exp)
                    {
                        // The provider's exception text is appended: "Connection Failed.", a new
                        // line, then "Error : " followed by the exception message.
                        ShowMessagBox(new MessageBoxShowEventArgs()
                        {
                            MessageBoxButtons = MessageBoxButton.OK,
                            MessageText = "Connection Failed." + Environment.NewLine + "Error : " + exp.Message
                        });
                        return false;
                    }
                }
            }
            return false;

        }

        /// <summary>
        /// Method creates the connection string based on Windows authentication or Sql Authenticatio
        /// false for destination sql server and true is for central sql server
        /// </summary>
        private string CreateConnectionString(string databaseName, string password, bool forCentralSqlServer)
        {
            // SqlConnectionStringBuilder escapes values itself, so a password containing ';' or
            // '=' still produces a well-formed string.
            SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder();
            if (forCentralSqlServer)
            {
                sb.DataSource = CentralizedSqlServerName;
                // A null name means no particular database and picks Master; SaveConfiguration
                // passes the selected names instead.
                if (databaseName == null)
                {
                    sb.InitialCatalog = "Master";
                }
                else
                {
                    sb.InitialCatalog = databaseName;
                }

                // With SQL authentication, the user name and plain password are written into the
                // returned string; otherwise integrated security is used and no credentials are
                // added.
                if (BtnSqlAuthChecked)
                {
                    sb.UserID = CentralizedServerUserName;
                    sb.Password = password;
                    return sb.ConnectionString;
                }
                else
                {
                    sb.IntegratedSecurity = true;
                  // The builder writes "Integrated Security=True", and that text is rewritten to
                  // the equivalent SSPI form.
                  return  sb.ConnectionString.Replace("Integrated Security=True", "Integrated Security=SSPI");
                }
            }
            else
            {
                // The same steps as the central branch, using the destination properties and
                // DestnationSqlAuthChecked.
                sb.DataSource = DestinationSqlServerName;
                if (databaseName == null)
                {
                    sb.InitialCatalog = "Master";
                }
                else
                {
                    sb.InitialCatalog = databaseName;
                }

                if (DestnationSqlAuthChecked)
                {
                    sb.UserID = DestinationSqlServerUserName;
                    sb.Password = password;
                    return sb.ConnectionString;
                }
                else
                {
                    sb.IntegratedSecurity = true;
                    return sb.ConnectionString.Replace("IntegratedSecurity=True", "IntegratedSecurity=SSPI");
                }
            }
        }

        #region:: validates the configuration data for sql connection (centralized/destination) ::

        /// <summary>
        /// Checks the server name, then, for SQL authentication only, the user name and then the
        /// password, and returns the first problem found. Names made only of spaces count as blank,
        /// but the password is not trimmed, so "  " is accepted as a password.
        /// </summary>
        private string ValidateCentralizedSqlInfo(string password)
        {
            if (string.IsNullOrEmpty(CentralizedSqlServerName.Trim()))
            {
                return "Please provide valid SQL server name";
            }
            if (_btnSqlAuthChecked)
            {
                if (string.IsNullOrEmpty(CentralizedServerUserName.Trim()))
                {
                    return "Please provide a valid user name for SQL server";
                }
                else if (string.IsNullOrEmpty(password))
                {
                    return "Please provide password for SQL server";
                }
            }
            return null;
        }

        /// <summary>
        /// The same rules as ValidateCentralizedSqlInfo, applied to the destination fields and
        /// DestnationSqlAuthChecked.
        /// </summary>
        private string ValidateDestinationSqlInfo(string password)
        {
            if (string.IsNullOrEmpty(DestinationSqlServerName.Trim()))
            {
                return "Please provide valid SQL server name";
            }
            if (_destnationSqlAuthChecked)
            {
                if (string.IsNullOrEmpty(DestinationSqlServerUserName.Trim()))
                {
                    return "Please provide a valid user name for SQL server";
                }
                else if (string.IsNullOrEmpty(password))
                {
                    return "Please provice password for SQL server";
                }
            }
            return null;
        }

        #endregion:: validates the configuration data for sql connection (centralized/destination) end ::

        #endregion:: extra stuff ( validation ) end ::
        // Wizard Buttons

        #region:: wizard buttons ::

        #region:: BackButton ::
        public ICommand BackButton { get; private set; }

        /// <summary>
        /// Steps back one page, stopping at 0, and shows it again through the navigation helper;
        /// from page 2 it goes to page 1, and on page 0 it just redraws page 0.
        /// </summary>
        public void BackButtonExecuted()
        {
            if (_pageIndex > 0)
            {
                _pageIndex--;
            }

            switch (_pageIndex)
            {
                case 0:
                    TvFileServerClickExecuted();
                    break;
                case 1:
                    TvCentralSqlCredentialsClickExecuted();
                    break;
                case 2:
                    TvDestinationSqlCredentialsClickExecuted();
                    break;
            }
        }

        #endregion:: BackButton end ::
        #region:: NextButton ::

        public ICommand NextBotton { get; private set; }

        /// <summary>
        /// Validates only the current page before moving forward. Page 0 checks the machine name;
        /// page 1 checks the central fields, connection and database name; page 2 checks the
        /// destination ones and then saves instead of moving. Any failure leaves _pageIndex
        /// unchanged.
        /// </summary>
        public void NextBottonExecuted(object paramPasswords)
        {
            Tuple<object, object, object> tuple = (Tuple<object, object, object>)paramPasswords;
            PasswordBox centralSqlpasswordBox = (PasswordBox)tuple.Item1;
            PasswordBox destinationSqlpasswordBox = (PasswordBox)tuple.Item2;
            Window window = (Window)tuple.Item3;

            switch (_pageIndex)
            {
                case 0:
                    string errorMessage = ValidateComputerName();
                    if (errorMessage == null)
                    {
                        TvCentralSqlCredentialsClickExecuted();
                        _pageIndex = 1;
                        return;
                    }
                    ShowMessagBox(new MessageBoxShowEventArgs()
                    {
                        MessageBoxButtons = MessageBoxButton.OK,
                        MessageText = errorMessage
                    });
                    break;
                case 1:
                    string msg = ValidateCentralizedSqlInfo(centralSqlpasswordBox.Password);
                    if (msg == null)
                    {
                        // A failed connection leaves the switch with no further message, since
                        // ValidateSqlConnection has already shown one.
                        if (ValidateSqlConnection(centralSqlpasswordBox.Password, true, true))
                        {
                            if (String.IsNullOrEmpty(SelectedCentralDbName.Trim()))
                            {
                                ShowMessagBox(new MessageBoxShowEventArgs()
                                {
                                    MessageBoxButtons = MessageBoxButton.OK,
                                    MessageText = "Please provide database name"
                                });
                                break;
                            }
                            else
                            {
                                TvDestinationSqlCredentialsClickExecuted();
                                _pageIndex = 2;
                                break;
                            }
                        }
                    }
                    else
                    {
                        ShowMessagBox(new MessageBoxShowEventArgs()
                        {
                            MessageBoxButtons = MessageBoxButton.OK,
                            MessageText = msg
                        });
                        break;
                    }
                    break;
                case 2:
                    string msgDestination = ValidateDestinationSqlInfo(destinationSqlpasswordBox.Password);
                    if (msgDestination == null)
                    {
                        if (ValidateSqlConnection(destinationSqlpasswordBox.Password, false, true))
                        {
                            if (String.IsNullOrEmpty(SelectedDestinationDbName.Trim()))
                            {
                                ShowMessagBox(new MessageBoxShowEventArgs()
                                {
                                    MessageBoxButtons = MessageBoxButton.OK,
                                    MessageText = "Please provide database name"
                                });
                                break;
                            }
                            else
                            {
                                // The last page saves both connection strings, and the window
                                // closes only if the save reports success.
                                SaveConfiguration(window, centralSqlpasswordBox.Password, destinationSqlpasswordBox.Password);
                                break;
                            }
                        }
                    }
                    else
                    {
                        ShowMessagBox(new MessageBoxShowEventArgs()
                        {
                            MessageBoxButtons = MessageBoxButton.OK,
                            MessageText = msgDestination
                        });
                    }
                    break;
            }
        }

        #endregion:: NextButton end ::

        #region:: save m/c name and both sql connection datasource ::

        /// <summary>
        /// Copies the machine name and two connection strings, built with the selected database
        /// names, into _configuration. With SQL authentication the passwords from the PasswordBoxes
        /// end up inside those strings. If the configuration's save returns false, the window stays
        /// open and nothing is shown here.
        /// </summary>
        private void SaveConfiguration(Window mainWindow, string centralSqlPassword, string destinationSqlPassword)
        {
            _configuration.ServerName = ComputerName;
            _configuration.ConfigurationSqlConnectionString = CreateConnectionString(SelectedCentralDbName, centralSqlPassword, true);
            _configuration.DestinationSqlConnectionString = CreateConnectionString(SelectedDestinationDbName, destinationSqlPassword, false);
            if (_configuration.SaveConfiguration())
            {
                mainWindow.Close();
            }
        }

        #endregion:: save m/c name and both sql connection datasource end ::

        #endregion:: wizard buttons end ::

        /// <summary>
        /// Handlers receive the stored password as a SecureString, together with a flag naming
        /// which database it belongs to.
        /// </summary>
        public delegate void LoadDbPasswordToViewHandler(LoadDbPasswordToViewEventArgs e);

        //Message box result handler
        public delegate MessageBoxResult MessageBoxShowEventHandler(MessageBoxShowEventArgs e);
    }

    /// <summary>
    /// Extension used by ValidateComputerName to test for several characters at once.
    /// </summary>
    public static class StringExt
    {
        /// <summary>
        /// Returns true at the first listed character found in input, so "srv:1" checked against
        /// {'\\', ':'} stops at ':'. An empty array gives false without reading input.
        /// </summary>
        public static bool Contains(this string input, char[] matchingChars)
        {
            bool flag = false;
            foreach (var chr in matchingChars)
            {
                if (input.Contains(chr))
                {
                    flag = true;
                    break;
                }
            }
            return flag;
        }
    }

    /// <summary>
    /// Payload for the ShowMessagBox event: the text to display and the button set to offer.
    /// </summary>
    public class MessageBoxShowEventArgs
    {
        public string MessageText { get; set; }

        public MessageBoxButton MessageBoxButtons { get; set; }

        public bool RequireDispatchInvoke { get; set; }
    }
}
