/*
 * Shows live diagnostics for a MainWindow by reading its private fields through reflection. A
 * refresh fetches the remote object field, lists that object's public properties and fields, and
 * summarizes a fixed set of device fields. Refreshes run from the Refresh button or, once auto
 * refresh is toggled on, from a one-second DispatcherTimer. Every row is built by
 * AddPropertyDisplay. Every log line goes through LogMessage into both a StringBuilder and the
 * on-screen log box, which the Clear and Save buttons use. UI work is marshalled with
 * Dispatcher.Invoke, so the public WriteLine can be called from other threads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Newtonsoft.Json;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DrasaVo
{
    public partial class DebugWindow : Window
    {
        /// <summary>
        /// Created in InitializeDebugWindow and left stopped until auto refresh is switched on; it
        /// ticks on the UI thread.
        /// </summary>
        private DispatcherTimer refreshTimer;
        /// <summary>
        /// Checked on each tick as well as driving Start and Stop, so a tick already queued when
        /// auto refresh is turned off does nothing.
        /// </summary>
        private bool isAutoRefreshEnabled = false;
        /// <summary>
        /// Reassigned on every refresh, so null here means the last lookup found no field or no
        /// value.
        /// </summary>
        private object remoteObjectInstance;
        /// <summary>
        /// Target of all reflection reads; when null, the remote object reports as unavailable and
        /// the device panel gets no rows.
        /// </summary>
        private MainWindow mainWindow;

        public DebugWindow(MainWindow mainWindow)
        {
            InitializeComponent();
            this.mainWindow = mainWindow;
            InitializeDebugWindow();
        }
        
        /// <summary>
        /// Field initializers run before the constructor body, so this buffer exists when
        /// InitializeDebugWindow logs its first line.
        /// </summary>
        private StringBuilder debugLog = new StringBuilder();
        
        /// <summary>
        /// Sets up the timer without starting it and fills the panel with placeholder rows, so the
        /// window shows content before any refresh.
        /// </summary>
        private void InitializeDebugWindow()
        {
            // Initialize refresh timer
            refreshTimer = new DispatcherTimer();
            refreshTimer.Interval = TimeSpan.FromSeconds(1); // Refresh every second
            refreshTimer.Tick += RefreshTimer_Tick;

            // Show basic test info
            UpdateStatus("Debug window initialized", true);
            LogMessage("Debug window opened successfully");
            
            // Test simple data first
            ShowTestData();
        }

        private void RefreshTimer_Tick(object sender, EventArgs e)
        {
            if (isAutoRefreshEnabled)
            {
                RefreshData();
            }
        }

        /// <summary>
        /// Clears both panels, then adds three rows to the properties panel only, because
        /// AddPropertyDisplay defaults to it; the device panel stays empty until a refresh.
        /// </summary>
        private void ShowTestData()
        {
            Dispatcher.Invoke(() =>
            {
                RemoteObjectProperties.Children.Clear();
                DeviceInformation.Children.Clear();
                
                // Show simple test data
                AddPropertyDisplay("Test", "Debug window is working!", "Green");
                AddPropertyDisplay("Status", "Window opened successfully", "White");
                AddPropertyDisplay("Time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "LightBlue");
            });
        }

        /// <summary>
        /// Fetches the remote object anew each time, so a replaced field value is picked up. When
        /// it is null, the panels keep their previous rows and only the status turns red. Any
        /// exception reaching here becomes a red status and a log line instead of escaping to the
        /// timer or button handler.
        /// </summary>
        private void RefreshData()
        {
            try
            {
                // Get the RemoteObject instance from MainWindow
                remoteObjectInstance = GetRemoteObjectFromMainWindow();

                if (remoteObjectInstance != null)
                {
                    UpdateStatus("Connected", true);
                    UpdateRemoteObjectProperties();
                    UpdateDeviceInformation();
                    LogMessage($"Data refreshed at {DateTime.Now:HH:mm:ss.fff}");
                }
                else
                {
                    UpdateStatus("RemoteObject not available", false);
                    LogMessage("RemoteObject instance not found");
                }
            }
            catch (Exception ex)
            {
                UpdateStatus($"Error: {ex.Message}", false);
                LogMessage($"Error refreshing data: {ex.Message}");
            }
        }

        /// <summary>
        /// Reads MainWindow's private instance field VELTELOR_DND_RObject by name. A missing field,
        /// a null mainWindow or a reflection error all yield null; only the error is also logged.
        /// </summary>
        private object GetRemoteObjectFromMainWindow()
        {
            try
            {
                // Access the RemoteObject through reflection from MainWindow
                var remoteObjectField = typeof(MainWindow).GetField("VELTELOR_DND_RObject",
                    BindingFlags.NonPublic | BindingFlags.Instance);
                
                if (remoteObjectField != null && mainWindow != null)
                {
                    return remoteObjectField.GetValue(mainWindow);
                }
            }
            catch (Exception ex)
            {
                LogMessage($"Error accessing RemoteObject: {ex.Message}");
            }

            return null;
        }

        private void UpdateStatus(string message, bool isConnected)
        {
            Dispatcher.Invoke(() =>
            {
                // Green when connected, red otherwise; the time shown is when the status was last
                // set.
                StatusText.Text = "● " + message;
                StatusText.Foreground = isConnected ? System.Windows.Media.Brushes.Green : System.Windows.Media.Brushes.Red;
                LastUpdateText.Text = $"Last update: {DateTime.Now:HH:mm:ss}";
            });
        }

        private void UpdateRemoteObjectProperties()
        {
            Dispatcher.Invoke(() =>
            {
                // Rows are rebuilt from scratch on each refresh.
                RemoteObjectProperties.Children.Clear();

                if (remoteObjectInstance == null)
                {
                    AddPropertyDisplay("RemoteObject", "null", "Red");
                    return;
                }

                try
                {
                    var type = remoteObjectInstance.GetType();
                    // Only public instance members are listed: properties first in white, then
                    // fields in light blue.
                    var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
                    var fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance);

                    // Display properties
                    foreach (var prop in properties)
                    {
                        // Each read is guarded on its own, so a throwing getter yields one red row
                        // and the listing continues.
                        try
                        {
                            // A null value is shown as the word null rather than an empty row.
                            var value = prop.GetValue(remoteObjectInstance)?.ToString() ?? "null";
                            AddPropertyDisplay(prop.Name, value, "White");
                        }
                        catch (Exception ex)
                        {
                            AddPropertyDisplay(prop.Name, $"Error: {ex.Message}", "Red");
                        }
                    }

                    // Display fields
                    foreach (var field in fields)
                    {
                        try
                        {
                            var value = field.GetValue(remoteObjectInstance)?.ToString() ?? "null";
                            AddPropertyDisplay(field.Name, value, "LightBlue");
                        }
                        catch (Exception ex)
                        {
                            AddPropertyDisplay(field.Name, $"Error: {ex.Message}", "Red");
                        }
                    }
                }
                catch (Exception ex)
                {
                    AddPropertyDisplay("Error", ex.Message, "Red");
                }
            });
        }

        private void UpdateDeviceInformation()
        {
            Dispatcher.Invoke(() =>
            {
                DeviceInformation.Children.Clear();

                try
                {
                    // Get device information from MainWindow through reflection
                    var deviceFields = new[]
                    {
                        "devices",
                        "dicConnectedDevice",
                        "dicConnectedDeivceModel",
                        "selected_device_path",
                        "isRemoved"
                    };

                    // Each name is looked up as a private instance field of MainWindow. A name
                    // with no such field produces no row at all, while a failed read produces a
                    // red row.
                    foreach (var fieldName in deviceFields)
                    {
                        try
                        {
                            var field = typeof(MainWindow).GetField(fieldName, 
                                BindingFlags.NonPublic | BindingFlags.Instance);
                            
                            if (field != null && mainWindow != null)
                            {
                                var value = field.GetValue(mainWindow);
                                // Collections are summarized by their count instead of listing
                                // contents.
                                var displayValue = FormatValue(value);
                                AddPropertyDisplay(fieldName, displayValue, "White", DeviceInformation);
                            }
                        }
                        catch (Exception ex)
                        {
                            AddPropertyDisplay(fieldName, $"Error: {ex.Message}", "Red", DeviceInformation);
                        }
                    }
                }
                catch (Exception ex)
                {
                    AddPropertyDisplay("Error", ex.Message, "Red", DeviceInformation);
                }
            });
        }

        /// <summary>
        /// Order matters: arrays and dictionaries also implement ICollection, so they are tested
        /// first to get their own labels. For example, an int[3] gives Array[3], a dictionary with
        /// 2 entries gives Dictionary[2 items], and a List&lt;string&gt; of 4 gives List`1[4
        /// items], because Type.Name keeps the generic arity suffix.
        /// </summary>
        private string FormatValue(object value)
        {
            if (value == null) return "null";
            
            if (value is Array array)
            {
                return $"Array[{array.Length}]";
            }
            
            if (value is System.Collections.IDictionary dict)
            {
                return $"Dictionary[{dict.Count} items]";
            }
            
            if (value is System.Collections.ICollection collection)
            {
                return $"{value.GetType().Name}[{collection.Count} items]";
            }

            return value.ToString();
        }

        /// <summary>
        /// Builds one row from a yellow name label at least 150 wide and a wrapping value text. The
        /// row goes into target or, when target is null, the properties panel. colorName is parsed
        /// by BrushConverter, so it must be a color name or code that converter accepts.
        /// </summary>
        private void AddPropertyDisplay(string name, string value, string colorName, Panel target = null)
        {
            var stackPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0, 2, 0, 0)
            };

            var nameText = new TextBlock
            {
                Text = name + ": ",
                Style = (Style)FindResource("DebugTextStyle"),
                Foreground = System.Windows.Media.Brushes.Yellow,
                MinWidth = 150
            };

            var valueText = new TextBlock
            {
                Text = value,
                Style = (Style)FindResource("DebugTextStyle"),
                Foreground = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFromString(colorName),
                TextWrapping = TextWrapping.Wrap
            };

            stackPanel.Children.Add(nameText);
            stackPanel.Children.Add(valueText);
            (target ?? RemoteObjectProperties).Children.Add(stackPanel);
        }

        private void LogMessage(string message)
        {
            // The timestamp is taken at the call, before switching to the UI thread, so entries
            // carry the time they were logged.
            string logEntry = $"[{DateTime.Now:HH:mm:ss.fff}] {message}\n";
            
            // The buffer is changed on the UI thread only, where Clear and Save read it.
            Dispatcher.Invoke(() =>
            {
                debugLog.Append(logEntry);
                // Appending to both the buffer and the text box keeps a saved file matching what
                // is shown.
                DebugLogTextBox.AppendText(logEntry);
                DebugLogTextBox.ScrollToEnd();
            });
        }

        /// <summary>
        /// Public entry point so other code can write to this window's log.
        /// </summary>
        public void WriteLine(string message)
        {
            LogMessage(message);
        }

        #region Event Handlers

        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            RefreshData();
        }

        private void AutoRefreshToggle_Click(object sender, RoutedEventArgs e)
        {
            // Each click flips the flag, starts or stops the timer to match, and relabels the
            // button.
            isAutoRefreshEnabled = !isAutoRefreshEnabled;
            
            if (isAutoRefreshEnabled)
            {
                AutoRefreshToggle.Content = "⏸️ Auto Refresh";
                refreshTimer.Start();
                LogMessage("Auto refresh enabled");
            }
            else
            {
                AutoRefreshToggle.Content = "▶️ Auto Refresh";
                refreshTimer.Stop();
                LogMessage("Auto refresh disabled");
            }
        }

        private void ClearLogButton_Click(object sender, RoutedEventArgs e)
        {
            // Buffer and box are cleared together, and the next call leaves one entry recording
            // the clear, which a later save includes.
            debugLog.Clear();
            DebugLogTextBox.Clear();
            LogMessage("Debug log cleared");
        }

        private void SaveLogButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Stamped to the second, so two saves within the same second write the same file
                // name and WriteAllText replaces the earlier file.
                string fileName = $"VELTELOR_Debug_Log_{DateTime.Now:yyyyMMdd_HHmmss}.txt";
                string filePath = System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                    fileName);

                // Writes the buffer, which holds the same entries as the text box.
                System.IO.File.WriteAllText(filePath, debugLog.ToString());
                LogMessage($"Debug log saved to: {filePath}");
                
                MessageBox.Show($"Debug log saved to:\n{filePath}", 
                    "Save Complete", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                // Failures such as an unwritable desktop path are logged and shown rather than
                // thrown.
                LogMessage($"Error saving log: {ex.Message}");
                MessageBox.Show($"Error saving log:\n{ex.Message}", 
                    "Save Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            refreshTimer?.Stop();
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Stopping here too covers closes that do not go through the Close button; stopping an
            // already stopped timer has no effect.
            refreshTimer?.Stop();
            base.OnClosed(e);
        }

        #endregion
    }
}
