// Stand-in for Microsoft Graph and the identity platform's sign-in (servers that cannot be had
// here): an HTTP server on 127.0.0.1, its port the first argument. Sign-in by device code approves
// at once. GET /v1.0/me and /v1.0/me/presence answer from the Teams stand-in's state folder
// (TEAMS_STATE_DIR: activity, email). The DND app reaches it with LoginUrl
// http://127.0.0.1:PORT/login and GraphUrl http://127.0.0.1:PORT/v1.0.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;

namespace GraphServer
{
    static class Program
    {
        static readonly HashSet<string> deviceCodes = new HashSet<string>(), tokens = new HashSet<string>();

        static string State(string name, string fallback)
        {
            string path = Path.Combine(Environment.GetEnvironmentVariable("TEAMS_STATE_DIR") ?? "", name);
            return File.Exists(path) ? File.ReadAllText(path).Trim() : fallback;
        }

        static void Main(string[] args)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", args[0]));
            listener.Start();
            Console.WriteLine("Graph stand-in on http://127.0.0.1:{0}/", args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                int status = 200;
                JObject answer;
                try
                {
                    answer = Answer(context.Request, ref status);
                }
                catch (Exception ex)
                {
                    status = 500;
                    answer = new JObject { ["error"] = "server_error", ["error_description"] = ex.Message };
                }
                Console.WriteLine("{0} {1} -> {2}", context.Request.HttpMethod, context.Request.Url.AbsolutePath, status);
                byte[] body = Encoding.UTF8.GetBytes(answer.ToString());
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        static JObject Answer(HttpListenerRequest request, ref int status)
        {
            string path = request.Url.AbsolutePath;
            if (request.HttpMethod == "POST")
            {
                NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());
                if (path == "/login/devicecode")
                {
                    string code = Guid.NewGuid().ToString("N");
                    deviceCodes.Add(code);
                    string uri = "http://127.0.0.1:" + request.Url.Port + "/login/device";
                    return new JObject
                    {
                        ["device_code"] = code, ["user_code"] = code.Substring(0, 8).ToUpperInvariant(), ["verification_uri"] = uri,
                        ["interval"] = 1, ["expires_in"] = 900,
                        ["message"] = "To sign in, open " + uri + " and enter the code " + code.Substring(0, 8).ToUpperInvariant() + "."
                    };
                }
                // The client_id is never checked, and each device code is used up by its first
                // token request. The identity platform requires client_id.
                if (path == "/login/token" && deviceCodes.Remove(form["device_code"] ?? ""))
                {
                    string token = Guid.NewGuid().ToString("N");
                    tokens.Add(token);
                    return new JObject { ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = 3600 };
                }
                status = 400;
                return new JObject { ["error"] = "invalid_grant", ["error_description"] = "Unknown device code" };
            }
            string authorization = request.Headers["Authorization"] ?? "";
            if (!authorization.StartsWith("Bearer ") || !tokens.Contains(authorization.Substring(7)))
            {
                status = 401;
                return new JObject { ["error"] = new JObject { ["code"] = "InvalidAuthenticationToken" } };
            }
            string email = State("email", "");
            if (path == "/v1.0/me")
                return new JObject { ["displayName"] = email.Split('@')[0], ["mail"] = email, ["userPrincipalName"] = email };
            if (path == "/v1.0/me/presence")
                return new JObject { ["availability"] = State("activity", "Available"), ["activity"] = State("activity", "Available") };
            status = 404;
            return new JObject { ["error"] = new JObject { ["code"] = "NotFound" } };
        }
    }
}
