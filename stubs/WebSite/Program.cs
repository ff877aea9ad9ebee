// Stand-in for the update web site: serves the files of FOLDER over plain HTTP.
// GET / lists the files (one relative path a line), GET /path returns one, both only for the right serial and Basic login;
// PUT /path stores the request's bytes. Usage: WebSite PREFIX FOLDER SERIAL USER PASSWORD
using System.Net;
using System.Text;

var folder = Path.GetFullPath(args[1]);
var login = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(args[3] + ":" + args[4]));
var listener = new HttpListener();
listener.Prefixes.Add(args[0]);
listener.Start();
Console.WriteLine("Update web site stand-in: " + args[0] + " serving " + folder);
while (true)
{
    var context = listener.GetContext();
    var request = context.Request;
    var response = context.Response;
    var path = Uri.UnescapeDataString(request.Url!.AbsolutePath.Substring(new Uri(args[0]).AbsolutePath.Length));
    var file = Path.Combine(folder, path);
    byte[] body = [];
    if (request.HttpMethod == "PUT")
    {
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        using (var output = File.Create(file)) request.InputStream.CopyTo(output);
    }
    else if (request.QueryString["serial"] != args[2] || request.Headers["Authorization"] != login)
        response.StatusCode = 403;
    else if (path == "")
    {
        response.ContentType = "text/plain; charset=utf-8";
        body = Encoding.UTF8.GetBytes(string.Join("\n", Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
            .Select(f => Path.GetRelativePath(folder, f).Replace('\\', '/'))));
    }
    else if (File.Exists(file))
        body = File.ReadAllBytes(file);
    else
        response.StatusCode = 404;
    Console.WriteLine(request.HttpMethod + " /" + path + " " + response.StatusCode);
    response.OutputStream.Write(body);
    response.Close();
}
