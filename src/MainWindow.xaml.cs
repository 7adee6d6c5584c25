/*
 * Shows the module lists built by App, logs temperatures to a file on a timer and hosts an
 * optional floating temperature widget. Window_Loaded hands App's lists to the controls, sets up
 * the timer from settings and subscribes to settings changes. Default_PropertyChanged then keeps
 * the timer and widget in line with later changes. The title-bar close button only hides the
 * window, while Window_Closing stores the widget position, closes the widget, saves settings and
 * drops the handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using MODAPI;
using MOD.Controls;
using System.IO;
using MODAPI.Leds;
using System.ComponentModel;
using Module = MODAPI.Module;
using System.Drawing;

namespace MOD
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private Motherboard motherboard;
        /// <summary>
        /// DispatcherTimer ticks on the UI thread, so TmrLog_Tick can show a message box and change
        /// settings directly.
        /// </summary>
        DispatcherTimer tmrLog = new DispatcherTimer();

        private WidgetWindow tempWidget; // temp widget window holder.

        public MainWindow()
        {
            // Reads the singleton that App's constructor already created; the app exits there if
            // that failed.
            motherboard = Motherboard.Instance;  
            InitializeComponent();
            lblVersion.Text = "Version " + typeof(MainWindow).Assembly.GetName().Version;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Only presses within the title bar's height start DragMove, so clicks in the
                // content are left to the controls.
                if (e.GetPosition(this).Y <= Titlebar.ActualHeight)
                {
                    this.DragMove();
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // With no LED modules the selector's Modules stays unset, and
            // TabControl_SelectionChanged disables it when its tab is chosen.
            if (App.LedModules.Count > 0)
                ledSelector.Modules = App.LedModules;
            moduleInfo.Modules = App.Modules;
            temperatureInfo.TemperatureModules = App.TemperatureModules;

            // temperature logging.
            tmrLog.Tick += TmrLog_Tick;
            // TemperatureFileUpdateRate is in seconds, so 5 writes one line per temperature module
            // every 5 seconds.
            tmrLog.Interval = TimeSpan.FromSeconds(Properties.Settings.Default.TemperatureFileUpdateRate);
            tmrLog.IsEnabled = Properties.Settings.Default.LogTempToFile;
            Properties.Settings.Default.PropertyChanged += Default_PropertyChanged;
            // A saved ShowTemperatureWidget shows the widget again, also when the window starts hidden.
            if (Properties.Settings.Default.ShowTemperatureWidget)
                ShowTemperatureWidget();

            // A shortcut launch hides the window only after loading, so logging and the widget are
            // already running.
            if (App.LaunchedFromStartup)
            {
                Hide();
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The widget is a separate window; with the default OnLastWindowClose shutdown it
            // would keep the app alive.
            // Its place is stored first, as when it is switched off, so the Save below keeps it.
            if (tempWidget != null)
            {
                Properties.Settings.Default.TemperatureWidgetLocation = new System.Drawing.Point((int)tempWidget.Left, (int)tempWidget.Top);
                tempWidget.Close(); // Close the temp widget.
            }
            Properties.Settings.Default.Save();
            Properties.Settings.Default.PropertyChanged -= Default_PropertyChanged;
            tmrLog.Tick -= TmrLog_Tick;
        }

        void Window_Closed(object sender, EventArgs e)
        {
        }

        void TmrLog_Tick(object sender, EventArgs e)
        {
            try
            {
                // FileMode.Append creates the file if missing and writes at its end; the writer is
                // disposed after each tick so every batch is flushed.
                using (StreamWriter sw = new StreamWriter(new FileStream(Properties.Settings.Default.TemperaturFilePath, FileMode.Append, FileAccess.Write, FileShare.Write)))
                {
                    foreach (Module item in App.TemperatureModules)
                    {
                        // One CSV line per module: timestamp, "DIMM" plus the module name,
                        // temperature and unit, so a module named 1 at 40 gives
                        // "...,DIMM1,40,Celsius".
                        sw.WriteLine(string.Format("{0},DIMM{1},{2},{3}", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"), item.Name, item.Temperature, "Celsius"));
                    }
                }
            }
            catch (Exception exception)
            {
                // Clearing LogTempToFile raises PropertyChanged, which disables the timer before
                // the message appears, so the error is reported once instead of on every tick.
                Properties.Settings.Default.LogTempToFile = false;
                MessageBox.Show("There was an error  writing to file" + Properties.Settings.Default.TemperaturFilePath + ".\r\n" + exception.Message);
            }
        }

        #region Custom Buttons

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // hide upon close (not exiting app)
            this.Hide();
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            tabSettings.IsSelected = true;
        }

        private void btnAbout_Click(object sender, RoutedEventArgs e)
        {
            tabAbout.IsSelected = true;
        }

        private void chkStartWithWindows_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so only an explicit true creates the shortcut.
            if (chkStartWithWindows.IsChecked == true)
                App.CreateShortcut();
            else
                App.DeleteShortcut();
        }
        #endregion

        void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Each handled setting maps to one timer or widget property; other property names are
            // ignored.
            if (e.PropertyName == "TemperatureFileUpdateRate")
            {
                tmrLog.Interval = TimeSpan.FromSeconds(Properties.Settings.Default.TemperatureFileUpdateRate);
            }
            else if (e.PropertyName == "LogTempToFile")
            {
                tmrLog.IsEnabled = Properties.Settings.Default.LogTempToFile;
            }
            else if (e.PropertyName == "ShowTemperatureWidget")
            {
                if (Properties.Settings.Default.ShowTemperatureWidget) // show widget
                {
                    // Dispatcher.Invoke runs the widget work on the UI thread even if the setting
                    // is changed from another thread.
                    this.Dispatcher.Invoke(() =>
                    {
                        ShowTemperatureWidget();
                    });
                }
                else if (tempWidget != null)
                {
                    // The position is stored before closing so the next ShowTemperatureWidget
                    // reopens the widget in the same place.
                    Properties.Settings.Default.TemperatureWidgetLocation = new System.Drawing.Point((int)tempWidget.Left, (int)tempWidget.Top);
                    this.Dispatcher.Invoke(() =>
                    {
                        tempWidget.Close();
                    });
                }
            }
            else if (e.PropertyName == "TemperatureWidgetTransparency")
            {
                if (tempWidget == null)
                    return;
                this.Dispatcher.Invoke(() =>
                {
                    // Transparency is a percentage turned into opacity: 30 gives 1 - 0.3 = 0.7.
                    tempWidget.Opacity = 1d - Properties.Settings.Default.TemperatureWidgetTransparency / 100d;
                });
            }
        }

        private void ShowTemperatureWidget()
        {
            // Each call makes a new window, placed and faded from the saved settings.
            tempWidget = new WidgetWindow();
            tempWidget.Left = Properties.Settings.Default.TemperatureWidgetLocation.X;
            tempWidget.Top = Properties.Settings.Default.TemperatureWidgetLocation.Y;
            tempWidget.Opacity = 1d - Properties.Settings.Default.TemperatureWidgetTransparency / 100d;
            tempWidget.Show();
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (tabLed.IsSelected)
            {
                // The lifted comparison is false for a null list, so no message appears then; an
                // empty list shows the message and disables the selector.
                if (App.LedModules?.Count < 1)
                {
                    MessageBox.Show("Ballistix Modules with LEDs not detected");
                    ledSelector.IsEnabled = false;
                }
            }
            else if (tabTemperature.IsSelected)
            {
                // Disabling the tab itself stops it from being selected again, so this message
                // shows only once.
                if (App.TemperatureModules?.Count < 1)
                {
                    MessageBox.Show("Ballistix Modules with temperature sensor not detected");
                    tabTemperature.IsEnabled = false;
                }
            }
        }
    }
}
