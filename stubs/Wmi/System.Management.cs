// A plain stand-in for Windows' WMI (System.Management) on non-Windows hosts, written for this project.
// It answers the two queries the code makes, from this machine: Win32_Processor (ProcessorId, from
// /proc/cpuinfo and /etc/machine-id) and Win32_DiskDrive (InterfaceType, Signature, from /sys/block).
// Just enough WQL: SELECT props FROM class [WHERE Prop <> 'x' | Prop = 'x'].
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObject
    {
        readonly Dictionary<string, object> _props;
        internal ManagementObject(Dictionary<string, object> props) => _props = props;
        /// <summary>
        /// An unknown property throws a plain Exception here, where System.Management throws
        /// ManagementException.
        /// </summary>
        public object this[string name] => _props.TryGetValue(name, out var v) ? v : throw new Exception("Not found");
    }

    /// <summary>
    /// Not IDisposable, unlike the System.Management collection.
    /// </summary>
    public class ManagementObjectCollection : IEnumerable<ManagementObject>
    {
        readonly List<ManagementObject> _items;
        internal ManagementObjectCollection(List<ManagementObject> items) => _items = items;
        public int Count => _items.Count;
        public IEnumerator<ManagementObject> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ManagementObjectSearcher
    {
        readonly string _query;
        public ManagementObjectSearcher(string query) => _query = query;

        public ManagementObjectCollection Get()
        {
            var m = Regex.Match(_query, @"^\s*select\s+(.+?)\s+from\s+(\w+)(?:\s+where\s+(\w+)\s*(<>|!=|=)\s*'([^']*)')?\s*$", RegexOptions.IgnoreCase);
            // A bad query or unknown class also throws a plain Exception, where System.Management
            // throws ManagementException from Get.
            if (!m.Success) throw new Exception("Invalid query");
            var rows = m.Groups[2].Value.ToLowerInvariant() switch
            {
                "win32_processor" => Processors(),
                "win32_diskdrive" => Disks(),
                _ => throw new Exception("Invalid class")
            };
            if (m.Groups[3].Success)
                rows = rows.Where(r => r.TryGetValue(m.Groups[3].Value, out var v) &&
                    string.Equals(v?.ToString(), m.Groups[5].Value, StringComparison.OrdinalIgnoreCase) == (m.Groups[4].Value == "=")).ToList();
            var props = m.Groups[1].Value.Trim() == "*" ? null : m.Groups[1].Value.Split(',').Select(p => p.Trim()).ToList();
            return new ManagementObjectCollection(rows.Select(r => new ManagementObject(props == null ? r
                : r.Where(kv => props.Contains(kv.Key, StringComparer.OrdinalIgnoreCase)).ToDictionary(kv => kv.Key, kv => kv.Value, StringComparer.OrdinalIgnoreCase))).ToList());
        }

        static string MachineId() =>
            new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" }.Where(File.Exists).Select(f => File.ReadAllText(f).Trim()).FirstOrDefault() ?? Environment.MachineName;

        static byte[] Hash(string s) => SHA256.HashData(Encoding.UTF8.GetBytes(MachineId() + "|" + s));

        static string Read(string path) => File.Exists(path) ? File.ReadAllText(path).Trim() : "";

        static Dictionary<string, object> Row() => new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        // One Win32_Processor per physical package (like Windows); the id hashes the stable cpuinfo fields with machine-id.
        static List<Dictionary<string, object>> Processors()
        {
            string[] keys = { "physical id", "vendor_id", "cpu family", "model", "model name", "stepping", "CPU implementer", "CPU architecture", "CPU variant", "CPU part", "CPU revision", "Serial" };
            return File.ReadAllText("/proc/cpuinfo").Split("\n\n", StringSplitOptions.RemoveEmptyEntries)
                .Select(block => string.Join("|", block.Split('\n').Select(l => l.Split(':', 2)).Where(p => p.Length == 2 && keys.Contains(p[0].Trim())).Select(p => p[0].Trim() + "=" + p[1].Trim())))
                .Where(s => s != "").Distinct()
                .Select(s => { var r = Row(); r["ProcessorId"] = Convert.ToHexString(Hash(s), 0, 8); return r; }).ToList();
        }

        // One Win32_DiskDrive per non-virtual, non-removable block device; Signature is a uint from its wwid/serial/dev and machine-id.
        static List<Dictionary<string, object>> Disks()
        {
            var list = new List<Dictionary<string, object>>();
            foreach (var dir in Directory.GetDirectories("/sys/block").OrderBy(d => d))
            {
                var real = new DirectoryInfo(dir).ResolveLinkTarget(true)?.FullName ?? dir;
                if (real.Contains("/virtual/") || Read(dir + "/removable") == "1") continue;
                var id = new[] { "/wwid", "/device/wwid", "/device/serial", "/serial" }.Select(f => Read(dir + f)).FirstOrDefault(s => s != "") ?? "";
                var r = Row();
                r["Name"] = @"\\.\PHYSICALDRIVE" + list.Count;
                r["InterfaceType"] = real.Contains("/usb") ? "USB" : "SCSI";
                r["Signature"] = BitConverter.ToUInt32(Hash(Path.GetFileName(dir) + "|" + id + "|" + Read(dir + "/dev")), 0);
                list.Add(r);
            }
            return list;
        }
    }
}
