/*
 * Tracks the temporary files and folders handed out to callers and deletes them when the object is
 * disposed or finalized. Both routes call the same cleanup, which empties its lists, so a second
 * call does nothing.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;

#endregion

namespace garvaNor
{
    public class ssTempFiles : IDisposable
    {
        private readonly List<string> tempFiles = new List<string>();
        private readonly List<string> tempFolders = new List<string>();

        ~ssTempFiles()
        {
            Cleanup();
        }

        public void Dispose()
        {
            Cleanup();
        }

        /// <summary>
        /// Deletion errors are swallowed, so a file or folder still in use stays on disk and is no
        /// longer tracked.
        /// </summary>
        private void Cleanup()
        {
            foreach (var tempFile in tempFiles)
            {
                if (File.Exists(tempFile))
                {
                    try
                    {
                        File.Delete(tempFile);
                    }
                    catch
                    {
                    }
                }
            }

            tempFiles.Clear();

            foreach (var tempFolder in tempFolders)
            {
                if (Directory.Exists(tempFolder))
                {
                    try
                    {
                        // The recursive delete also removes everything placed inside the folder.
                        Directory.Delete(tempFolder,true);
                    }
                    catch
                    {
                    }
                }
            }

            tempFolders.Clear();
        }



        /// <param name="fileName"></param>
        /// <param name="fileExtension"></param>
        /// <returns></returns>
        public string GetTempFilename(string fileName = "",string fileExtension="")
        {
            if (string.IsNullOrEmpty(fileName))
            {
                // With no name given, the system creates a unique empty file in the temp folder,
                // and that path is used.
                fileName = Path.GetTempFileName();
                tempFiles.Add(fileName);
            }

            if (!string.IsNullOrEmpty(fileExtension))
            {
                // Only the returned name changes; "a.tmp" with "pdf" gives "a.pdf".
                fileName = Path.ChangeExtension(fileName, fileExtension);
            }
            // Every name returned here is deleted at cleanup, including a path the caller
            // supplied.
            tempFiles.Add(fileName);
            return fileName;
        }

        /// <param name="cFolderName"></param>
        /// <param name="isWorkingDirectory"></param>
        /// <returns></returns>
        public string GetTempFolder(string cFolderName = "", bool isWorkingDirectory = false)
        {
            // The base is the user's temp path, or a "temp" folder under the current directory;
            // this method never creates or tracks that base itself.
            string cTempFolder = Path.GetTempPath();

            if (isWorkingDirectory)
            {
                cTempFolder = Path.Combine(Directory.GetCurrentDirectory(), "temp");
            }
            if (!string.IsNullOrEmpty(cFolderName))
            {
                cTempFolder = Path.Combine(cTempFolder,cFolderName);
                // Only folders this call creates are tracked, so a folder that already existed is
                // returned but left in place at cleanup.
                if (!Directory.Exists(cTempFolder))
                {
                    Directory.CreateDirectory(cTempFolder);
                    tempFolders.Add(cTempFolder);
                }
            }

            return cTempFolder;
        }
    }
}
