using System;
using System.Configuration;
using System.Windows;
using ELTADEX.Optics.LightField.Lytro.Net;

namespace BrameTix.TheCommunicator
{
    /// <summary>
    /// The application: connects to the camera on start.
    /// </summary>
    public partial class App : Application
    {
        private static readonly StatusViewModel _status = new StatusViewModel();


        /// <summary>
        /// Gets the dispatcher of the camera; null when no camera could be connected.
        /// </summary>
        public static LytroDispatcher PrimaryLytro { get; private set; }

        /// <summary>
        /// Gets the status that the status bar shows.
        /// </summary>
        public static StatusViewModel Status
        {
            get { return _status; }
        }


        /// <summary>
        /// Connects to the camera at the address in App.config.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            try
            {
                var host = ConfigurationManager.AppSettings["CameraHost"];
                var port = int.Parse(ConfigurationManager.AppSettings["CameraPort"]);

                PrimaryLytro = new LytroDispatcher(new LytroNetClient(host, port), Status);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "TheCommunicator", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
