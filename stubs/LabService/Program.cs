// Stand-in for the lab's web service (ApiEndpointBaseAddress). It keeps in memory what is posted,
// answers lookups from what it holds and from its seed file, and wraps every answer in the
// {StatusCode, StatusGroup, Message, Result, Details} envelope. GET Held/ lists everything held.
// Usage: LabService.exe <prefix, e.g. http://127.0.0.1:8091/api/> <seed.json> <api key>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LabService
{
    public static class Program
    {
        /// <summary>The field that "?myId=" looks up in each collection.</summary>
        private static readonly Dictionary<string, string> MyIdFields = new Dictionary<string, string>
        {
            { "Locations", "ClientIdentity" }, { "Doctors", "ClientIdentity" }, { "ShippingMethods", "MyShippingMethodId" },
        };

        /// <summary>Sub-resources: the collection listed and the field that points at the parent.</summary>
        private static readonly Dictionary<string, Tuple<string, string>> Children = new Dictionary<string, Tuple<string, string>>
        {
            { "Locations/Addresses", Tuple.Create("Addresses", "LocationId") },
            { "People/Addresses", Tuple.Create("Addresses", "PersonId") },
            { "People/Phones", Tuple.Create("Phones", "PersonId") },
        };

        private static readonly string[] Collections = { "Locations", "Addresses", "Doctors", "People", "Patients", "Phones", "Exams", "Prescriptions", "OrderHeaders", "OrderLines", "OrderNotes", "ShippingMethods" };

        private static readonly Dictionary<string, List<JObject>> Held = Collections.ToDictionary(c => c, c => new List<JObject>());
        private static JObject Ranges;

        public static void Main(string[] args)
        {
            JObject seed = JObject.Parse(File.ReadAllText(args[1]));
            foreach (string collection in Collections)
                if (seed[collection] != null)
                    Held[collection].AddRange(seed[collection].Children<JObject>());
            Ranges = (JObject)seed["Ranges"];
            string apiKey = args[2];

            var listener = new HttpListener();
            listener.Prefixes.Add(args[0]);
            listener.Start();
            string basePath = new Uri(args[0]).AbsolutePath;
            Console.WriteLine("Lab service stand-in listening on " + args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                JObject answer;
                try
                {
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    string path = context.Request.Url.AbsolutePath;
                    path = path.StartsWith(basePath) ? path.Substring(basePath.Length) : path;
                    answer = !string.Equals(context.Request.Headers["x-api-key"], apiKey, StringComparison.OrdinalIgnoreCase)
                        ? Envelope(401, "AUTH", "The API key is not valid", null)
                        : Handle(context.Request.HttpMethod, Uri.UnescapeDataString(path), context.Request.QueryString["myId"], body);
                }
                catch (Exception ex)
                {
                    answer = Envelope(500, "ERR", ex.Message, null);
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>As the contract says, only StatusCode is always sent; empty members are left out.</summary>
        private static JObject Envelope(int statusCode, string group, string message, JToken result, params object[] details)
        {
            var envelope = new JObject { { "StatusCode", statusCode } };
            if (group != null) envelope["StatusGroup"] = group;
            if (message != null) envelope["Message"] = message;
            if (result != null) envelope["Result"] = result;
            if (details.Length > 0) envelope["Details"] = new JArray(details);
            return envelope;
        }

        private static JObject NotFound(string what)
        {
            return Envelope(404, "NF", what + " was not found", null);
        }

        private static JObject Find(string collection, int id)
        {
            return Held[collection].FirstOrDefault(r => (int)r["Id"] == id);
        }

        private static JObject Handle(string method, string path, string myId, string body)
        {
            if (method == "GET" && path.TrimEnd('/') == "Held")
                return Envelope(0, null, null, JObject.FromObject(Held));
            if (method == "GET" && path == "ProductConfigurations/Ranges/")
                return Ranges[myId ?? string.Empty] == null ? NotFound("Product " + myId) : Envelope(0, null, null, Ranges[myId]);

            Match match = Regex.Match(path, @"^(\w+)/(?:(\d+)/)?(?:(\w+)/|!(\w+)=(\w+))?$");
            if (!match.Success || !Held.ContainsKey(match.Groups[1].Value))
                return NotFound("Resource " + path);
            string collection = match.Groups[1].Value;
            List<JObject> records = Held[collection];
            int id = match.Groups[2].Success ? int.Parse(match.Groups[2].Value) : 0;
            JObject record = match.Groups[2].Success ? Find(collection, id) : null;
            if (match.Groups[2].Success && record == null)
                return NotFound(collection + " " + id);
            JObject posted = string.IsNullOrWhiteSpace(body) ? null : JObject.Parse(body);

            switch (method)
            {
                case "GET":
                    if (match.Groups[3].Success)
                    {
                        if (collection == "Doctors" && match.Groups[3].Value == "Person")
                        {
                            JObject person = Find("People", (int?)record["PersonId"] ?? 0);
                            return person == null ? NotFound("Person") : Envelope(0, null, null, person);
                        }
                        Tuple<string, string> child;
                        if (!Children.TryGetValue(collection + "/" + match.Groups[3].Value, out child))
                            return NotFound("Resource " + path);
                        return Envelope(0, null, null, new JArray(Held[child.Item1].Where(r => (int?)r[child.Item2] == id)));
                    }
                    if (record != null)
                        return Envelope(0, null, null, record);
                    if (myId != null)
                    {
                        JObject mine = MyIdFields.ContainsKey(collection) ? records.FirstOrDefault(r => (string)r[MyIdFields[collection]] == myId) : null;
                        return mine == null ? NotFound(collection + " " + myId) : Envelope(0, null, null, mine);
                    }
                    return Envelope(0, null, null, new JArray(records));

                case "POST":
                    JObject same = null;
                    if (collection == "People")
                        same = records.FirstOrDefault(r => (string)r["FirstName"] == (string)posted["FirstName"] && (string)r["LastName"] == (string)posted["LastName"]
                            && (DateTime?)r["DateOfBirth"] == (DateTime?)posted["DateOfBirth"]);
                    if (collection == "Patients")
                        same = records.FirstOrDefault(r => (string)r["MyPatientId"] == (string)posted["MyPatientId"]);
                    if (same != null)
                        return Envelope(3, collection == "People" ? "PPL" : "PAT", "Already exists", null, (int)same["Id"]);
                    posted["Id"] = records.Count == 0 ? 1 : records.Max(r => (int)r["Id"]) + 1;
                    records.Add(posted);
                    return Envelope(0, null, null, posted["Id"]);

                case "PUT":
                case "PATCH":
                    if (record == null)
                        return NotFound(collection);
                    if (match.Groups[4].Success)
                    {
                        string field = match.Groups[4].Value == "action" ? "Processed" : match.Groups[4].Value.Substring(3);
                        record[field] = match.Groups[4].Value == "action" ? (JToken)true : int.Parse(match.Groups[5].Value);
                    }
                    else if (posted != null)
                    {
                        posted.Remove("Id");
                        // A PUT replaces the record's values, arrays included.
                        record.Merge(posted, new JsonMergeSettings { MergeArrayHandling = method == "PUT" ? MergeArrayHandling.Replace : MergeArrayHandling.Concat });
                    }
                    return Envelope(0, null, null, record["Id"]);
            }
            return NotFound("Method " + method);
        }
    }
}
