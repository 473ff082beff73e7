using System.IO;
using System.Linq;

namespace BrisaRio.Core.Helper
{
    /// <summary>
    /// Locates PostgreSQL client tools (pg_dump.exe, pg_restore.exe, psql.exe) on
    /// the host. The pgAdmin 4 runtime ships these in
    /// <i>C:\Program Files\pgAdmin 4\runtime\</i>; a full PostgreSQL install also
    /// puts them under <i>C:\Program Files\PostgreSQL\NN\bin\</i>.
    /// </summary>
    public static class PgDumpLocator
    {
        /// <summary>
        /// Newest first, so a host with several of these majors gets the newest. Other majors are
        /// reachable only through the depth-limited scan below.
        /// </summary>
        private static readonly string[] KnownVersions = { "17", "16", "15", "14" };

        /// <summary>
        /// Each returns a full path, or null when no fixed drive holds the tool.
        /// </summary>
        public static string FindPgDumpExe() => FindPostgresTool("pg_dump.exe");
        public static string FindPgRestoreExe() => FindPostgresTool("pg_restore.exe");
        public static string FindPsqlExe() => FindPostgresTool("psql.exe");

        private static string FindPostgresTool(string exeName)
        {
            // Look for the tool in any of the known PostgreSQL / pgAdmin install dirs
            var candidateSubPaths = KnownVersions
                .Select(v => $@"PostgreSQL\{v}\bin\{exeName}")
                .Append($@"pgAdmin 4\runtime\{exeName}")
                .ToArray();

            // Enumerate fixed drives dynamically so installs on non-C: drives are found too.
            var fixedDrives = DriveInfo.GetDrives()
                .Where(d => d.DriveType == DriveType.Fixed);

            // Per drive the order is: the listed versions, then the pgAdmin runtime, with Program
            // Files before Program Files (x86), then the scan. A scan hit on an earlier drive
            // therefore wins over a standard install on a later drive.
            foreach (var drive in fixedDrives)
            {
                foreach (var sub in candidateSubPaths)
                {
                    var pf = Path.Combine(drive.RootDirectory.FullName, "Program Files", sub);
                    if (File.Exists(pf)) return pf;

                    var pfx86 = Path.Combine(drive.RootDirectory.FullName, "Program Files (x86)", sub);
                    if (File.Exists(pfx86)) return pfx86;
                }

                // Last-ditch: shallow scan of the drive for the tool
                var hit = SearchForFile(drive.RootDirectory.FullName, exeName, maxDepth: 4);
                if (!string.IsNullOrEmpty(hit)) return hit;
            }

            return null;
        }

        /// <summary>
        /// Depth 4 checks the root and three folder levels below it. D:\a\b\c\pg_dump.exe is found,
        /// but D:\Program Files\PostgreSQL\13\bin\pg_dump.exe is one level too deep. Returns the
        /// first match, or null if there is none.
        /// </summary>
        private static string SearchForFile(string root, string fileName, int maxDepth)
        {
            // An exception in one folder drops only that folder's subtree. The recursive call
            // catches it, so sibling folders are still searched.
            try
            {
                if (maxDepth == 0 || !Directory.Exists(root)) return null;
                var hits = Directory.GetFiles(root, fileName);
                if (hits.Length > 0) return hits[0];

                foreach (var dir in Directory.GetDirectories(root))
                {
                    var found = SearchForFile(dir, fileName, maxDepth - 1);
                    if (found != null) return found;
                }
            }
            catch
            {
                // Silently skip unreadable folders (permission / reparse-point issues)
            }
            return null;
        }
    }
}
