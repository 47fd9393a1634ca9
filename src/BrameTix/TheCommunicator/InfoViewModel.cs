/*
 * Shows camera details in read-only dependency properties and lists key/value entries parsed from
 * JSON text files downloaded from the camera, grouped by the file they came from. The Refresh
 * command runs the camera requests one after another through the shared Lytro dispatcher. Then it
 * rebuilds the shared property list, which is guarded by one lock that WPF binding also uses. The
 * TakePicture command queues a single camera action. Each command has an integer flag that
 * disables it while its work is in progress. Property-changed callbacks derive the battery text,
 * the battery brush and the time string whenever the raw values change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ELTADEX.Helpers;
using ELTADEX.DravaRel.Text.Json;
using ELTADEX.Optics.LightField.Lytro.Camera;
using ELTADEX.Optics.LightField.Lytro.Net;

namespace BrameTix.TheCommunicator
{
    /// <summary>
    /// A ViewModel for displaying info about the camera.
    /// </summary>
    public class InfoViewModel :
        LytroCameraViewModel
    {
        /// <summary>
        /// Nonzero while a refresh is in progress, and OnCommandCanExecute enables Refresh only at
        /// zero. It is passed by reference to NotAlreadyRunning, and OnCommandExecuted clears it
        /// after the awaited work.
        /// </summary>
        private int _refreshFlag;
        private int _pictureFlag;

        /// <summary>
        /// Guards every change to _propertyItems. The constructor registers it with
        /// BindingOperations, so WPF takes the same lock when reading the collection from the UI
        /// thread.
        /// </summary>
        private object _propertyLock;
        private ObservableCollection<PropertyItem> _propertyItems;


        /// <summary>
        /// Identifies the HardwareInfo dependency property key.
        /// </summary>
        private static readonly DependencyPropertyKey HardwareInfoPropertyKey =
            DependencyProperty.RegisterReadOnly
            (
                "HardwareInfo",
                typeof(HardwareInfo),
                typeof(InfoViewModel),
                new PropertyMetadata()
            );


        /// <summary>
        /// Identifies the CameraTime dependency property key.
        /// </summary>
        private static readonly DependencyPropertyKey CameraTimePropertyKey =
            DependencyProperty.RegisterReadOnly
            (
                "CameraTime",
                typeof(DateTimeOffset?),
                typeof(InfoViewModel),
                new PropertyMetadata(OnCameraTimePropertyChanged)
            );


        /// <summary>
        /// Identifies the CameraTimeString dependency property key.
        /// </summary>
        private static readonly DependencyPropertyKey CameraTimeStringPropertyKey =
            DependencyProperty.RegisterReadOnly
            (
                "CameraTimeString",
                typeof(string),
                typeof(InfoViewModel),
                new PropertyMetadata()
            );


        /// <summary>
        /// Identifies the BatteryLevel dependency property key.
        /// </summary>
        private static readonly DependencyPropertyKey BatteryLevelPropertyKey =
            DependencyProperty.RegisterReadOnly
            (
                "BatteryLevel",
                typeof(double?),
                typeof(InfoViewModel),
                new PropertyMetadata(OnBatteryLevelPropertyChanged)
            );


        /// <summary>
        /// Identifies the BatteryText dependency property key.
        /// </summary>
        private static readonly DependencyPropertyKey BatteryTextPropertyKey =
            DependencyProperty.RegisterReadOnly
            (
                "BatteryText",
                typeof(string),
                typeof(InfoViewModel),
                new PropertyMetadata()
            );


        /// <summary>
        /// Identifies the BatteryFill dependency property key.
        /// </summary>
        private static readonly DependencyPropertyKey BatteryFillPropertyKey =
            DependencyProperty.RegisterReadOnly
            (
                "BatteryFill",
                typeof(Brush),
                typeof(InfoViewModel),
                new PropertyMetadata()
            );


        /// <summary>
        /// Identifies the HardwareInfo dependency property.
        /// </summary>
        public static readonly DependencyProperty HardwareInfoProperty = HardwareInfoPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the CameraTime dependency property.
        /// </summary>
        public static readonly DependencyProperty CameraTimeProperty = CameraTimePropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the CameraTimeString dependency property.
        /// </summary>
        public static readonly DependencyProperty CameraTimeStringProperty = CameraTimeStringPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the BatteryLevel dependency property.
        /// </summary>
        public static readonly DependencyProperty BatteryLevelProperty = BatteryLevelPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the BatteryText dependency property .
        /// </summary>
        public static readonly DependencyProperty BatteryTextProperty = BatteryTextPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the BatteryFill dependency property.
        /// </summary>
        public static readonly DependencyProperty BatteryFillProperty = BatteryFillPropertyKey.DependencyProperty;


        /// <summary>
        /// Shared by all instances. OnBatteryLevelPropertyChanged picks the critical brush for
        /// levels under 20 and the good brush otherwise.
        /// </summary>
        private static readonly Brush BatteryGoodBrush = new SolidColorBrush(Color.FromRgb(0x06, 0xB0, 0x25));
        private static readonly Brush BatteryCriticalBrush = new SolidColorBrush(Color.FromRgb(0xB0, 0x06, 0x25));


        /// <summary>
        /// WPF calls this whenever BatteryLevel changes, so BatteryText and BatteryFill always
        /// follow it. It runs inside the class, so it can use their private setters.
        /// </summary>
        private static void OnBatteryLevelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewmodel = (InfoViewModel)d;
            var batteryLevel = (double?)e.NewValue;

            // A null level clears both derived values, so the view shows nothing instead of stale
            // text or colour.
            if (batteryLevel == null)
            {
                viewmodel.BatteryText = null;
                viewmodel.BatteryFill = null;
            }
            else
            {
                // The level is a percentage from 0 to 100. The "P2" format multiplies by 100
                // itself, so the value is divided first: 87.5 becomes 0.875 and is shown as 87.50
                // with a culture-dependent percent sign.
                viewmodel.BatteryText = (batteryLevel.Value / 100D).ToString("P2");
                // The comparison is strict: a level of exactly 20 gets the good brush, while 19.9
                // gets the critical brush.
                viewmodel.BatteryFill = batteryLevel < 20 ? BatteryCriticalBrush : BatteryGoodBrush;
            }
        }


        /// <summary>
        /// WPF calls this whenever CameraTime changes. The string uses the default DateTimeOffset
        /// format of the current culture, including the offset.
        /// </summary>
        private static void OnCameraTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewmodel = (InfoViewModel)d;
            var cameraTime = (DateTimeOffset?)e.NewValue;

            if (cameraTime == null)
                viewmodel.CameraTimeString = null;
            else
                viewmodel.CameraTimeString = cameraTime.Value.ToString();
        }


        /// <summary>
        /// Property accessor.
        /// </summary>
        public HardwareInfo HardwareInfo
        {
            // Writes go through the private key, so only this class can set the value; bindings
            // can only read it.
            get { return (HardwareInfo)GetValue(HardwareInfoProperty); }
            private set { SetValue(HardwareInfoPropertyKey, value); }
        }

        /// <summary>
        /// Property accessor.
        /// </summary>
        public DateTimeOffset? CameraTime
        {
            get { return (DateTimeOffset?)GetValue(CameraTimeProperty); }
            private set { SetValue(CameraTimePropertyKey, value); }
        }

        /// <summary>
        /// Property accessor.
        /// </summary>
        public string CameraTimeString
        {
            get { return (string)GetValue(CameraTimeStringProperty); }
            private set { SetValue(CameraTimeStringPropertyKey, value); }
        }

        /// <summary>
        /// Property accessor.
        /// </summary>
        public double? BatteryLevel
        {
            get { return (double?)GetValue(BatteryLevelProperty); }
            private set { SetValue(BatteryLevelPropertyKey, value); }
        }

        /// <summary>
        /// Property accessor.
        /// </summary>
        public string BatteryText
        {
            get { return (string)GetValue(BatteryTextProperty); }
            private set { SetValue(BatteryTextPropertyKey, value); }
        }

        /// <summary>
        /// Property accessor.
        /// </summary>
        public Brush BatteryFill
        {
            get { return (Brush)GetValue(BatteryFillProperty); }
            private set { SetValue(BatteryFillPropertyKey, value); }
        }
        

        /// <summary>
        /// Initializes a new InfoViewModel object.
        /// </summary>
        public InfoViewModel()
        {
            // The lock object must exist before EnableCollectionSynchronization is called, because
            // the collection is paired with it there.
            _propertyLock = new object();
            _propertyItems = new ObservableCollection<PropertyItem>();

            // Allow asynchronous access to the ObservableCollection.
            BindingOperations.EnableCollectionSynchronization(_propertyItems, _propertyLock);
        }

        /// <summary>
        /// Sender can executed a routed command.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        public override void OnCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Refresh?
            if (e.Command == NavigationCommands.Refresh)
            {
                // Refresh stays disabled while _refreshFlag is nonzero, that is, from the start of
                // OnCommandExecuted until the refresh finishes.
                e.CanExecute = _refreshFlag == 0;
            }
            // Take picture?
            else if (e.Command == InfoViewCommands.TakePicture)
            {
                e.CanExecute = _pictureFlag == 0;
            }
            else base.OnCommandCanExecute(sender, e);
        }

        /// <summary>
        /// Executes a routed command.
        /// </summary>
        /// <param name="sender">The object where the command was executed.</param>
        /// <param name="e">The event data.</param>
        public override async void OnCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Refresh?
            if (e.Command == NavigationCommands.Refresh)
            {
                // The flag is cleared after the awaited refresh. InvalidateRequerySuggested then
                // makes WPF call OnCommandCanExecute again, because WPF cannot see the flag change
                // and the button would otherwise stay disabled.
                if (NotAlreadyRunning(ref _refreshFlag))
                    await Refresh();

                _refreshFlag = 0;
                CommandManager.InvalidateRequerySuggested();
            }
            // Take a picture?
            else if (e.Command == InfoViewCommands.TakePicture)
            {
                // Errors from queueing or running the picture request are shown in a message box.
                // The flag is still cleared afterwards, so the command becomes usable again.
                try
                {
                    if (NotAlreadyRunning(ref _pictureFlag))
                        await Lytro.Queue("Taking a picture...", lytro =>
                        {
                            lytro.TakePicture();
                        }, DispatcherPriority.Send);
                }
                catch (Exception exception)
                {
                    ShowError(exception.Message);
                }

                _pictureFlag = 0;
                CommandManager.InvalidateRequerySuggested();
            }
            else base.OnCommandExecuted(sender, e);
        }

        /// <summary>
        /// Awaits each camera request in turn through Lytro.Queue, each with its own status text,
        /// in this order: hardware info, battery level, camera time, the four property files, then
        /// the odometer file. The first exception stops all remaining steps and is shown with
        /// ShowError. Properties and list items set before the failure stay as they are.
        /// </summary>
        private async Task Refresh()
        {
            try
            {
                // Get the hardware info.
                HardwareInfo = await Lytro.Queue
                (
                    "Downloading hardware info...",
                    lytro => lytro.GetHardwareInfo()
                );

                // Get the battery level.
                BatteryLevel = await Lytro.Queue
                (
                    "Querying battery level...",
                    lytro => lytro.GetBatteryLevel()
                );

                // Get the camera time.
                CameraTime = await Lytro.Queue
                (
                    "Querying camera time...",
                    lytro => lytro.GetCameraTime()
                );

                // Clearing happens only after the three queries succeed, so if one of them fails
                // the previous list stays. Clearing before re-adding keeps repeated refreshes from
                // duplicating entries.
                lock (_propertyLock)
                    _propertyItems.Clear();

                // Each file is parsed as a JSON object, and its path becomes the group name of its
                // entries.
                var propertyFiles = new[] { @"A:\FIRMWARE.TXT", @"B:\SETTINGS.TXT", @"B:\STATE.TXT", @"B:\USER.TXT" };

                foreach (var propertyFile in propertyFiles)
                {
                    // Download the property file.
                    var data = await Lytro.Queue
                    (
                        "Downloading " + propertyFile + "...",
                        lytro => lytro.DownloadFile(propertyFile)
                    );

                    // Files are added in array order, so their groups appear in that order. Equal
                    // keys in different files stay apart because their group names differ.
                    AddProperties(propertyFile, data);
                }

                // The odometer file is handled separately because its values are passed through
                // ToValue before being added.
                var odoFile = @"B:\LENSODOMETER.TXT";

                {
                    // Download the odometer file.
                    var odoData = await Lytro.Queue
                    (
                        "Downloading " + odoFile + "...",
                        lytro => lytro.DownloadFile(odoFile)
                    );

                    AddOdoProperties(odoFile, odoData);
                }
            }
            catch (Exception exception)
            {
                ShowError(exception.Message);
            }
        }

        /// <summary>
        /// Decodes the bytes as UTF-8 and loads the JSON into a dictionary. It then adds one item
        /// per top-level entry. Parsing happens outside the lock, which is held only while the
        /// items are added.
        /// </summary>
        private void AddProperties(string filename, byte[] data)
        {
            var items = new Dictionary<string, object>();
            items.LoadFromJson(Encoding.UTF8.GetString(data));

            lock (_propertyLock)
            {
                foreach (var item in items)
                    _propertyItems.Add(new PropertyItem(filename, item.Key, item.Value));
            }
        }

        /// <summary>
        /// Adds exactly six items for fixed key names. The Hashtable indexer returns null for a
        /// missing key, and ToValue passes null through, so a missing key produces an item with a
        /// null value.
        /// </summary>
        private void AddOdoProperties(string odoFile, byte[] odoData)
        {
            var items = new Hashtable();
            items.LoadFromJson(Encoding.UTF8.GetString(odoData));

            lock (_propertyLock)
            {
                _propertyItems.Add(new PropertyItem(odoFile, "focusActuations", ToValue(items["focusActuations"])));
                _propertyItems.Add(new PropertyItem(odoFile, "focusAbsoluteCount", ToValue(items["focusAbsoluteCount"])));
                _propertyItems.Add(new PropertyItem(odoFile, "zoomActuations", ToValue(items["zoomActuations"])));
                _propertyItems.Add(new PropertyItem(odoFile, "zoomAbsoluteCount", ToValue(items["zoomAbsoluteCount"])));
                _propertyItems.Add(new PropertyItem(odoFile, "shutterActuations", ToValue(items["shutterActuations"])));
                _propertyItems.Add(new PropertyItem(odoFile, "ndfActuations", ToValue(items["ndfActuations"])));
            }
        }

        /// <summary>
        /// Turns a list of at least two numbers into one 64-bit value. Shorter lists, non-list
        /// values and null are returned unchanged.
        /// </summary>
        private static Object ToValue(Object o)
        {
            // Upper and lower 32 bits, separated by comma.
            if (o is IList)
            {
                var valueList = (IList)o;

                if (valueList.Count >= 2)
                {
                    // Casting from object to Decimal unboxes, so each element must be a boxed
                    // decimal. Any other element type throws InvalidCastException, which reaches
                    // the catch in Refresh.
                    var lower = (Int64)(Decimal)valueList[0];
                    var upper = (Int64)(Decimal)valueList[1];

                    // The first element becomes the low 32 bits and the second the high bits. For
                    // example, [5, 1] gives (1 << 32) | 5 = 4294967301. Elements beyond the second
                    // are ignored.
                    return (upper << 32) | lower;
                }
            }
            return o;
        }

        /// <summary>
        /// Retrieves a collection of property items.
        /// </summary>
        public ObservableCollection<PropertyItem> PropertyItems
        {
            // This returns the live collection, not a copy. Code that changes it should take
            // _propertyLock, as AddProperties does.
            get { return _propertyItems; }
        }

        /// <summary>
        /// Retrieves a collection of grouped property items.
        /// </summary>
        public ICollectionView GroupedPropertyItems
        {
            get
            {
                // GetDefaultView returns the same view for the same collection each time. The
                // count check therefore adds the grouping only once, instead of stacking another
                // group level on every get.
                var view = CollectionViewSource.GetDefaultView(_propertyItems);
                if (view.GroupDescriptions.Count == 0)
                    view.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
                return view;
            }
        }


        /// <summary>
        /// Holds the properties of an item.
        /// </summary>
        public class PropertyItem
        {
            /// <summary>
            /// The group name.
            /// </summary>
            public string GroupName { get; private set; }
            
            /// <summary>
            /// The property.
            /// </summary>
            public string Property { get; private set; }
            
            /// <summary>
            /// The value.
            /// </summary>
            public object Value { get; private set; }


            /// <summary>
            /// Initializes a new PropertyItem object.
            /// </summary>
            /// <param name="groupName">The group name.</param>
            /// <param name="property">The property.</param>
            /// <param name="value">The value.</param>
            public PropertyItem(string groupName, string property, object value)
            {
                // The values are set only here, so an item never changes after it is added to the
                // collection.
                GroupName = groupName;
                Property = property;
                Value = value;
            }
        }
    }


    /// <summary>
    /// Provides the routed commands.
    /// </summary>
    public static class InfoViewCommands
    {
        /// <summary>
        /// One static instance serves the whole application. OnCommandCanExecute and
        /// OnCommandExecuted recognise it by reference comparison.
        /// </summary>
        private static RoutedUICommand _takePicture = new RoutedUICommand("TakePicture", "TakePicture", typeof(InfoViewCommands));


        /// <summary>
        /// Retrieves the TakePicture command.
        /// </summary>
        public static RoutedUICommand TakePicture
        {
            get { return _takePicture; }
        }
    }
}
