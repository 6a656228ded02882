//Stand-in for the PHP server at http://passwords.example/, which can't be had here.
//It answers the four pages the program asks for and keeps the rows in memory while it runs.
//Start: mono PasswordServer.exe PORT name:password ..., then run the program with http_proxy=http://127.0.0.1:PORT
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace PasswordServer
{
    //A row of the password table
    public class PasswordRow
    {
        public int PassID;
        public string UserID, Account, Email, Username, Password;
    }

    //A row of the passkey table
    public class KeyRow
    {
        public string PassID, UserID, PassKey;
    }

    public class Server
    {
        public readonly List<PasswordRow> Passwords = new List<PasswordRow>();
        public readonly List<KeyRow> Keys = new List<KeyRow>();
        private readonly string[] accounts;
        private readonly HttpListener listener = new HttpListener();

        //Each account is name:password, and gets the userID 1, 2, ... in the order given
        public Server(int port, IEnumerable<string> accounts)
        {
            this.accounts = accounts.ToArray();
            //Requests come in proxy form, which only a wildcard host prefix accepts
            listener.Prefixes.Add("http://*:" + port + "/");
        }

        static void Main(string[] args)
        {
            new Server(int.Parse(args[0]), args.Skip(1)).Start();
            Console.WriteLine("Password server stand-in listening on port " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    //The listener was stopped
                    return;
                }
                string answer;
                lock (this)
                {
                    answer = Answer(context.Request.Url.AbsolutePath, context.Request.QueryString);
                }
                Console.WriteLine(context.Request.Url + " -> " + (answer ?? "404"));
                byte[] body = Encoding.UTF8.GetBytes(answer ?? "");
                context.Response.StatusCode = answer == null ? 404 : 200;
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        //Returns a value without the single quotes it arrives in, as the server took them as SQL string literals
        private static string Value(NameValueCollection query, string name)
        {
            string value = query[name] ?? "";
            if (value.Length >= 2 && value[0] == '\'' && value[value.Length - 1] == '\'')
            {
                return value.Substring(1, value.Length - 2);
            }
            return value;
        }

        //Returns the answer to a page, or null for a page the server doesn't have
        private string Answer(string page, NameValueCollection query)
        {
            PasswordRow row = new PasswordRow
            {
                UserID = Value(query, "userID"),
                Account = Value(query, "account"),
                Email = Value(query, "email"),
                Username = Value(query, "username"),
                Password = Value(query, "password")
            };
            switch (page)
            {
                case "/login.php":
                    int index = Array.IndexOf(accounts, row.Username + ":" + row.Password);
                    return index < 0 ? "" : (index + 1).ToString();
                case "/addPassword.php":
                    row.PassID = Passwords.Count + 1;
                    Passwords.Add(row);
                    return "";
                case "/getPass.php":
                    PasswordRow found = Passwords.LastOrDefault(p => p.UserID == row.UserID && p.Account == row.Account && p.Email == row.Email && p.Username == row.Username && p.Password == row.Password);
                    return found == null ? "" : found.PassID.ToString();
                case "/addKey.php":
                    Keys.Add(new KeyRow { PassID = Value(query, "passID"), UserID = row.UserID, PassKey = Value(query, "passKey") });
                    return "";
                default:
                    return null;
            }
        }
    }
}
