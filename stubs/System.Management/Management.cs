// 替身：System.Management（WMI）。Mono 下 WMI 不可用；这里从本机的 Linux 信息回答 CommonBLL.getMachineKey 的三种查询：
// Win32_NetworkAdapterConfiguration（网卡 MAC）、Win32_DiskDrive（硬盘序列号，没有时为 machine-id）、Win32_Processor（CPU 标识）。
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string _query;

        public ManagementObjectSearcher(string queryString)
        {
            _query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            // The last word of the query is taken as the class name, so only a query ending in the
            // class name works. A query with a WHERE clause throws ManagementException here
            // instead of being filtered as WMI would.
            return new ManagementObjectCollection(ManagementClass.Instances(_query.Substring(_query.LastIndexOf(' ') + 1)));
        }
    }

    public class ManagementClass
    {
        private readonly string _className;

        /// <summary>
        /// A namespace-qualified path, which WMI accepts, is not found here.
        /// </summary>
        public ManagementClass(string path)
        {
            _className = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(Instances(_className));
        }

        internal static List<ManagementObject> Instances(string className)
        {
            switch (className)
            {
                case "Win32_NetworkAdapterConfiguration": return NetworkAdapters();
                case "Win32_DiskDrive": return DiskDrives();
                case "Win32_Processor": return new List<ManagementObject> { Processor() };
            }
            throw new ManagementException("Invalid class " + className);
        }

        private static List<ManagementObject> NetworkAdapters()
        {
            var list = new List<ManagementObject>();
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
                byte[] mac = nic.GetPhysicalAddress().GetAddressBytes();
                // Adapters with no MAC, or an all-zero one, are left out. WMI lists adapters that
                // have none, with a null MACAddress.
                if (mac.Length == 0 || mac.All(b => b == 0)) continue;
                bool ipEnabled = nic.OperationalStatus == OperationalStatus.Up
                    && nic.GetIPProperties().UnicastAddresses.Any(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
                var mo = new ManagementObject();
                mo.Set("Description", nic.Name);
                mo.Set("MacAddress", string.Join(":", mac.Select(b => b.ToString("X2"))));
                mo.Set("IPEnabled", ipEnabled);
                list.Add(mo);
            }
            return list;
        }

        private static List<ManagementObject> DiskDrives()
        {
            var list = new List<ManagementObject>();
            string[] disks = Directory.Exists("/sys/block") ? Directory.GetDirectories("/sys/block") : new string[0];
            foreach (string disk in disks.OrderBy(d => d))
            {
                string name = Path.GetFileName(disk);
                if (name.StartsWith("loop") || name.StartsWith("ram") || name.StartsWith("zram") || !Directory.Exists(Path.Combine(disk, "device"))) continue;
                string serial = ReadText(Path.Combine(disk, "device", "serial"));
                var mo = new ManagementObject();
                mo.Set("Signature", null);
                mo.Set("SerialNumber", serial != "" ? serial : ReadText("/etc/machine-id"));
                mo.Set("DeviceID", "\\\\.\\PHYSICALDRIVE" + list.Count);
                list.Add(mo);
            }
            if (list.Count == 0)
            {
                var mo = new ManagementObject();
                mo.Set("Signature", null);
                mo.Set("SerialNumber", ReadText("/etc/machine-id"));
                mo.Set("DeviceID", "\\\\.\\PHYSICALDRIVE0");
                list.Add(mo);
            }
            return list;
        }

        /// <summary>
        /// ProcessorId：x86 为 CPUID 第1叶的 EDX 与 EAX（由 /proc/cpuinfo 的特性位与 family/model/stepping 还原），ARM 为 MIDR。
        /// </summary>
        private static ManagementObject Processor()
        {
            var info = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines("/proc/cpuinfo"))
            {
                int colon = line.IndexOf(':');
                if (colon < 0) { if (info.Count > 0) break; continue; }
                string key = line.Substring(0, colon).Trim();
                if (!info.ContainsKey(key)) info[key] = line.Substring(colon + 1).Trim();
            }
            string id;
            if (info.ContainsKey("cpu family"))
            {
                int family = int.Parse(info["cpu family"]), model = int.Parse(info["model"]), stepping = int.Parse(info["stepping"]);
                // EAX is rebuilt from cpuinfo, so bits cpuinfo cannot show, such as the processor
                // type, stay 0. EDX keeps only bits whose flag name cpuinfo lists.
                uint eax = (uint)(stepping & 0xF) | (uint)(model & 0xF) << 4 | (uint)Math.Min(family, 0xF) << 8
                    | (uint)(model >> 4) << 16 | (uint)Math.Max(family - 0xF, 0) << 20;
                string[] edxFlags = { "fpu", "vme", "de", "pse", "tsc", "msr", "pae", "mce", "cx8", "apic", "", "sep", "mtrr", "pge", "mca", "cmov",
                    "pat", "pse36", "pn", "clflush", "", "dts", "acpi", "mmx", "fxsr", "sse", "sse2", "ss", "ht", "tm", "ia64", "pbe" };
                var flags = new HashSet<string>((info.ContainsKey("flags") ? info["flags"] : "").Split(' '));
                uint edx = 0;
                for (int bit = 0; bit < 32; bit++)
                    if (edxFlags[bit] != "" && flags.Contains(edxFlags[bit])) edx |= 1u << bit;
                id = edx.ToString("X8") + eax.ToString("X8");
            }
            else
            {
                Func<string, int> hex = k => info.ContainsKey(k) ? Convert.ToInt32(info[k], 16) : 0;
                int midr = hex("CPU implementer") << 24 | hex("CPU variant") << 20 | 0xF << 16 | hex("CPU part") << 4 | (info.ContainsKey("CPU revision") ? int.Parse(info["CPU revision"]) : 0);
                id = midr.ToString("X8").PadLeft(16, '0');
            }
            var mo = new ManagementObject();
            mo.Set("ProcessorId", id);
            return mo;
        }

        private static string ReadText(string path)
        {
            try { return File.ReadAllText(path).Trim(); } catch (Exception) { return ""; }
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        internal void Set(string name, object value)
        {
            _values[name] = value;
        }

        public object this[string propertyName]
        {
            get { return GetPropertyValue(propertyName); }
        }

        public object GetPropertyValue(string propertyName)
        {
            if (!_values.ContainsKey(propertyName)) throw new ManagementException("Not found " + propertyName);
            return _values[propertyName];
        }

        /// <summary>
        /// Unlike the library's PropertyDataCollection, this one cannot be enumerated, and
        /// PropertyData carries only Value.
        /// </summary>
        public PropertyDataCollection Properties
        {
            get { return new PropertyDataCollection(this); }
        }
    }

    public class PropertyDataCollection
    {
        private readonly ManagementObject _owner;

        internal PropertyDataCollection(ManagementObject owner)
        {
            _owner = owner;
        }

        public PropertyData this[string propertyName]
        {
            get { return new PropertyData { Value = _owner.GetPropertyValue(propertyName) }; }
        }
    }

    public class PropertyData
    {
        public object Value { get; internal set; }
    }

    /// <summary>
    /// Only enumerable, unlike the library's collection, which also has Count and Dispose.
    /// </summary>
    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> _items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            _items = items;
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }

    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message)
        {
        }
    }
}
