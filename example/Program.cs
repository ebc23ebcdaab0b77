/*
 * Sets up a fresh temporary folder tree as the library's paths. It then imitates what the
 * installers leave behind: a registry value for the scanner driver, and the codec specifications
 * copied into the application data folder. Only after that does it get and initialise the
 * application manager. It prints the version, the number of MDF barcodes and the default
 * configuration version, and finally cleans up.
 */
using System;
using System.IO;
using Microsoft.Win32;
using NGApplicationManager;
using NGSolutionGlobals;

namespace Example
{
    /// <summary>
    /// Starts the library the way the program's window does and prints what a few small jobs return.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            string root = Path.Combine(Path.GetTempPath(), "ngam-example");
            // Deleting the old tree makes every run start empty, so File.Copy below, which does
            // not overwrite, finds no target already there.
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
            Paths.App = Path.Combine(root, "App");
            Paths.ApplicationData = Path.Combine(root, "AppData");
            Paths.Temp = Path.Combine(root, "Temp");
            Paths.ResourceFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
            Directory.CreateDirectory(Paths.App);
            Directory.CreateDirectory(Paths.ApplicationData);
            Directory.CreateDirectory(Paths.Temp);

            // what the scanner driver's installer writes
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\CoreScanner", "Version", "3.5.0.0");
            // what the application's installer puts into its data folder: the codec specifications
            foreach (string file in Directory.GetFiles(Path.Combine(Paths.ResourceFilePath, "Specifications"), "*", SearchOption.AllDirectories))
            {
                // The resource root prefix is swapped for the data folder, e.g.
                // Resources\Specifications\a.xml becomes AppData\Specifications\a.xml, keeping the
                // subfolders.
                string target = Paths.ApplicationData + file.Substring(Paths.ResourceFilePath.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }

            ApplicationManager manager = ApplicationManager.GetManager();
            manager.Init();

            Console.WriteLine("Version: " + manager.GetApplicationVersionNumber() + " build " + manager.GetApplicationBuildNumber());
            Console.WriteLine("Barcodes for MDF: " + manager.GetBarcodeListForMDF().Count);
            Console.WriteLine("Default configuration version: " + manager.GetDefaultConfigFileVersion);

            manager.CleanUp();
        }
    }
}
