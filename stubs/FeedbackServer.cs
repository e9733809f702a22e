// Stand-in for the feedback service that the about tab's buttons post to; the real service belongs
// to the program's maker and can't be had here. Run it with `dotnet run stubs/FeedbackServer.cs`.
// It listens on http://localhost:5080/: POST /feedback takes the form that BtnAboutLink_Click sends
// (email, type, message, version), appends it as one line to feedback.log in the folder it runs
// from and answers 200; GET / answers a plain page listing what it has received.
using System.Net;
using System.Text;

const string prefix = "http://localhost:5080/";
string logFile = Path.Combine(Environment.CurrentDirectory, "feedback.log");

var listener = new HttpListener();
listener.Prefixes.Add(prefix);
listener.Start();
Console.WriteLine($"Feedback stand-in listening on {prefix} (log: {logFile})");

while (true)
{
    var ctx = listener.GetContext();
    var req = ctx.Request;
    string path = req.Url?.AbsolutePath ?? "/";
    int status = 200;
    string body;

    if (req.HttpMethod == "POST" && path == "/feedback")
    {
        using var reader = new StreamReader(req.InputStream, Encoding.UTF8);
        var form = System.Web.HttpUtility.ParseQueryString(reader.ReadToEnd());
        // One line per message: tabs and line breaks inside a field become spaces.
        string Field(string name) => (form[name] ?? "").Replace('\t', ' ').Replace("\r", " ").Replace("\n", " ").Trim();
        string line = string.Join('\t', DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
            Field("email"), Field("type"), Field("version"), Field("message"));
        File.AppendAllText(logFile, line + Environment.NewLine);
        Console.WriteLine(line);
        body = "Thank you, your feedback was received.";
    }
    else if (req.HttpMethod == "GET" && path == "/")
    {
        var lines = File.Exists(logFile) ? File.ReadAllLines(logFile) : Array.Empty<string>();
        body = $"Feedback received: {lines.Length}\n\ntime\temail\ttype\tversion\tmessage\n" + string.Join('\n', lines) + "\n";
    }
    else
    {
        status = 404;
        body = "Not found";
    }

    var bytes = Encoding.UTF8.GetBytes(body);
    ctx.Response.StatusCode = status;
    ctx.Response.ContentType = "text/plain; charset=utf-8";
    ctx.Response.ContentLength64 = bytes.Length;
    ctx.Response.OutputStream.Write(bytes);
    ctx.Response.Close();
}
