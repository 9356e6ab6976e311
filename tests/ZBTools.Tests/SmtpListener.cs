/*
 * Runs an SMTP server on the loopback interface on a port the OS picks. It answers each command
 * with a fixed reply and records every message body together with its recipients. The constructor
 * starts listening and starts a background thread, and that thread serves one connection at a
 * time. Tests read Port to point a mail client at the server and then inspect Messages. Dispose
 * stops the listener, which ends the accept loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ZBTools.Tests
{
    /// <summary>测试自己的本机 SMTP 服务：接受 AUTH，记录每封信的收件人与原文</summary>
    internal sealed class SmtpListener : IDisposable
    {
        /// <summary>
        /// Port 0 lets the OS choose a free port, which Port reads back once the listener has
        /// started.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// The key is the recipients joined by commas and the value is the message body. The server
        /// thread adds entries while holding a lock on this list.
        /// </summary>
        public readonly List<KeyValuePair<string, string>> Messages = new List<KeyValuePair<string, string>>();

        public SmtpListener()
        {
            _listener.Start();
            // A background thread does not keep the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                // Stopping the listener makes AcceptTcpClient throw, and that exception is the
                // thread's only way out of the loop.
                try { client = _listener.AcceptTcpClient(); } catch (SocketException) { return; } catch (ObjectDisposedException) { return; }
                using (client)
                using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
                {
                    writer.WriteLine("220 localhost ESMTP");
                    var to = new List<string>();
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Only the matching uses the upper-cased copy. Recipients are taken from
                        // the original line so their case is kept.
                        string cmd = line.ToUpperInvariant();
                        // The server reads and ignores the two client lines of the AUTH LOGIN
                        // exchange and always accepts.
                        if (cmd.StartsWith("EHLO")) { writer.WriteLine("250-localhost"); writer.WriteLine("250 AUTH LOGIN PLAIN"); }
                        else if (cmd.StartsWith("AUTH LOGIN")) { writer.WriteLine("334 VXNlcm5hbWU6"); reader.ReadLine(); writer.WriteLine("334 UGFzc3dvcmQ6"); reader.ReadLine(); writer.WriteLine("235 ok"); }
                        else if (cmd.StartsWith("AUTH")) writer.WriteLine("235 ok");
                        else if (cmd.StartsWith("RCPT TO:")) { to.Add(line.Substring(8).Trim('<', '>', ' ')); writer.WriteLine("250 ok"); }
                        else if (cmd == "DATA")
                        {
                            writer.WriteLine("354 go");
                            var data = new StringBuilder();
                            while ((line = reader.ReadLine()) != null && line != ".") data.AppendLine(line);
                            lock (Messages) Messages.Add(new KeyValuePair<string, string>(string.Join(",", to), data.ToString()));
                            // Clearing the recipients lets a second message in the same session
                            // start with none.
                            to.Clear();
                            writer.WriteLine("250 queued");
                        }
                        else if (cmd == "QUIT") { writer.WriteLine("221 bye"); break; }
                        else writer.WriteLine("250 ok");
                    }
                }
            }
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
