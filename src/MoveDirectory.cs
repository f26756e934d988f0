using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;
using System.IO.Ports;

namespace TallyConsoleApplication
{
	class MoveDirectory
	{
        /// <summary>
        /// Moves the whole tree into the target folder, which is merged when it already exists.
        /// </summary>
        public static void Move(string sourceDirectory, string targetDirectory)
		{
			DirectoryInfo diSource = new DirectoryInfo(sourceDirectory);
			DirectoryInfo diTarget = new DirectoryInfo(targetDirectory);
			
			MoveAll(diSource, diTarget);
		}

		public static void MoveAll(DirectoryInfo source, DirectoryInfo target)
		{
			// Creating the target first lets files be moved in before any subfolders are
			// processed.
			Directory.CreateDirectory(target.FullName);

			// Move each file into the new directory.
			foreach (FileInfo fi in source.GetFiles())
			{
				Console.WriteLine(@"Moving {0}\{1}", target.FullName, fi.Name);
				// MoveTo throws when a file of the same name already exists in the target,
				// so that file is replaced.
				string destFile = Path.Combine(target.FullName, fi.Name);
				if (File.Exists(destFile))
					File.Delete(destFile);
				fi.MoveTo(destFile);
			}

			// Move each subdirectory using recursion.
			foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
			{
				// The source subfolders are emptied but never removed.
				DirectoryInfo nextTargetSubDir =
					target.CreateSubdirectory(diSourceSubDir.Name);
				MoveAll(diSourceSubDir, nextTargetSubDir);
			}
		}//MoveAll
	}//class
}
