// Stand-in for the MenuApp loyalty server, which can't be had here: a small HTTP server on a loopback address with
// the three endpoints the MenuApp clients call. The client id and secret it accepts, the coupons it knows (code and
// percent) and the points rate are given at its start; tokens it issued are required on the two loyalty calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MenuAppServer
{
    public sealed class MenuAppServer : IDisposable
    {
        private readonly HttpListener _listener = new();
        private readonly int _clientId;
        private readonly string _clientSecret;
        private readonly IReadOnlyDictionary<string, decimal> _couponPercents;
        private readonly decimal _pointsRate;
        private readonly HashSet<string> _tokens = new();

        /// <param name="prefix">The listening address, such as http://127.0.0.1:5080/.</param>
        public MenuAppServer(string prefix, int clientId, string clientSecret, IReadOnlyDictionary<string, decimal> couponPercents, decimal pointsRate)
        {
            (_clientId, _clientSecret, _couponPercents, _pointsRate) = (clientId, clientSecret, couponPercents, pointsRate);
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>Requests to the token endpoint so far.</summary>
        public int TokenRequests { get; private set; }

        /// <summary>
        /// MenuAppServer.exe PREFIX CLIENT_ID CLIENT_SECRET POINTS_RATE [COUPON=PERCENT ...]; runs until stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            var coupons = args.Skip(4).Select(arg => arg.Split('=')).ToDictionary(pair => pair[0], pair => decimal.Parse(pair[1], CultureInfo.InvariantCulture));
            using var server = new MenuAppServer(args[0], int.Parse(args[1]), args[2], coupons, decimal.Parse(args[3], CultureInfo.InvariantCulture));
            Console.WriteLine($"MenuApp server stand-in listening on {args[0]}");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Dispose() => _listener.Close();

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }

                (int Status, object Data) answer;
                try
                {
                    answer = Answer(context.Request);
                }
                catch (Exception ex)
                {
                    // A body that is not a request of the endpoint is answered as a bad request.
                    answer = (400, new { message = ex.Message });
                }

                var (status, data) = answer;

                var json = JsonConvert.SerializeObject(new { status = status == 200 ? "OK" : "ERROR", code = status, data });
                var bytes = Encoding.UTF8.GetBytes(json);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private (int Status, object Data) Answer(HttpListenerRequest request)
        {
            using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
            var body = JObject.Parse(reader.ReadToEnd());
            var path = request.Url.AbsolutePath;
            if (path == "/api/auth/token")
            {
                TokenRequests++;
                if ((int?) body["client_id"] != _clientId || (string) body["client_secret"] != _clientSecret)
                {
                    return (401, new { message = "Wrong client_id or client_secret" });
                }

                var token = Guid.NewGuid().ToString("N");
                lock (_tokens)
                {
                    _tokens.Add(token);
                }

                return (200, new { token });
            }

            var authorization = request.Headers["Authorization"] ?? string.Empty;
            lock (_tokens)
            {
                if (!authorization.StartsWith("Bearer ") || !_tokens.Contains(authorization.Substring("Bearer ".Length)))
                {
                    return (401, new { message = "A token issued by this server is required" });
                }
            }

            var ticket = (JObject) body["ticket"];
            var discounts = (JArray) body["discounts"] ?? new JArray();
            switch (path)
            {
                case "/api/pos/loyalty/calculate-discount":
                    var codes = discounts.Select(discount => (string) discount["redemption_code"] ?? string.Empty).ToList();
                    var unknown = codes.Where(code => !_couponPercents.ContainsKey(code)).ToList();
                    if (unknown.Any())
                    {
                        return (400, new { message = $"Unknown redemption code {string.Join(", ", unknown)}" });
                    }

                    var subtotal = (decimal) ticket["subtotal"];
                    var discountSum = codes.Sum(code => Math.Round(subtotal * _couponPercents[code] / 100, 2));
                    ticket["discount"] = discountSum;
                    ticket["total"] = subtotal - discountSum;
                    return (200, new { ticket, discounts });
                case "/api/pos/loyalty/confirm-ticket":
                    return (200, new { points_accrued = Math.Round((decimal) ticket["total"] * _pointsRate, 2), ticket, discounts });
                default:
                    return (404, new { message = $"No endpoint {path}" });
            }
        }
    }
}
