/*
 * Starts a WPF app that reads memory modules from the motherboard and keeps their saved
 * configuration in step with them. The constructor runs in a fixed order. It ends the process if
 * another copy of the executable is running, relaunches elevated when not admin, and gets the
 * Motherboard singleton. It then reconciles the saved module list with the detected modules by
 * index and fills the static Modules, TemperatureModules and LedModules lists that the windows
 * read. After setup it listens to settings changes so the SoftwareClock setting turns host sync on
 * the LED modules on or off, and static helpers create or delete a Startup-folder shortcut through
 * the shell link COM object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Principal;
using System.Windows;
using MOD.Modules;
using Module = MODAPI.Module;

namespace MOD
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// Modules found on the motherboard, in the order of the saved configuration entries;
        /// filled once by the constructor and read by the windows.
        /// </summary>
        public static List<Module> Modules;
        /// <summary>
        /// Subsets of Modules, built right after it: those with a temperature sensor and those with
        /// LEDs.
        /// </summary>
        public static List<Module> TemperatureModules;
        public static List<Module> LedModules;
        /// <summary>
        /// Set in OnStartup when the command line holds the startup argument that CreateShortcut
        /// writes into the shortcut; MainWindow then hides itself after loading.
        /// </summary>
        public static bool LaunchedFromStartup;

        private App()
        {
            #region single instance check

            // Counts processes whose name equals the entry assembly's file name without extension;
            // the current process is one of them, so a count above one means another copy is
            // running.
            int instanceCount = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetEntryAssembly().Location)).Length;
            if (instanceCount > 1)
            {
                MessageBox.Show("Another instance of MOD is already running.", "Contoso MOD Utility");
                // Kill ends this process at once, so none of the setup below runs in the second
                // copy.
                Process.GetCurrentProcess().Kill();
            }

            // Run as admin
            if (!IsAdmin())
            {
                // RunAsRestart either starts an elevated copy or gives up, and this process exits
                // in both cases; its result is not checked.
                RunAsRestart();
                Environment.Exit(0);
            }
            #endregion

            // find motherboard
            MODAPI.Motherboard motherboard;
            try
            {
                // The singleton getter may throw; its message is shown and the app exits before
                // any settings are touched.
                motherboard = MODAPI.Motherboard.Instance;
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception.ToString());
                MessageBox.Show(exception.Message, ResourceAssembly.GetName().Name);
                Environment.Exit(0);
                // Environment.Exit does not end the method for the compiler, so the return keeps
                // motherboard definitely assigned below.
                return;
            }

            // Registered only after the motherboard is found, so failures above do not reach
            // Domain_UnhandledException.
            AppDomain.CurrentDomain.UnhandledException += Domain_UnhandledException;

            // load settings
            // load modules from settings
            // Sync model with configuration;
            if (MOD.Properties.Settings.Default.Modules == null)
            {
                // A fresh settings file has no Modules collection; an empty one makes the
                // reconciliation below treat every detected module as new.
                MOD.Properties.Settings.Default.Modules = new System.Collections.ObjectModel.ObservableCollection<IModuleConfiguration>();
            }
            // Saved entries are keyed by SystemIndex, the position in motherboard.Modules, and
            // detected modules are simply 0 to Count-1; both queries are lazy and run when the
            // lists below are built.
            IEnumerable<int> configurationIndexes = MOD.Properties.Settings.Default.Modules.Select(index => index.SystemIndex);
            IEnumerable<int> systemIndexes = Enumerable.Range(0, motherboard.Modules.Count);

            // Example: saved indexes {0,1,3} with 3 detected modules {0,1,2} give obsolete {3} and
            // new {2}. Both are copied into lists because the settings collection is changed while
            // they are walked.
            List<int> obsoleteConfiguration = new List<int>(configurationIndexes.Except(systemIndexes));
            List<int> newMemoryModules = new List<int>(systemIndexes.Except(configurationIndexes));


            foreach (int index in obsoleteConfiguration)
            {
                // Except yields each index once, so each pass removes the first saved entry with
                // that SystemIndex.
                MOD.Properties.Settings.Default.Modules.Remove(MOD.Properties.Settings.Default.Modules.Where(x=> x.SystemIndex == index).FirstOrDefault());// remove from config.
            }

            // New Modules Found
            if (newMemoryModules.Count() > 0)
            {
                foreach (var id in newMemoryModules)
                {
                    // A new module keeps its detected name unless a saved entry already uses it;
                    // then " NEW" is appended on both the hardware module and the new entry, so a
                    // second "A" becomes "A NEW".
                    var name = motherboard.Modules[id].Name;

                    int count = MOD.Properties.Settings.Default.Modules.Where(x => x.Name == name).Count();
                    if (count > 0)  // module name already taken
                    {
                        name = name + " NEW";
                        motherboard.Modules[id].Name = name;
                    }
                    // add new configuration
                    MOD.Properties.Settings.Default.Modules.Add(new ModuleConfiguration(id, name));
                }
            }

            // Settings are written only when reconciliation added or removed entries.
            if ((newMemoryModules.Count() > 0) || (obsoleteConfiguration.Count() > 0))
                MOD.Properties.Settings.Default.Save();

            // sync up names.
            foreach (var mod in MOD.Properties.Settings.Default.Modules)
            {
                // Saved names override detected ones so user-chosen names reach the Module
                // objects; after reconciliation every remaining SystemIndex lies within the
                // detected range.
                motherboard.Modules[mod.SystemIndex].Name = mod.Name;
            }

            // Modules follows the order of the settings collection rather than hardware order, so
            // newly found modules come after older saved entries.
            var indexes = MOD.Properties.Settings.Default.Modules.Select(x => x.SystemIndex);
            Modules = new List<Module>(indexes.Count());
            foreach (var index in indexes)
            {
                Modules.Add(motherboard.Modules[index]);
            }
            // Both subsets share the Module objects held in Modules and keep their order.
            TemperatureModules = Modules.Where(mod => mod.HasTemperatureSensor).ToList();
            LedModules = Modules.Where(mod => mod.HasLeds).ToList();

            // init complete, listen to events
            MOD.Properties.Settings.Default.PropertyChanged += Default_PropertyChanged;
        }

        /// <summary>
        /// Shows the message of any unhandled exception in the domain; the cast assumes
        /// ExceptionObject is an Exception, and any failure while showing it is ignored.
        /// </summary>
        private void Domain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                MessageBox.Show(((Exception)e.ExceptionObject).Message);
            }
            catch
            {
            }
        }


        ~App()
        {
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Matches only the whole argument "startup", as passed by the Startup shortcut.
            LaunchedFromStartup = e.Args.Contains("startup");
            base.OnStartup(e);
        }

        void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only SoftwareClock is handled here; MainWindow reacts to the other settings.
            if (e.PropertyName == "SoftwareClock")
            {
                if (MOD.Properties.Settings.Default.SoftwareClock)
                    this.RunModuleSync();
                else
                    this.StopModuleSync();
            }
        }

        #region Check for admin
        /// <summary>
        /// Is User An Administrator
        /// </summary>
        private bool IsAdmin()
        {
            // On the Win32Windows platform no role check is made and the process counts as admin.
            if (Environment.OSVersion.Platform == PlatformID.Win32Windows)
            {
                return true;
            }
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Runs Monitor As Administrator
        /// </summary>
        /// <returns>Success or Fail</returns>
        private bool RunAsRestart()
        {
            // GetCommandLineArgs includes the program path first; a "runas" argument marks a copy
            // started by this method, so elevation is not requested a second time.
            string[] args = Environment.GetCommandLineArgs();
            for (int index = 0; index < args.Length; ++index)
            {
                if (args[index].Equals("runas"))
                {
                    // already requested once.
                    return false;
                }
            }

            // UseShellExecute with the runas verb asks the shell to start this executable
            // elevated; "runas" leads the arguments as the marker checked above, followed by all
            // current arguments including the program path.
            var startInfo = new ProcessStartInfo
            {
                UseShellExecute = true,
                WorkingDirectory = Environment.CurrentDirectory,
                FileName = Process.GetCurrentProcess().MainModule.FileName,
                Verb = "runas",
                Arguments = "runas " + String.Join(" ", args)
            };
            try
            {
                // Process.Start throws when elevation is refused, which yields false.
                Process.Start(startInfo);
            }
            catch
            {
                // The user did not allow the application to run as
                // administrator
                return false;
            }
            // True only means the elevated process was started; the caller exits either way.
            return true;
        }
        #endregion

        #region Startup Shortcut
        /// <summary>
        /// Reports whether MOD.lnk exists in the user's Startup folder, built from the profile path
        /// plus a fixed relative path that CreateShortcut and DeleteShortcut also use.
        /// </summary>
        public static bool ShortcutExists
        {
            get
            {
                string startmenu = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                string startupFolder = Path.Combine(startmenu, "AppData\\Roaming\\Microsoft\\Windows\\Start Menu\\Programs\\Startup\\MOD.lnk");
                return File.Exists(startupFolder);
            }
        }
        public static void CreateShortcut()
        {
            try
            {
                // Create shortcut link from our app path
                IShellLink link = (IShellLink)new ShellLink();
                // The shortcut starts this executable from its own folder with the startup
                // argument, which OnStartup turns into LaunchedFromStartup.
                link.SetDescription("MOD");
                link.SetPath(Process.GetCurrentProcess().MainModule.FileName);
                link.SetWorkingDirectory(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName));
                link.SetArguments("startup");

                // Get shortcut folder
                string startmenu = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

                // Name  our shortcut
                string startupFolder = Path.Combine(startmenu, "AppData\\Roaming\\Microsoft\\Windows\\Start Menu\\Programs\\Startup\\MOD.lnk");
                // The same COM object is cast to IPersistFile to write the .lnk file; passing
                // false to Save does not make that file the object's current file.
                IPersistFile fileSaver = (IPersistFile)link;

                // Save updated shortcut

                fileSaver.Save(startupFolder, false);
            }
            catch (Exception e)
            {
                // COM and file errors are shown to the user and not rethrown.
                MessageBox.Show(e.Message);
            }
        }
        public static void DeleteShortcut()
        {
            try
            {
                string startmenu = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

                string startupFolder = Path.Combine(startmenu, "AppData\\Roaming\\Microsoft\\Windows\\Start Menu\\Programs\\Startup\\MOD.lnk");
                // File.Delete does nothing when the file is absent; other errors surface as a
                // message.
                File.Delete(startupFolder);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// COM interface declaration whose member order must match the native vtable; reordering or
        /// removing members would call the wrong slots.
        /// </summary>
        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("000214F9-0000-0000-C000-000000000046")]
        internal interface IShellLink
        {
            void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder pszFile, int cchMaxPath, out IntPtr pfd, int fFlags);
            void GetIDList(out IntPtr ppidl);
            void SetIDList(IntPtr pidl);
            void GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder pszName, int cchMaxName);
            void SetDescription([MarshalAs(UnmanagedType.LPWStr)]string pszName);
            void GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder pszDir, int cchMaxPath);
            void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)]string pszDir);
            void GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder pszArgs, int cchMaxPath);
            void SetArguments([MarshalAs(UnmanagedType.LPWStr)]string pszArgs);
            void GetHotkey(out short pwHotkey);
            void SetHotkey(short wHotkey);
            void GetShowCmd(out int piShowCmd);
            void SetShowCmd(int iShowCmd);
            void GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder pszIconPath, int cchIconPath, out int piIcon);
            void SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);
            void SetRelativePath([MarshalAs(UnmanagedType.LPWStr)]string pszPathRel, int dwReserved);
            void Resolve(IntPtr hwnd, int fFlags);
            void SetPath([MarshalAs(UnmanagedType.LPWStr)]string pszFile);
        }

        /// <summary>
        /// The shell's link object; CreateShortcut drives it through IShellLink and IPersistFile.
        /// </summary>
        [ComImport, Guid("00021401-0000-0000-C000-000000000046")]
        internal class ShellLink
        {
        }
        #endregion

        #region Module Sync

        /// <summary>
        /// Turns host sync on or off for the LED modules through the LED API; called when
        /// SoftwareClock changes.
        /// </summary>
        private void RunModuleSync()
        {
            MODAPI.Leds.Ddr4EneGen2.SetHostSyncEnabled(LedModules,true);
        }

        private void StopModuleSync()
        {
            MODAPI.Leds.Ddr4EneGen2.SetHostSyncEnabled(LedModules, false);
        }
        #endregion
    }
}
