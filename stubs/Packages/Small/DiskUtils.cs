// Stand-in for SimpleDiskUtils.DiskUtils: free megabytes of the file system holding the given path (or the data folder).
using System.IO;
using UnityEngine;

namespace SimpleDiskUtils
{
    public static class DiskUtils
    {
        public static int CheckAvailableSpace(string drive)
        {
            string path = Path.GetFullPath(Directory.Exists(drive) ? drive : Application.persistentDataPath);
            DriveInfo best = null;
            foreach (var d in DriveInfo.GetDrives())
            {
                string root = d.RootDirectory.FullName;
                if (d.IsReady && path.StartsWith(root) && (best == null || root.Length > best.RootDirectory.FullName.Length)) best = d;
            }
            return best == null ? 0 : (int)System.Math.Min(int.MaxValue, best.AvailableFreeSpace / (1024 * 1024));
        }
    }
}
