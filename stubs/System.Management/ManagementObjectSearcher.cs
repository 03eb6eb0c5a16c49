// Stand-in for WMI (System.Management), Windows' own service, whose searcher Mono does not
// implement. It holds only what Program.GetSerial calls and answers for this machine: one
// Win32_DiskDrive holding one Win32_DiskPartition holding one Win32_LogicalDisk, the volume
// mounted at "/", named "C:", whose VolumeSerialNumber is the low 32 bits of that filesystem's
// id (statvfs's f_fsid) in 8 uppercase hex digits, as Windows writes a volume serial.
using System.Collections.Generic;
using System.Linq;
using Mono.Unix.Native;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        // Only "SELECT * FROM <class>" is read: the objects of that class.
        public IEnumerable<ManagementObject> Get()
        {
            Syscall.statvfs("/", out Statvfs stat);
            ManagementObject volume = new ManagementObject("Win32_LogicalDisk");
            volume.properties["Name"] = "C:";
            volume.properties["VolumeSerialNumber"] = ((uint)stat.f_fsid).ToString("X8");
            ManagementObject machine = new ManagementObject(null,
                new ManagementObject("Win32_DiskDrive", new ManagementObject("Win32_DiskPartition", volume)));

            string className = queryString.Split(' ').Last();
            return machine.GetRelated(className);
        }
    }

    public class ManagementObject
    {
        private readonly string className;
        private readonly ManagementObject[] related;
        internal readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        internal ManagementObject(string className, params ManagementObject[] related)
        {
            this.className = className;
            this.related = related;
        }

        public object this[string propertyName] => properties[propertyName];

        public IEnumerable<ManagementObject> GetRelated(string relatedClass)
        {
            return related.Where(o => o.className == relatedClass);
        }
    }
}
