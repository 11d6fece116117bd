// Stand-in for WMI, Windows' own management service: it answers the program's WQL queries from a
// plain text file named by the environment variable WMI_REPOSITORY. The file holds one instance per
// "[ClassName]" header, each followed by "Property=Value" lines. No variable or no file: no instances.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObject
    {
        internal readonly string ClassName;
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal ManagementObject(string className)
        {
            ClassName = className;
        }

        public object this[string propertyName]
        {
            // Values are always strings here, where System.Management gives typed values such as a
            // UInt64 disk size. An unknown name throws KeyNotFoundException here and
            // ManagementException there.
            get { return properties[propertyName]; }
            internal set { properties[propertyName] = (string)value; }
        }
    }

    public class ManagementObjectCollection : IEnumerable<ManagementObject>
    {
        private readonly List<ManagementObject> instances;

        internal ManagementObjectCollection(List<ManagementObject> instances)
        {
            this.instances = instances;
        }

        public IEnumerator<ManagementObject> GetEnumerator()
        {
            return instances.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ManagementObjectSearcher
    {
        // SELECT * FROM <class> [WHERE <property> LIKE "<pattern>"]; in the pattern, % matches any
        // text and a backslash escapes the next character.
        private static readonly Regex wql = new Regex("^SELECT \\* FROM (\\w+)(?: WHERE (\\w+) LIKE \"((?:[^\"\\\\]|\\\\.)*)\")?$", RegexOptions.IgnoreCase);
        private readonly string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            // Only SELECT * with one optional LIKE is answered, and within LIKE only % is a
            // wildcard. Real WQL also takes _ and [ ] there, other operators, and property lists.
            Match m = wql.Match(query.Trim());
            if (!m.Success)
            {
                throw new ArgumentException("Not a query this stand-in answers: " + query);
            }
            IEnumerable<ManagementObject> found = Load().Where(o => string.Equals(o.ClassName, m.Groups[1].Value, StringComparison.OrdinalIgnoreCase));
            if (m.Groups[2].Success)
            {
                string pattern = string.Join(".*", Regex.Replace(m.Groups[3].Value, "\\\\(.)", "$1").Split('%').Select(Regex.Escape));
                Regex like = new Regex("^" + pattern + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                found = found.Where(o => like.IsMatch((string)o[m.Groups[2].Value]));
            }
            return new ManagementObjectCollection(found.ToList());
        }

        private static List<ManagementObject> Load()
        {
            string path = Environment.GetEnvironmentVariable("WMI_REPOSITORY");
            List<ManagementObject> instances = new List<ManagementObject>();
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return instances;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                string text = line.Trim();
                if (text.StartsWith("[") && text.EndsWith("]"))
                {
                    instances.Add(new ManagementObject(text.Substring(1, text.Length - 2)));
                }
                else if (instances.Count > 0 && text.Contains("="))
                {
                    instances[instances.Count - 1][text.Substring(0, text.IndexOf('='))] = text.Substring(text.IndexOf('=') + 1);
                }
            }
            return instances;
        }
    }
}
