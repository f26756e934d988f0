/*
 * Builds a path to toPath that is relative to fromDirectory. It splits both paths on the directory
 * separator and finds their shared leading segments, ignoring case. It then emits one ".." per
 * remaining fromDirectory segment, followed by the rest of toPath. When no relative form can be
 * built, it hands back toPath unchanged.
 */
using System;
using System.IO;
using System.Collections.Specialized;

namespace TallyConsoleApplication
{
    public class PathUtil
    {
        public static string RelativePathTo(string fromDirectory, string toPath)
        {
            if (fromDirectory == null)
                throw new ArgumentNullException("fromDirectory");

            if (toPath == null)
                throw new ArgumentNullException("toPath");

            bool isRooted = (System.IO.Path.IsPathRooted(fromDirectory) && System.IO.Path.IsPathRooted(toPath));

            bool isToDirectory;

            if (File.Exists(toPath))
            {
                FileAttributes attr = File.GetAttributes(toPath);
                isToDirectory = ((attr & FileAttributes.Directory) == FileAttributes.Directory);
            }
            else
            {
                isToDirectory = false;
            }

                


            if (isRooted)
            {
                // Two rooted paths on different roots, such as two drive letters, cannot be
                // related, so toPath is returned as is.
                bool isDifferentRoot = (string.Compare(Path.GetPathRoot(fromDirectory), Path.GetPathRoot(toPath), true) != 0);

                if (isDifferentRoot)
                    return toPath;
            }

            StringCollection relativePath = new StringCollection();
            string[] fromDirectories = fromDirectory.Split(Path.DirectorySeparatorChar);
            string[] toDirectories = toPath.Split(Path.DirectorySeparatorChar);

            int length = Math.Min(fromDirectories.Length, toDirectories.Length);

            int lastCommonRoot = -1;

            // find common root
            for (int x = 0; x < length; x++)
            {
                if (string.Compare(fromDirectories[x], toDirectories[x], true) != 0)
                    break;

                lastCommonRoot = x;
            }

            // When not even the first segment matches, the result is also toPath unchanged.
            if (lastCommonRoot == -1)
                return toPath;


            // add relative folders in from path
            for (int x = lastCommonRoot + 1; x < fromDirectories.Length - (isToDirectory ? 0 : 1); x++)
            {
                if (fromDirectories[x].Length > 0)
                    relativePath.Add("..");
            }

            // add to folders to path
            for (int x = lastCommonRoot + 1; x < toDirectories.Length; x++)
            {
                relativePath.Add(toDirectories[x]);
            }

            string[] relativeParts = new string[relativePath.Count];
            relativePath.CopyTo(relativeParts, 0);

            
            char c = Path.DirectorySeparatorChar;

            return string.Join(c.ToString(), relativeParts);
        }

    }
}
