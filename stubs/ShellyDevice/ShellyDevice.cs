// Stand-in for a Shelly relay device: answers only the HTTP calls that src/ShellyConnector.cs
// makes (/relay/N, /settings, /reboot and /), on 127.0.0.1 alone, with SHA-256 digest
// authentication when a login and password are set. It is not the device's firmware.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Stubs
{
    public class Relay
    {
        public bool IsOn;
        /// <summary>Seconds of the running timer that turns the relay off; 0 when none runs.</summary>
        public int TimerSeconds;
        internal Timer OffTimer;
    }

    public class ShellyDevice
    {
        private const string Realm = "shelly-stand-in";
        private string _nonce = Guid.NewGuid().ToString("N");
        private readonly string _login;
        private readonly string _password;
        private readonly string _model;
        private readonly string _firmware;
        private readonly HttpListener _listener = new HttpListener();

        public Relay[] Relays { get; }

        public ShellyDevice(int port, string login, string password, string model, string firmware, int relays = 2)
        {
            _login = login;
            _password = password;
            _model = model;
            _firmware = firmware;
            Relays = Enumerable.Range(0, relays).Select(_ => new Relay()).ToArray();
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(Listen);
        }

        public void Stop()
        {
            _listener.Close();
        }

        /// <summary>Lets the nonce expire: from now on only a new challenge's nonce is accepted.</summary>
        public void ExpireNonce()
        {
            _nonce = Guid.NewGuid().ToString("N");
        }

        private async Task Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return; // the listener was stopped
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            int status = 200;
            string body = "";
            string path = request.Url.AbsolutePath;
            var relay = Regex.Match(path, @"^/relay/(\d+)$");

            if (!string.IsNullOrEmpty(_login) && !string.IsNullOrEmpty(_password) && !Authorized(request.Headers["Authorization"]))
            {
                status = 401;
                response.AddHeader("WWW-Authenticate", $"Digest qop=\"auth\", realm=\"{Realm}\", nonce=\"{_nonce}\", algorithm=SHA-256");
            }
            else if (relay.Success)
            {
                int index = int.Parse(relay.Groups[1].Value);
                if (index < Relays.Length)
                {
                    string turn = request.QueryString["turn"];
                    if (turn == "on" || turn == "off")
                    {
                        int.TryParse(request.QueryString["timer"], out int timer);
                        Switch(index, turn == "on", turn == "on" ? timer : 0);
                    }
                    lock (Relays)
                    {
                        var r = Relays[index];
                        // The reply has only ison, has_timer and timer_duration; a real Shelly
                        // Gen1 relay status also carries fields such as timer_started,
                        // timer_remaining and source.
                        body = $"{{\"ison\":{(r.IsOn ? "true" : "false")},\"has_timer\":{(r.TimerSeconds > 0 ? "true" : "false")},\"timer_duration\":{r.TimerSeconds}}}";
                    }
                }
                else
                {
                    status = 404;
                }
            }
            else if (path == "/settings")
            {
                // A real Shelly /settings reply holds many more sections; this stub returns only
                // the device type, the output count and the firmware.
                body = $"{{\"device\":{{\"type\":\"{_model}\",\"num_outputs\":{Relays.Length}}},\"fw_version\":\"{_firmware}\"}}";
            }
            else if (path == "/reboot")
            {
                body = "{\"ok\":true}";
                for (int i = 0; i < Relays.Length; i++)
                {
                    Switch(i, false, 0);
                }
            }
            else if (path != "/")
            {
                status = 404;
            }

            Console.WriteLine($"{request.HttpMethod} {request.Url.PathAndQuery} -> {status}");
            response.StatusCode = status;
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            response.ContentType = "application/json";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        /// <summary>
        /// Sets a relay; a timer of S seconds turns an on relay back off after S seconds.
        /// </summary>
        private void Switch(int index, bool on, int timerSeconds)
        {
            lock (Relays)
            {
                var relay = Relays[index];
                relay.OffTimer?.Dispose();
                relay.OffTimer = null;
                relay.IsOn = on;
                relay.TimerSeconds = timerSeconds;
                if (timerSeconds > 0)
                {
                    relay.OffTimer = new Timer(_ => Switch(index, false, 0), null, timerSeconds * 1000, Timeout.Infinite);
                }
                Console.WriteLine($"relay {index}: {(on ? "on" : "off")}" + (timerSeconds > 0 ? $", off again in {timerSeconds} s" : ""));
            }
        }

        /// <summary>
        /// SHA-256 digest with qop=auth: H(H(user:realm:password):nonce:nc:cnonce:qop:H(GET:uri)),
        /// with the values as the header sends them.
        /// </summary>
        private bool Authorized(string header)
        {
            if (header == null || !header.StartsWith("Digest ", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            var values = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(header.Substring(7), @"(\w+)=(?:""([^""]*)""|([^,\s]*))"))
            {
                values[m.Groups[1].Value] = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
            }
            string[] needed = { "username", "realm", "nonce", "uri", "nc", "cnonce", "qop", "response" };
            if (needed.Any(k => !values.ContainsKey(k)) || values["username"] != _login || values["realm"] != Realm || values["nonce"] != _nonce)
            {
                return false;
            }
            string ha1 = Hash($"{_login}:{Realm}:{_password}");
            string ha2 = Hash($"GET:{values["uri"]}");
            return values["response"] == Hash($"{ha1}:{_nonce}:{values["nc"]}:{values["cnonce"]}:{values["qop"]}:{ha2}");
        }

        private static string Hash(string input)
        {
            return Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(input)));
        }
    }
}
