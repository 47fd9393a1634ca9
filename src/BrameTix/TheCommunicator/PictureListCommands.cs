/*
 * Exposes four WPF routed UI commands for downloading picture list items as static singletons, so
 * XAML bindings and command handlers compare against the same instances; each is built once, when
 * the class is first used.
 */
using System.Windows.Input;

namespace BrameTix.TheCommunicator
{
    public static class PictureListCommands
    {
        /// <summary>
        /// The first argument is the display text and the second the command name; both match here,
        /// with this class registered as owner.
        /// </summary>
        private static RoutedUICommand _downloadPicture = new RoutedUICommand("DownloadPicture", "DownloadPicture", typeof (PictureListCommands));
        public static RoutedUICommand DownloadPicture
        {
            get { return _downloadPicture; }
        }
        
        private static RoutedUICommand _downloadRawJpeg = new RoutedUICommand("DownloadRawJpeg", "DownloadRawJpeg", typeof(PictureListCommands));
        public static RoutedUICommand DownloadRawJpeg
        {
            get { return _downloadRawJpeg; }
        }

        private static RoutedUICommand _downloadFile = new RoutedUICommand("DownloadFile", "DownloadFile", typeof(PictureListCommands));
        public static RoutedUICommand DownloadFile
        {
            get { return _downloadFile; }
        }
        
        /// <summary>
        /// Follows the same pattern as the other three commands.
        /// </summary>
        private static RoutedUICommand _downloadLfp = new RoutedUICommand("DownloadLfp", "DownloadLfp", typeof(PictureListCommands));
        public static RoutedUICommand DownloadLfp
        {
            get { return _downloadLfp; }
        }
    }
}
