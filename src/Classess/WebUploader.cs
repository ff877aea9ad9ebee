/*
 * Gathers the .dll and .exe files in the program's base folder, except the running executable,
 * plus the files of a CreateDBText subfolder. It sends each one to the update URL with a PUT
 * request under its relative name and reports each file to the window passed to the constructor.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;

namespace NetworkUpdater.Classess
{
    public class WebUploader
    {
        MainWindow mainWindow;

        public WebUploader(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;
        }

        public void UploadFiles()
        {
            try
            {
                var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
                // The running program's own file name is used below to leave it out of the upload.
                var updaterName = Path.GetFileName(Assembly.GetEntryAssembly().Location);
                // The extension is lowercased before the check, so "App.DLL" counts. Only the top
                // folder is searched.
                var files = Directory.GetFiles(baseDirectory)
                    .Where(q => new[] { ".dll", ".exe" }.Contains(Path.GetExtension(q).ToLower()) && Path.GetFileName(q) != updaterName)
                    .Select(q => Path.GetFileName(q)).ToList();
                var createDBText = Path.Combine(baseDirectory, "CreateDBText");
                if (Directory.Exists(createDBText))
                    files.AddRange(Directory.GetFiles(createDBText).Select(q => "CreateDBText/" + Path.GetFileName(q)));
                using (WebClient client = new WebClient())
                {
                    foreach (var item in files)
                    {
                        // Each file is read fully into memory. A failure skips the files that
                        // remain.
                        client.UploadData(StaticVariables.WebUrl + item, "PUT", File.ReadAllBytes(Path.Combine(baseDirectory, item)));
                        mainWindow.Add_to_Preview("ارسال فایل " + item);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
    }
}
