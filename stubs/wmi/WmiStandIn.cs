// Stand-in for the Windows WMI host service, which cannot be had off Windows: the classes and
// members of System.Management that the service (002) and the report library (004) call, and no
// others. Instances come from the XML file named by the environment variable WMI_STANDIN, read
// again by each query; sample-wmi.xml beside this file shows the format and its rules.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace System.Management
{
    /// <summary>
    /// The WMI status codes that the stand-in reports or the callers test for.
    /// </summary>
    public enum ManagementStatus
    {
        NotFound = unchecked((int)0x80041002),
        NotSupported = unchecked((int)0x8004100C),
        InvalidQuery = unchecked((int)0x80041017),
    }

    public class ManagementException : SystemException
    {
        internal ManagementException(ManagementStatus errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public ManagementStatus ErrorCode { get; }
    }

    /// <summary>
    /// The file holds no namespaces, so the path (such as \root\wmi) does not narrow a query.
    /// </summary>
    public class ManagementScope
    {
        public ManagementScope(string path)
        {
        }
    }

    public class ObjectQuery
    {
        internal readonly string QueryString;

        public ObjectQuery(string query)
        {
            QueryString = query;
        }
    }

    public class SelectQuery : ObjectQuery
    {
        public SelectQuery(string queryOrClassName)
            : base(queryOrClassName)
        {
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        public ManagementObjectSearcher(ObjectQuery query)
        {
            Query = query;
        }

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            Query = query;
        }

        public ObjectQuery Query { get; set; }

        /// <summary>
        /// Takes the query set now; it runs when the result is first enumerated or counted, which
        /// is also where WMI reports a failed query.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            return new ManagementObjectCollection(Query.QueryString);
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly string query;
        private List<ManagementBaseObject> result;

        internal ManagementObjectCollection(string query)
        {
            this.query = query;
        }

        private List<ManagementBaseObject> Result
        {
            get { return result ?? (result = WmiFile.Run(query)); }
        }

        public int Count
        {
            get { return Result.Count; }
        }

        public ManagementObjectEnumerator GetEnumerator()
        {
            return new ManagementObjectEnumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
        }

        public class ManagementObjectEnumerator : IEnumerator, IDisposable
        {
            private readonly ManagementObjectCollection collection;
            private int index = -1;

            internal ManagementObjectEnumerator(ManagementObjectCollection collection)
            {
                this.collection = collection;
            }

            public ManagementBaseObject Current
            {
                get { return collection.Result[index]; }
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            public bool MoveNext()
            {
                if (index < collection.Result.Count)
                {
                    index++;
                }
                return index < collection.Result.Count;
            }

            public void Reset()
            {
                index = -1;
            }

            public void Dispose()
            {
            }
        }
    }

    public class ManagementBaseObject : IDisposable
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementBaseObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        /// <summary>
        /// A property of the class that this instance leaves unset gives null; a name the class
        /// does not have throws, as WMI does.
        /// </summary>
        public object this[string propertyName]
        {
            get
            {
                if (!properties.TryGetValue(propertyName, out object value))
                {
                    throw new ManagementException(ManagementStatus.NotFound, "Not found");
                }
                return value;
            }
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(Dictionary<string, object> properties)
            : base(properties)
        {
        }
    }

    /// <summary>
    /// Runs a query on the instances of the file named by WMI_STANDIN.
    /// </summary>
    internal static class WmiFile
    {
        private static readonly Regex QueryForm = new Regex(@"^\s*(?:SELECT\s+\*\s+FROM\s+(\w+)(?:\s+WHERE\s+(.+))?|(\w+))\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Token = new Regex(@"'[^']*'|""[^""]*""|!=|<>|=|[^\s'""=!<>]+");

        internal static List<ManagementBaseObject> Run(string query)
        {
            Match match = QueryForm.Match(query);
            if (!match.Success)
            {
                throw new ManagementException(ManagementStatus.InvalidQuery, "Invalid query");
            }
            string className = match.Groups[1].Success ? match.Groups[1].Value : match.Groups[3].Value;
            List<string> where = Token.Matches(match.Groups[2].Value).Cast<Match>().Select(m => m.Value).ToList();

            string path = Environment.GetEnvironmentVariable("WMI_STANDIN");
            if (string.IsNullOrEmpty(path))
            {
                throw new InvalidOperationException("WMI_STANDIN names no WMI file for the WMI stand-in.");
            }
            XElement root = XDocument.Load(path).Root;

            // The root's NotSupported attribute lists the classes whose provider refuses queries.
            if (((string)root.Attribute("NotSupported") ?? string.Empty).Split(' ').Contains(className, StringComparer.OrdinalIgnoreCase))
            {
                throw new ManagementException(ManagementStatus.NotSupported, "Not supported");
            }

            // The properties of a class are the attributes its instances have between them.
            List<XElement> instances = root.Elements().Where(e => string.Equals(e.Name.LocalName, className, StringComparison.OrdinalIgnoreCase)).ToList();
            List<string> propertyNames = instances.SelectMany(e => e.Attributes()).Select(a => a.Name.LocalName).ToList();

            var result = new List<ManagementBaseObject>();
            foreach (XElement instance in instances)
            {
                var properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                foreach (string name in propertyNames)
                {
                    properties[name] = null;
                }
                foreach (XAttribute attribute in instance.Attributes())
                {
                    properties[attribute.Name.LocalName] = ToValue(attribute.Value);
                }
                if (where.Count == 0 || Split(where, "OR").Any(any => Split(any, "AND").All(condition => Test(properties, condition))))
                {
                    result.Add(new ManagementObject(properties));
                }
            }
            return result;
        }

        private static object ToValue(string text)
        {
            if (!text.StartsWith("hex:", StringComparison.Ordinal))
            {
                return text;
            }
            string hex = Regex.Replace(text.Substring(4), @"\s", string.Empty);
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            }
            return bytes;
        }

        private static IEnumerable<List<string>> Split(List<string> tokens, string word)
        {
            var part = new List<string>();
            foreach (string token in tokens)
            {
                if (string.Equals(token, word, StringComparison.OrdinalIgnoreCase))
                {
                    yield return part;
                    part = new List<string>();
                }
                else
                {
                    part.Add(token);
                }
            }
            yield return part;
        }

        /// <summary>
        /// One condition: Prop = value, Prop != value (or &lt;&gt;), Prop IS [NOT] NULL. Text
        /// compares without regard to case, numbers by value; a null property equals only NULL.
        /// A property the class lacks counts as null.
        /// </summary>
        private static bool Test(Dictionary<string, object> properties, List<string> condition)
        {
            if (condition.Count < 3)
            {
                throw new ManagementException(ManagementStatus.InvalidQuery, "Invalid query");
            }
            properties.TryGetValue(condition[0], out object value);
            string op = string.Join(" ", condition.GetRange(1, condition.Count - 2)).ToUpperInvariant();
            string literal = condition[condition.Count - 1];
            bool isNull = string.Equals(literal, "NULL", StringComparison.OrdinalIgnoreCase);
            bool positive = op == "=" || op == "IS";
            if (!positive && op != "!=" && op != "<>" && op != "IS NOT" || op.StartsWith("IS", StringComparison.Ordinal) && !isNull)
            {
                throw new ManagementException(ManagementStatus.InvalidQuery, "Invalid query");
            }

            bool equal;
            if (isNull)
            {
                equal = value == null;
            }
            else if (value == null)
            {
                return false;
            }
            else
            {
                if (literal[0] == '\'' || literal[0] == '"')
                {
                    literal = literal.Substring(1, literal.Length - 2);
                }
                string text = Convert.ToString(value, CultureInfo.InvariantCulture);
                equal = decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal number) && decimal.TryParse(literal, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal wanted)
                    ? number == wanted
                    : string.Equals(text, literal, StringComparison.OrdinalIgnoreCase);
            }
            return positive == equal;
        }
    }
}
