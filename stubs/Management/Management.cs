// Stands in for the framework's System.Management (WMI client: ManagementClass, ManagementObjectSearcher,
// ManagementObjectCollection, ManagementObject, ManagementException), whose constructors throw
// NotImplementedException on Mono. The queried classes are answered from this machine by Win32Classes.
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message)
        {
        }
    }

    public class ManagementClass
    {
        private readonly string _className;

        public ManagementClass(string path)
        {
            _className = path.Substring(path.LastIndexOf(':') + 1);
        }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(Win32Classes.GetInstances(_className));
        }
    }

    public class ManagementObjectSearcher
    {
        private static readonly Regex SelectAll = new Regex(@"^\s*SELECT\s+\*\s+FROM\s+(\w+)\s*$", RegexOptions.IgnoreCase);

        private readonly string _scope;
        private readonly string _query;

        public ManagementObjectSearcher(string queryString) : this("root\\CIMV2", queryString)
        {
        }

        public ManagementObjectSearcher(string scope, string queryString)
        {
            _scope = scope;
            _query = queryString;
        }

        /// <summary>
        /// Only a bare SELECT * FROM &lt;class&gt; query in root\CIMV2 is answered here. The
        /// framework's searcher also accepts WQL with property lists or WHERE clauses, and other
        /// namespaces, which this stub rejects with ManagementException.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            if (!string.Equals(_scope.TrimStart('\\', '.'), "root\\CIMV2", StringComparison.OrdinalIgnoreCase))
                throw new ManagementException("Invalid namespace");
            Match match = SelectAll.Match(_query);
            if (!match.Success)
                throw new ManagementException("Invalid query");
            return new ManagementObjectCollection(Win32Classes.GetInstances(match.Groups[1].Value));
        }
    }

    /// <summary>
    /// Unlike the framework class, this collection only enumerates: it has no Count and is not
    /// IDisposable.
    /// </summary>
    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> _objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            _objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return _objects.GetEnumerator();
        }
    }

    public class ManagementBaseObject
    {
        private readonly PropertyDataCollection _properties;

        internal ManagementBaseObject(Dictionary<string, object> values)
        {
            _properties = new PropertyDataCollection(values);
        }

        public PropertyDataCollection Properties
        {
            get { return _properties; }
        }

        public object this[string propertyName]
        {
            get { return _properties[propertyName].Value; }
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(Dictionary<string, object> values) : base(values)
        {
        }
    }

    public class PropertyDataCollection
    {
        private readonly Dictionary<string, object> _values;

        internal PropertyDataCollection(Dictionary<string, object> values)
        {
            _values = new Dictionary<string, object>(values, StringComparer.OrdinalIgnoreCase);
        }

        public PropertyData this[string propertyName]
        {
            get
            {
                object value;
                if (!_values.TryGetValue(propertyName, out value))
                    throw new ManagementException("Not found");
                return new PropertyData(value);
            }
        }
    }

    public class PropertyData
    {
        internal PropertyData(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }
}
