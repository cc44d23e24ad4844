// Stands in for the app's backend: the in-memory data of the stand-in server, seeded from seed.json,
// guarded by one lock, plus the JSON helpers and the small PDF writer the endpoints share.
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace QuadaFen.Stubs
{
    public sealed class Store
    {
        public static readonly JsonNodeOptions Options = new JsonNodeOptions { PropertyNameCaseInsensitive = true };

        public readonly object Lock = new object();
        public readonly JsonObject Db;

        // Issued tokens and sessions: key -> (login name, expiry).
        public readonly Dictionary<string, (string Login, DateTime Expires)> AccessTokens = new();
        public readonly Dictionary<string, (string Login, DateTime Expires)> RefreshTokens = new();
        public readonly Dictionary<string, (string Login, DateTime Expires)> LoginCodes = new();
        public readonly Dictionary<string, string> H5Sessions = new();
        // Verification codes sent to a mobile: "login|mobile" -> (code, expiry).
        public readonly Dictionary<string, (string Code, DateTime Expires)> VerifyCodes = new();
        // Photos per segment and type.
        public readonly Dictionary<(string Seg, string Type), (byte[] Data, string ContentType)> Pictures = new();
        // Notices read, per login name.
        public readonly HashSet<(string Login, long Id)> NoticesRead = new();
        public readonly List<JsonObject> Feedback = new();

        public Store(JsonObject db)
        {
            Db = db;
        }

        public static Store Load(string path)
        {
            using var stream = File.OpenRead(path);
            return new Store((JsonObject)JsonNode.Parse(stream, Options));
        }

        public JsonArray Arr(string name) => Db[name] as JsonArray ?? (JsonArray)(Db[name] = new JsonArray());

        public IEnumerable<JsonObject> All(string name) => Arr(name).OfType<JsonObject>();

        public JsonObject User(string login) =>
            All("users").FirstOrDefault(u => string.Equals(J.S(u["login"]), login, StringComparison.OrdinalIgnoreCase));

        public JsonObject Dealer(string code) => All("dealers").FirstOrDefault(d => J.S(d["DealerCode"]) == code);

        /// <summary>MILAREX and CQL users see every dealer's data; dealer users only their own dealer's.</summary>
        public static bool SeesAll(JsonObject user) => J.S(user["userType"]) is "MILAREX" or "CQL";

        public static bool IsEnglish(JsonObject user) => !(J.S(user["language"]) ?? "zh").StartsWith("zh");

        public static bool Has(JsonObject user, string permission) =>
            (user["permissions"] as JsonArray)?.Any(p => J.S(p) == permission) == true;

        public static string NewToken() => Convert.ToHexString(Guid.NewGuid().ToByteArray()).ToLowerInvariant();
    }

    /// <summary>Small readers for JSON nodes whatever the JSON kind of the value.</summary>
    public static class J
    {
        public static string S(JsonNode n)
        {
            if (n is JsonValue v)
            {
                return v.GetValueKind() switch
                {
                    JsonValueKind.String => v.GetValue<string>(),
                    JsonValueKind.Null => null,
                    _ => v.ToJsonString()
                };
            }
            return n?.ToJsonString();
        }

        public static double? D(JsonNode n) =>
            double.TryParse(S(n), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : null;

        public static long? L(JsonNode n) => D(n) is double d ? (long)d : null;

        public static bool B(JsonNode n) => S(n) is "true" or "True" or "Y" or "1";

        public static DateTime? T(JsonNode n) =>
            DateTime.TryParse(S(n), CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var t) ? t : null;

        public static string Now() => DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);

        public static JsonArray Strings(JsonNode n) => n as JsonArray ?? new JsonArray();

        public static IEnumerable<string> List(JsonNode n) => (n as JsonArray)?.Select(S).Where(s => s != null) ?? Enumerable.Empty<string>();

        /// <summary>A copy of the listed members of o (members o lacks are left out).</summary>
        public static JsonObject Pick(JsonObject o, params string[] keys)
        {
            var r = new JsonObject();
            foreach (var k in keys)
            {
                if (o.TryGetPropertyValue(k, out var v))
                {
                    r[k] = v?.DeepClone();
                }
            }
            return r;
        }

        public static JsonNode Clone(JsonNode n) => n?.DeepClone();

        public static bool Contains(JsonNode n, string text) =>
            string.IsNullOrEmpty(text) || (S(n) ?? "").Contains(text, StringComparison.OrdinalIgnoreCase);

        public static IEnumerable<T> Page<T>(IEnumerable<T> items, JsonNode offset, JsonNode limit)
        {
            var skip = (int)Math.Max(0, L(offset) ?? 0);
            var take = L(limit) is long l && l > 0 ? (int)Math.Min(l, int.MaxValue) : int.MaxValue;
            return items.Skip(skip).Take(take);
        }

        /// <summary>A one-page PDF 1.4 with the given lines of text (Helvetica, ASCII).</summary>
        public static byte[] Pdf(params string[] lines)
        {
            var text = new StringBuilder("BT /F1 14 Tf 50 780 Td 18 TL");
            foreach (var line in lines)
            {
                var ascii = new string((line ?? "").Select(c => c < 32 || c > 126 ? '?' : c).ToArray());
                text.Append(" (").Append(ascii.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*");
            }
            text.Append(" ET");
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                $"<< /Length {text.Length} >>\nstream\n{text}\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach (var o in offsets)
            {
                pdf.Append($"{o:D10} 00000 n \n");
            }
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}
