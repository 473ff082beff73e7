// STAND-IN for the vendor's CRM and activation server (a licence server), which can't be had here.
// It listens on 127.0.0.1 at the port given on its command line and refuses every request with
// HTTP 401 Unauthorized: no login, OTP, lead, product key, activation or surrender is ever granted.
// Point the program at it with TORVADOR_CRM_URL=http://127.0.0.1:<port>.
using System.Net;

int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
using HttpListener listener = new();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"CRM stand-in listening on http://127.0.0.1:{port}/ (refuses every request)");
while (true)
{
    HttpListenerContext context = await listener.GetContextAsync();
    context.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
    context.Response.Close();
}
