/*
 * Updates the program folder at startup, choosing a mode from config.txt. The constructor reads
 * config.txt (network path, mode, password) and config2.txt (web settings into StaticVariables).
 * Window_Loaded then stores the network path and runs UpdatefromNetwork on a background thread.
 * That method either copies newer .dll/.exe files and the CreateDBText folder from the network
 * folder and restarts Asan7.exe, or hands off to the web downloader or uploader. In each of those
 * branches it then closes the window. Progress goes to the list through Add_to_Preview, which can
 * be called from any thread.
 */
using System;
using System.Linq;
using System.Windows;
using System.Diagnostics;
using System.IO;
using System.Windows.Controls;
using System.Threading;
using NetworkUpdater.Classess;

namespace NetworkUpdater
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// First line of config.txt, set in Window_Loaded before the worker thread starts; it is
        /// the source folder in network mode.
        /// </summary>
        string NetPath;
        /// <summary>
        /// Second line of config.txt, or null if the file has fewer lines; with Pass it selects the
        /// update mode.
        /// </summary>
        public string Mode { get; private set; }
        /// <summary>
        /// Third line of config.txt, or null if the file has fewer than three lines.
        /// </summary>
        public string Pass { get; private set; }

        public MainWindow()
        {
            InitializeComponent();
            // Runs before Window_Loaded, so Mode, Pass and StaticVariables are already set when
            // the worker thread reads them.
            SetMode();
        }

        private void SetMode()
        {
            try
            {
                if (!File.Exists("config.txt")) return;
                var conf = File.ReadAllLines("config.txt");
                // Each index is guarded, so a shorter file leaves the remaining properties null
                // instead of throwing.
                if (conf.Count() > 0)
                {
                    lblPath.Text = "Path:" + conf[0];
                }
                if (conf.Count() > 1)
                {
                    Mode = conf[1];
                }

                if (conf.Count() > 2)
                {
                    Pass = conf[2];
                }

                // Network mode needs both lines present and empty: lines "\\srv\app", "", "" give
                // Mode "" and Pass "" and match, while a one-line file leaves both null, which are
                // equal but not "", so the labels are cleared.
                if (Mode == Pass && Mode == "")
                {
                    lblMode.Text = "Update from Network";
                }
                else
                {
                    lblPath.Text = "";
                    lblMode.Text = "";
                }
                // Line order is URL, serial, user name, password; missing lines leave those values
                // null.
                if (File.Exists("config2.txt"))
                {
                    conf = File.ReadAllLines("config2.txt");
                    if (conf.Count() > 0)
                    {
                        StaticVariables.WebUrl = conf[0];
                    }
                    if (conf.Count() > 1)
                    {
                        StaticVariables.serial = conf[1];
                    }
                    if (conf.Count() > 2)
                    {
                        StaticVariables.UserName = conf[2];
                    }
                    if (conf.Count() > 3)
                    {
                        StaticVariables.Password = conf[3];
                    }
                }
                else
                {
                    // Only reported; the web modes then see null settings and do nothing.
                    Add_to_Preview("config2.txt یافت نشد !!!!");
                }

            }
            catch (Exception ex)
            {
                // Values read before the failing step keep their values.
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        private void UploadFiles()
        {
            WebUploader webUploader = new WebUploader(this);
            webUploader.UploadFiles();
        }

        /// <summary>
        /// Runs on a worker thread, which is why Title and Close go through the dispatcher.
        /// </summary>
        private void UpdatefromNetwork()
        {
            if (Mode == Pass && Mode == "")
            {
                try
                {
                    // Asan7 is stopped first so its files can be deleted and replaced.
                    KillProcess();
                    // Only files directly in NetPath are scanned; subfolders other than
                    // CreateDBText are not copied.
                    var netFiles = Directory.GetFiles(NetPath);
                    var localFiles = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory);
                    foreach (var item in netFiles)
                    {
                        // Lowercased so that .DLL or .EXE also match the cases below.
                        var extention = Path.GetExtension(item).ToLower();
                        switch (extention)
                        {
                            case ".dll":
                            case ".exe":
                                // Local files are matched by exact file-name string.
                                var localFile = localFiles.Where(q => Path.GetFileName(q) == Path.GetFileName(item));
                                if (!localFile.Any())
                                {
                                    File.Copy(item, AppDomain.CurrentDomain.BaseDirectory + "\\" + Path.GetFileName(item));
                                    Add_to_Preview("افزودن فایل " + Path.GetFileName(item));
                                }
                                else
                                {
                                    FileInfo fa = new FileInfo(item);
                                    FileInfo fb = new FileInfo(localFile.First());

                                    // Only a strictly newer network copy replaces the local one;
                                    // an equal or older timestamp leaves it alone.
                                    if (fa.LastWriteTime > fb.LastWriteTime)
                                    {
                                        // File.Copy without overwrite throws if the target exists,
                                        // so the old file is deleted first.
                                        File.Delete(localFile.First());
                                        File.Copy(item, AppDomain.CurrentDomain.BaseDirectory + "\\" + Path.GetFileName(item));
                                        Add_to_Preview("بروزرسانی  فایل " + Path.GetFileName(item));
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    UpdateCreateDBText(NetPath + "\\CreateDBText", AppDomain.CurrentDomain.BaseDirectory + "\\CreateDBText");
                }
                catch (Exception ex)
                {
                    // An error ends the copying loop, but the restart below still runs.
                    System.Windows.MessageBox.Show(ex.Message);
                }
                // After a three-second pause, Asan7.exe is started by its relative name.
                Thread.Sleep(3000);
                Process myProcess = new Process();
                myProcess.StartInfo = new ProcessStartInfo("Asan7.exe");
                myProcess.Start();
                Add_to_Preview("اتمام عملیات !!!");
                this.Dispatcher.Invoke(() =>
                {
                    Close();
                });
            }

            else
            {
                // Mode is compared case-insensitively and all four web settings must be non-null.
                if (Mode != null && Mode.ToLower() == "DownloadFromWeb".ToLower() && StaticVariables.WebUrl != null && StaticVariables.serial != null && StaticVariables.Password != null && StaticVariables.UserName != null)
                {
                    Add_to_Preview("شروع عملیات دانلود فایل ها از سایت ....");

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Title = "Mode:Download";
                    });
                    // The downloader receives this window.
                    WebDownloader wd = new WebDownloader();
                    wd.DownloadFilesFromWeb(this);
                    
                    Add_to_Preview("اتمام عملیات دانلود فایل ها از سایت ....");
                    // Leaves the messages on screen for seven seconds before the window closes.
                    Thread.Sleep(7000);

                    this.Dispatcher.Invoke(() =>
                    {
                        Close();
                    });
                }
                else if (Mode == "UploadToWeb" && Pass == "<upload-password>" && StaticVariables.WebUrl != null)
                { 
                    // This branch needs Mode exactly "UploadToWeb", Pass equal to a fixed literal
                    // and WebUrl set; any other combination does nothing and the window stays
                    // open.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Title = "Mode:Upload";
                    });
                    UploadFiles();
                    Add_to_Preview("اتمام عملیات !!!");
                    Thread.Sleep(7000);
                    this.Dispatcher.Invoke(() =>
                    {
                        Close();
                    });
                }
            }
        }

        /// <summary>
        /// Kills every process named Asan7 and waits for each to exit before returning.
        /// </summary>
        private static void KillProcess()
        {
            foreach (var item in Process.GetProcessesByName("Asan7"))
            {
                item.Kill();
                item.WaitForExit();
            }
        }

        /// <summary>
        /// Creates destination if needed, then copies files that are missing there or newer in
        /// source; a missing source folder throws, and the caller's catch handles it.
        /// </summary>
        void UpdateCreateDBText(string source, string destination)
        {
            if (!Directory.Exists(destination)) Directory.CreateDirectory(destination);
            var netDbFiles = Directory.GetFiles(source);
            var localDbFiles = Directory.GetFiles(destination);
            foreach (var item in netDbFiles)
            {
                var localFile = localDbFiles.Where(q => Path.GetFileName(q) == Path.GetFileName(item));
                if (!localFile.Any())
                {
                    File.Copy(item, destination + "\\" + Path.GetFileName(item));
                    Add_to_Preview("افزودن فایل " + Path.GetFileName(item));
                }
                else
                {
                    FileInfo f1 = new FileInfo(item);
                    FileInfo f2 = new FileInfo(localFile.First());
                    if (f1.LastWriteTime > f2.LastWriteTime)
                    {
                        string file = localFile.First();
                        // If the old file could not be removed, the copy is skipped and the
                        // failure is listed.
                        if (DeleteFile(file))
                        {
                            File.Copy(item, destination + "\\" + Path.GetFileName(item));
                            Add_to_Preview("بروزرسانی  فایل " + Path.GetFileName(item));
                        }
                        else
                        {
                            Add_to_Preview("عدم توانایی در بروزرسانی فایل :" + Path.GetFileName(item));
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Returns true when the path no longer exists afterwards, including when it never existed;
        /// errors from File.Delete propagate to the caller.
        /// </summary>
        private bool DeleteFile(string path)
        {
            if (File.Exists(path)) File.Delete(path);
            if (File.Exists(path))
                return false;
            else return true;
        }

        /// <summary>
        /// Marshals onto the list's UI thread and inserts at index 0, so the newest message is on
        /// top.
        /// </summary>
        public void Add_to_Preview(string message)
        {
            lst1.Dispatcher.Invoke(() =>
                {
                    lst1.Items.Insert(0, message);
                });
        }

        /// <summary>
        /// Runs on the UI thread, so the sleeps here block the window.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Thread.Sleep(1000);
                if (!File.Exists("config.txt"))
                {
                    // Added directly because this runs on the UI thread; these append in order,
                    // unlike Add_to_Preview.
                    lst1.Items.Add("فایل config.txt در مسیر برنامه یافت نشد  ");
                    lst1.Items.Add("بروز رسانی انجام نشد ");
                    lst1.Items.Add("بروز رسانی انجام نشد ");
                    lst1.Items.Add("بروز رسانی انجام نشد ");
                    lst1.Items.Add("!!!!!!!!!!!!!!!!!!!!!!!!");
                    Thread.Sleep(5000);
                    // After five seconds, Asan7.exe is started only if it exists, and the window
                    // closes without updating.
                    if (File.Exists("Asan7.exe"))
                    {
                        Process myProcess2 = new Process();
                        myProcess2.StartInfo = new ProcessStartInfo("Asan7.exe");
                        myProcess2.Start();
                    }
                    Close();
                }
                else
                {
                    var lines = File.ReadLines("config.txt");
                    // An empty config.txt throws here; the error is shown and no worker starts.
                    NetPath = lines.ToArray()[0];

                    // A separate thread lets the list update while files are copied.
                    System.Threading.Thread t1 = new System.Threading.Thread(UpdatefromNetwork);
                    t1.Start();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
    }    
}
