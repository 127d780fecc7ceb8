// Stand-in for the OData data service: serves the tables of the CSV files in data/ (first line: the
// column names), each answer computed from their rows.
using System.Globalization;
using System.Net;
using System.Text.Json;

public static class DataService
{
    public static void Main()
    {
        Start("http://localhost:28120/");
        Thread.Sleep(Timeout.Infinite);
    }

    public static void Start(string prefix)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        Task.Run(() => { while (true) Answer(listener.GetContext(), prefix + "$metadata"); });
    }

    static void Answer(HttpListenerContext context, string odataContext)
    {
        var query = context.Request.QueryString;
        string folder = Path.Combine(AppContext.BaseDirectory, "data"), table = context.Request.Url.AbsolutePath.Trim('/');
        string file = Path.Combine(folder, table + ".csv"), prop = query["prop"];
        object value = null;
        if (table == "")
            value = Directory.GetFiles(folder, "*.csv").Select(f => new { url = Path.GetFileNameWithoutExtension(f) });
        else if (!File.Exists(file))
            context.Response.StatusCode = 404;
        else
        {
            List<string[]> rows = File.ReadAllLines(file).Select(line => line.Split(',')).ToList();
            string[] names = rows[0];
            rows.RemoveAt(0);
            odataContext += prop == null ? "#PropInfo" : "#PropStat";
            value = names.Select((name, i) => new { Name = name, Type = rows.All(r => Number(r[i]) != null) ? "Double" : "String" });
            if (prop != null)
            {
                // Terms "<P> eq|ge|lt <V>" joined with " and ", as QueryBuilder builds them.
                string[][] terms = (query["$filter"] ?? "").Split(" and ", StringSplitOptions.RemoveEmptyEntries).Select(t => t.Split(' ', 3)).ToArray();
                List<string> values = rows.Where(r => terms.All(t =>
                {
                    int order = Compare(r[Array.IndexOf(names, t[0])], t[2]);
                    return t[1] == "eq" ? order == 0 : t[1] == "ge" ? order >= 0 : order < 0;
                })).Select(r => r[Array.IndexOf(names, prop)]).ToList();
                List<string> distinct = values.Distinct().Order(Comparer<string>.Create(Compare)).ToList();
                int maxRes = int.Parse(query["maxRes"]);
                value = distinct.Select(v => new { ValueMin = v, ValueMax = v, Count = values.Count(v.Equals) });
                if (distinct.Count > maxRes && values.All(v => Number(v) != null))
                {
                    // Equal ranges, each holding its lower bound and not its upper; the last holds the largest value.
                    double min = values.Min(v => Number(v).Value), width = (values.Max(v => Number(v).Value) - min) / (maxRes - 1);
                    Func<int, string> bound = i => (min + i * width).ToString(CultureInfo.InvariantCulture);
                    value = Enumerable.Range(0, maxRes).Select(i => new { ValueMin = bound(i), ValueMax = bound(i + 1),
                        Count = values.Count(v => Compare(v, bound(i)) >= 0 && Compare(v, bound(i + 1)) < 0) }).Where(stat => stat.Count > 0);
                }
            }
        }
        context.Response.OutputStream.Write(JsonSerializer.SerializeToUtf8Bytes(new Dictionary<string, object> { ["@odata.context"] = odataContext, ["value"] = value }));
        context.Response.Close();
    }

    static int Compare(string a, string b) =>
        Number(a) is double x && Number(b) is double y ? x.CompareTo(y) : string.CompareOrdinal(a, b);

    static double? Number(string text) =>
        double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number) ? number : null;
}
