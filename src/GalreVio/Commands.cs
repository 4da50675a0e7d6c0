/*
 * Provides an ICommand that hands Execute on to a delegate given at construction, plus subclasses
 * that each bind one ViewModel method to a command. The subclasses differ only in how the
 * parameter is handled: some pass it through, some drop it, and the two connection-test commands
 * add a fixed false second argument.
 */
using System;
using System.Windows.Input;

namespace RenteZo
{
    /// <summary>
    /// A command that hands its parameter to the view model method that it was made with.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> _execute;

        public DelegateCommand(Action<object> execute)
        {
            _execute = execute;
        }

        /// <summary>
        /// Subscribers are ignored and CanExecute always returns true, so bound controls are never
        /// disabled by these commands; any check belongs in the method that is run.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // The parameter is passed on unchanged, so the target method must accept whatever the
            // binding supplies, such as the Window or the Tuple the views pass.
            _execute(parameter);
        }
    }

    public class CloseWithoutConfirmCommand : DelegateCommand
    {
        public CloseWithoutConfirmCommand(ViewModel viewModel) : base(viewModel.CloseWithoutConfirmExecuted) { }
    }

    public class EditModeFileServerClickCommand : DelegateCommand
    {
        /// <summary>
        /// The lambda discards the command parameter because the target method takes none.
        /// </summary>
        public EditModeFileServerClickCommand(ViewModel viewModel) : base(parameter => viewModel.TvFileServerClickExecuted()) { }
    }

    public class TvCentralSqlCredentialsClickCommand : DelegateCommand
    {
        public TvCentralSqlCredentialsClickCommand(ViewModel viewModel) : base(parameter => viewModel.TvCentralSqlCredentialsClickExecuted()) { }
    }

    public class TvDestinationSqlCredentialsClickCommand : DelegateCommand
    {
        public TvDestinationSqlCredentialsClickCommand(ViewModel viewModel) : base(parameter => viewModel.TvDestinationSqlCredentialsClickExecuted()) { }
    }

    public class BrowseCentralSqlServerCommand : DelegateCommand
    {
        public BrowseCentralSqlServerCommand(ViewModel viewModel) : base(viewModel.BrowseCentralSqlServerExecuted) { }
    }

    public class CentralizedServerDbTestCommand : DelegateCommand
    {
        /// <summary>
        /// The command parameter is forwarded, and false is fixed as the second argument for calls
        /// made through this command.
        /// </summary>
        public CentralizedServerDbTestCommand(ViewModel viewModel) : base(parameter => viewModel.CentralizedServerDbTestCommandExecuted(parameter, false)) { }
    }

    public class DestTestSqlConnectionCommand : DelegateCommand
    {
        public DestTestSqlConnectionCommand(ViewModel viewModel) : base(parameter => viewModel.DestTestSqlConnectionCmdExecuted(parameter, false)) { }
    }

    public class BackButtonCommand : DelegateCommand
    {
        public BackButtonCommand(ViewModel viewModel) : base(parameter => viewModel.BackButtonExecuted()) { }
    }

    public class NextButtonCommand : DelegateCommand
    {
        public NextButtonCommand(ViewModel viewModel) : base(viewModel.NextBottonExecuted) { }
    }

    public class OKButtonCommand : DelegateCommand
    {
        public OKButtonCommand(ViewModel viewModel) : base(viewModel.OKButtonExecuted) { }
    }
}
