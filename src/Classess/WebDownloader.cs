/*
 * Downloads a list of relative file paths from the update URL and saves each file at the same
 * relative path under the application's base directory. Each saved file is reported to the main
 * window.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace NetworkUpdater.Classess
{
    public class WebDownloader
    {
        public void DownloadFilesFromWeb(MainWindow mainWindow)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.QueryString.Add("serial", StaticVariables.serial);
                    client.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(StaticVariables.UserName + ":" + StaticVariables.Password));
                    // Splitting on both CR and LF and removing empty entries accepts LF or CRLF
                    // endings and skips blank lines. For example, "a.dll\r\nCreateDBText/x.sql\n"
                    // gives two paths.
                    var files = client.DownloadString(StaticVariables.WebUrl).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var item in files)
                    {
                        var localFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, item);
                        // The subfolder, such as CreateDBText, must exist before DownloadFile
                        // writes into it.
                        Directory.CreateDirectory(Path.GetDirectoryName(localFile));
                        // The path is appended to WebUrl as it stands, so WebUrl has to end with a
                        // slash.
                        client.DownloadFile(StaticVariables.WebUrl + item, localFile);
                        mainWindow.Add_to_Preview("دریافت فایل " + item);
                    }
                }
            }
            catch (Exception ex)
            {
                // An error stops the loop, and any files already saved keep their new content.
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
    }
}
