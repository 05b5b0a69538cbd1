// Stand-in for WMI (System.Management), which Mono only throws NotImplementedException for.
// It answers GUIManager.InitDrives' query "select name, volumename from win32_logicaldisk where drivetype=3"
// (the local fixed disks) from this machine's fixed drives; no other query is known to it.
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class SelectQuery
    {
        public SelectQuery(string queryString)
        {
            QueryString = queryString;
        }

        public string QueryString { get; private set; }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public object this[string propertyName]
        {
            get { return _properties[propertyName.ToLower()]; }
            internal set { _properties[propertyName.ToLower()] = value; }
        }
    }

    public class ManagementObjectSearcher
    {
        private readonly SelectQuery _query;

        public ManagementObjectSearcher(SelectQuery query)
        {
            _query = query;
        }

        public List<ManagementObject> Get()
        {
            string query = _query.QueryString.ToLower().Replace(" ", "");
            if (!query.Contains("fromwin32_logicaldisk") || !query.Contains("drivetype=3"))
                throw new NotSupportedException("WMI stand-in: " + _query.QueryString);

            List<ManagementObject> disks = new List<ManagementObject>();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.DriveType != DriveType.Fixed || !drive.IsReady)
                    continue;
                ManagementObject disk = new ManagementObject();
                disk["name"] = drive.Name;
                disk["volumename"] = drive.VolumeLabel;
                disks.Add(disk);
            }
            return disks;
        }
    }
}
