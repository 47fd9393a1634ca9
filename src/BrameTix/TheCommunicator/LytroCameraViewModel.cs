using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using ELTADEX.DravaRel.ComponentModel;
using System;
using System.Net.Sockets;
using System.IO;
using System.Windows.Threading;
using ELTADEX.Helpers;

namespace BrameTix.TheCommunicator
{
    /// <summary>
    /// A viewmodel for a camera.
    /// </summary>
    public class LytroCameraViewModel :
        ViewModelBase
    {
        /// <summary>
        /// Gets the Lytro dispatcher object.
        /// </summary>
        public LytroDispatcher Lytro
        {
            get { return App.PrimaryLytro; }
        }

        /// <summary>
        /// Specifies the owner of dialogs.
        /// </summary>
        public Window Owner { get; set; }


        /// <summary>
        /// Initializes a new LytroCameraViewModel object.
        /// </summary>
        public LytroCameraViewModel()
        {
            // Show message dialogs in the main window.
            Owner = App.Current.MainWindow;
        }


        /// <summary>
        /// Determines whether the exception is expected.
        /// </summary>
        /// <param name="e">The exception.</param>
        /// <returns>True if the exception is expected, false otherwise.</returns>
        protected bool IsExpected(Exception e)
        {
            return e is ObjectDisposedException || e is NullReferenceException || 
                e is SocketException || e is IOException;
        }


        /// <summary>
        /// Shows an error box.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns>The message box result.</returns>
        protected MessageBoxResult ShowError(string message)
        {
            return ShowMessageBox(message, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Shows a warning box.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns>The message box result.</returns>
        protected MessageBoxResult ShowWarning(string message)
        {
            return ShowMessageBox(message, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Shows a question box.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="button">The message box button.</param>
        /// <returns>The message box result.</returns>
        protected MessageBoxResult ShowQuestion(string message, MessageBoxButton button)
        {
            return ShowMessageBox(message, button, MessageBoxImage.Question);
        }

        private MessageBoxResult ShowMessageBox(string message, MessageBoxButton button, MessageBoxImage icon)
        {
            if (Owner == null)
                return MessageBox.Show(message, "LYTRO™ Compatible Communicator", button, icon);

            return MessageBox.Show(Owner, message, "LYTRO™ Compatible Communicator", button, icon);
        }


        /// <summary>
        /// Shows a save dialog box.
        /// </summary>
        /// <param name="filename">The file name.</param>
        /// <returns>True if the dialog box was approved, false otherwise.</returns>
        protected bool ShowSaveDialog(ref string filename)
        {
            return ShowSaveDialog(ref filename, "All files (*.*)|*.*") > 0;
        }

        /// <summary>
        /// Shows a save dialog box.
        /// </summary>
        /// <param name="filename">The file name.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="defaultFilterIndex">The default filter index.</param>
        /// <returns>The filter index, -1 if canceled.</returns>
        protected int ShowSaveDialog(ref string filename, string filter, int defaultFilterIndex = 1)
        {
            var dialog = new SaveFileDialog();
            dialog.FileName = filename;
            dialog.Filter = filter;
            dialog.FilterIndex = defaultFilterIndex;

            var result = Owner == null ? dialog.ShowDialog() : dialog.ShowDialog(Owner);

            if (result == true)
            {
                filename = dialog.FileName;
                return dialog.FilterIndex;
            }
            return -1;
        }
    }
}
