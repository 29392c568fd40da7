// Stand-in for the remote points API that the adapter calls: a small working replacement, written
// from what the adapter sends and reads. It holds the members of members.json and their balances in
// memory, hands out access tokens, and answers the lookup, redeem and reverse calls with compact JSON.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PointsServer
{
    public class Member
    {
        public string externalId, firstName, lastName, mobile, email, sub_area, city, zip, state;
        public long loyaltyPoints;
        public decimal pointsToCurrencyRatio;
    }

    public class Redemption
    {
        public string id, memberId, transactionNumber, orderId;
        public long points, reversed;
    }

    public class Server : IDisposable
    {
        private static readonly JsonSerializerSettings compact = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
        private readonly HttpListener listener = new HttpListener();
        private readonly string key, secret;
        private readonly Dictionary<string, Member> members;
        private readonly HashSet<string> tokens = new HashSet<string>();
        private readonly Dictionary<string, Redemption> redemptions = new Dictionary<string, Redemption>();
        private int reversals;

        /// <summary>
        /// Loads the members from members.json beside the program and starts answering on
        /// 127.0.0.1 at the port, accepting only this key and secret for tokens.
        /// </summary>
        public Server(int port, string key, string secret)
        {
            this.key = key;
            this.secret = secret;
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "members.json");
            members = JsonConvert.DeserializeObject<List<Member>>(File.ReadAllText(file)).ToDictionary(m => m.externalId);
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        /// <summary>
        /// Answers one call at a time, so the balances need no lock.
        /// </summary>
        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // the listener was closed
                }
                int status = 200;
                object answer;
                try
                {
                    string path = context.Request.Url.AbsolutePath;
                    if (path == "/token")
                    {
                        answer = Token(Body(context.Request), ref status);
                    }
                    else if (!tokens.Contains(context.Request.Headers["X-CAP-API-OAUTH-TOKEN"] ?? ""))
                    {
                        status = 401;
                        answer = Errors(1002, "Missing or unknown access token");
                    }
                    else if (path == "/customer")
                    {
                        answer = Customer(context.Request.QueryString);
                    }
                    else if (path == "/redeem")
                    {
                        answer = Redeem(Body(context.Request)["root"]["redeem"][0]);
                    }
                    else if (path == "/reverse")
                    {
                        answer = Reverse(Body(context.Request));
                    }
                    else
                    {
                        status = 404;
                        answer = Errors(404, "No such call: " + path);
                    }
                }
                catch (Exception exception)
                {
                    status = 400;
                    answer = Errors(400, "Bad request: " + exception.Message);
                }
                byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer, compact));
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private static JObject Body(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                return JObject.Parse(reader.ReadToEnd());
            }
        }

        private static object Errors(int code, string message)
        {
            return new { errors = new[] { new { code, message } } };
        }

        private object Token(JObject body, ref int status)
        {
            if ((string)body["key"] != key || (string)body["secret"] != secret)
            {
                status = 401;
                return Errors(1001, "Unknown key or secret");
            }
            string token = Guid.NewGuid().ToString("N");
            tokens.Add(token);
            return new { data = new { accessToken = token } };
        }

        private object Customer(NameValueCollection query)
        {
            Member member;
            if (query["identifierName"] != "externalId" || !members.TryGetValue(query["identifierValue"] ?? "", out member))
            {
                return Errors(1003, "Member not found");
            }
            return new
            {
                profiles = new[]
                {
                    new
                    {
                        member.firstName,
                        member.lastName,
                        identifiers = new[] { new { type = "mobile", value = member.mobile }, new { type = "email", value = member.email } }
                    }
                },
                extendedFields = new { member.sub_area, member.city, member.zip, member.state },
                pointsSummary = query["embed"] != "points" ? null : new { member.loyaltyPoints, programPointsToCurrencyRatio = member.pointsToCurrencyRatio }
            };
        }

        private object Redeem(JToken item)
        {
            Member member;
            long points = (long)item["points_redeemed"];
            if (!members.TryGetValue((string)item["customer"]["external_id"] ?? "", out member))
            {
                return RedeemAnswer("false", 1003, "Member not found", null);
            }
            if (points <= 0)
            {
                return RedeemAnswer("false", 1004, "Points to redeem must be more than zero", null);
            }
            if (points > member.loyaltyPoints)
            {
                return RedeemAnswer("false", 1005, "Not enough points: the balance is " + member.loyaltyPoints, null);
            }
            member.loyaltyPoints -= points;
            var redemption = new Redemption
            {
                id = "RD" + (redemptions.Count + 1),
                memberId = member.externalId,
                points = points,
                transactionNumber = (string)item["transaction_number"],
                orderId = (string)item["custom_fields"]?["field"]?.FirstOrDefault(field => (string)field["name"] == "Order_id")?["value"]
            };
            redemptions.Add(redemption.id, redemption);
            return RedeemAnswer("true", 200, "Points redeemed", redemption.id);
        }

        private static object RedeemAnswer(string success, int code, string message, string redemptionId)
        {
            var status = new { success, code, message };
            return new { response = new { status, responses = new { points = new { item_status = status, redemption_id = redemptionId } } } };
        }

        private object Reverse(JObject body)
        {
            Redemption redemption;
            decimal points = (decimal?)body["pointsToBeReversed"] ?? 0;
            if (!redemptions.TryGetValue((string)body["redemptionId"] ?? "", out redemption)
                || (string)body["identifier"]?["type"] != "externalId" || (string)body["identifier"]["value"] != redemption.memberId)
            {
                return Errors(1006, "No such redemption for this member");
            }
            if (points <= 0 || points % 1 != 0 || points > redemption.points - redemption.reversed)
            {
                return Errors(1007, "Points to reverse must be whole and at most the " + (redemption.points - redemption.reversed) + " not yet reversed");
            }
            redemption.reversed += (long)points;
            members[redemption.memberId].loyaltyPoints += (long)points;
            return new { reversalId = "RV" + ++reversals };
        }
    }
}
