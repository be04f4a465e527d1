// Stand-in for the framework's System.Management (WMI), which Mono does not implement.
// It knows one WMI class, Win32_BIOS, whose SerialNumber is this machine's serial; every other
// class (AntiVirusProduct in ROOT\SecurityCenter2, say) has no objects.
namespace System.Management
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public class ManagementScope
    {
        /// <summary>
        /// The path is ignored in this stub, unlike System.Management, where the scope sets the WMI
        /// namespace that a searcher queries.
        /// </summary>
        public ManagementScope(string path)
        {
        }
    }

    public class ObjectQuery
    {
        internal string QueryString { get; private set; }

        public ObjectQuery(string queryString)
        {
            QueryString = queryString;
        }
    }

    public class PropertyData
    {
        internal string Name { get; set; }

        public object Value { get; internal set; }
    }

    public class ManagementObject
    {
        internal List<PropertyData> properties = new List<PropertyData>();

        public IEnumerable<PropertyData> Properties
        {
            get { return properties; }
        }

        public object this[string propertyName]
        {
            // An unknown property name throws InvalidOperationException here, from First, where
            // System.Management throws ManagementException.
            get { return properties.First(p => String.Equals(p.Name, propertyName, StringComparison.OrdinalIgnoreCase)).Value; }
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        internal List<ManagementObject> objects = new List<ManagementObject>();

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        ObjectQuery query;

        public ManagementObjectSearcher(string queryString)
            : this(null, new ObjectQuery(queryString))
        {
        }

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            this.query = query;
        }

        /// <summary>
        /// Answers "SELECT ... FROM Win32_BIOS" with one object holding SerialNumber.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            var result = new ManagementObjectCollection();
            string[] words = query.QueryString.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Only the word after FROM is read; the selected properties and any WHERE clause are
            // ignored, unlike WMI.
            int from = Array.FindIndex(words, w => w.Equals("FROM", StringComparison.OrdinalIgnoreCase));
            if (from >= 0 && from + 1 < words.Length && words[from + 1].Equals("Win32_BIOS", StringComparison.OrdinalIgnoreCase))
            {
                var bios = new ManagementObject();
                bios.properties.Add(new PropertyData { Name = "SerialNumber", Value = MachineSerial() });
                result.objects.Add(bios);
            }
            return result;
        }

        public void Dispose()
        {
        }

        static string MachineSerial()
        {
            foreach (string file in new[] { "/sys/class/dmi/id/product_serial", "/etc/machine-id" })
            {
                try
                {
                    string serial = File.ReadAllText(file).Trim();
                    if (serial.Length > 0)
                    {
                        return serial;
                    }
                }
                catch (Exception)
                {
                }
            }
            return String.Empty;
        }
    }
}
