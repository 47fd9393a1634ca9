using System.Windows;
using System.Windows.Input;

namespace BrameTix.TheCommunicator
{
    /// <summary>
    /// The main window: shows the camera's info.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Initializes a new MainWindow object.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            var viewModel = new InfoViewModel();
            DataContext = viewModel;

            // Route the commands to the view model.
            CommandManager.AddCanExecuteHandler(this, viewModel.OnCommandCanExecute);
            CommandManager.AddExecutedHandler(this, viewModel.OnCommandExecuted);
        }
    }
}
