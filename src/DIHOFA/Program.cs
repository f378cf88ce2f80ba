using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using rzdcxLib;

namespace DIHOFA
{
    /// <summary>
    /// One run sends every file under the hot folder in batches. Depending on settings, it then
    /// deletes the sent files and moves the failed ones.
    /// </summary>
    class Program
    {
        static List<string> FilesLists = new List<string>();
        static string FailedFolderPath;
        static void Main(string[] args)
        {
            try
            {
                // The running process counts itself, so more than one match means an earlier run
                // is still going.
                Process[] processes = Process.GetProcessesByName("DIHOFA");
                if (processes != null)
                    if (processes.Length > 1)
                    {
                        EventLogger.LogEvent(EventLogEntryType.Warning, "Previous sending was not finished");
                        return;
                    }
                if (Directory.Exists(Properties.Settings.Default.DIHOFA_Hot_Folder))
                {
                    ProcessNewFiles();
                }
                else
                {
                    EventLogger.LogEvent(EventLogEntryType.Error, "Hot folder '" + Properties.Settings.Default.DIHOFA_Hot_Folder + "' doesn't exist");
                }
            }
            catch (Exception Ex)
            {
                EventLogger.LogEvent(EventLogEntryType.Error, Ex.Message);
            }
        }//Main

        static void ProcessNewFiles()
        {
            DCXREQClass DCXReq = null;
            FailedFolderPath = Properties.Settings.Default.Failed_Files_Folder;
            // The trailing separator lets later paths be built by plain concatenation. An empty
            // setting throws here, and Main logs it.
            if (FailedFolderPath[FailedFolderPath.Length - 1] != Path.DirectorySeparatorChar)
            {
                FailedFolderPath += Path.DirectorySeparatorChar;
            }
            BuildListsOfFilesToSend(Properties.Settings.Default.DIHOFA_Hot_Folder);
            if (FilesLists.Count > 0)
            {
                foreach (string FilesList in FilesLists)
                {
                    try
                    {
                        // Each batch gets its own COM object. If a batch fails, the error is
                        // logged, its files stay in place and the next batch still runs.
                        DCXReq = new DCXREQClass();
                        string succeededInstances;
                        string failedInstances;
                        DCXReq.Send(Properties.Settings.Default.Application_AE_Title,
                                    Properties.Settings.Default.Target_AE_Title,
                                    Properties.Settings.Default.Target_Host,
                                    Properties.Settings.Default.Target_Port,
                                    FilesList,
                                    out succeededInstances,
                                    out failedInstances);

                        // Files are deleted or moved first so that their folders can be found
                        // empty.
                        HandleProccessedFiles(succeededInstances, failedInstances);
                        EraseEmptyFolders(Properties.Settings.Default.DIHOFA_Hot_Folder);
                        if (succeededInstances.Length > 0)
                        {
                            EventLogger.LogEvent(EventLogEntryType.Information, " Sent: " + succeededInstances);
                        }
                        if (failedInstances.Length > 0)
                        {
                            EventLogger.LogEvent(EventLogEntryType.Error, " Failed: " + failedInstances);
                        }
                    }
                    catch (Exception Ex)
                    {
                        EventLogger.LogEvent(EventLogEntryType.Error, Ex.Message);
                    }
                    finally
                    {
                        ReleaseComObject(DCXReq);
                    }
                }
            }
        }//ProcessNewFiles

        static void BuildListsOfFilesToSend(string DirPath)
        {
            string[] Files = Directory.GetFiles(DirPath, "*.*", SearchOption.AllDirectories);
            int filesCount = 0;
            string FilesList = string.Empty;
            foreach (var FilePath in Files)
            {
                // A list is closed only when another file follows, so 250 files with a limit of
                // 100 give 100, 100 and 50. With a limit below 1, all files share one list.
                if (filesCount == Properties.Settings.Default.Maximum_Files_To_Send)
                {
                    FilesLists.Add(FilesList);
                    FilesList = string.Empty;
                    filesCount = 0;
                }
                FilesList += FilePath + ";";
                filesCount++;
            }
            if (FilesList.Length > 0)
            {
                FilesLists.Add(FilesList);
            }

        }//BuildListsOfFilesToSend

        static void HandleProccessedFiles(string succeededInstances, string failedInstances)
        {
            if (Properties.Settings.Default.EraseSentFiles)
            {
                foreach (var FilePath in succeededInstances.Split(';'))
                {
                    // Split leaves an empty entry after the last ';', hence the blank check.
                    if (FilePath.Trim() != string.Empty)
                    {
                        File.Delete(FilePath);
                    }
                }
            }
            if (Properties.Settings.Default.MoveFailedFiles)
            {
                if (!Directory.Exists(FailedFolderPath))
                {
                    Directory.CreateDirectory(FailedFolderPath);
                }
                string[] FailedFilesPaths = failedInstances.Split(';');
                string DirPath = string.Empty;
                foreach (var FilePath in FailedFilesPaths)
                {
                    if (FilePath.Trim() != string.Empty)
                    {
                        FileInfo fileInfo = new FileInfo(FilePath);
                        // Keeps the file's path below the hot folder, so C:\DIHOFA\A\b.dcm goes to
                        // folder A under the failed folder.
                        string SubFolderPath = fileInfo.DirectoryName.Replace(Properties.Settings.Default.DIHOFA_Hot_Folder.TrimEnd(Path.DirectorySeparatorChar), Path.DirectorySeparatorChar.ToString());
                        string FileName = fileInfo.Name;
                        string fullPath = FailedFolderPath + SubFolderPath + Path.DirectorySeparatorChar + FileName;
                        // File.Move throws if the target exists, so a copy left by an earlier
                        // failure is replaced.
                        if (File.Exists(fullPath))
                        {
                            File.Delete(fullPath);
                        }
                        // Remembers the last folder created, so later files from the same folder
                        // skip the existence check.
                        if (DirPath != FailedFolderPath + SubFolderPath)
                        {
                            DirPath = FailedFolderPath + SubFolderPath;
                            if (!Directory.Exists(DirPath))
                            {
                                Directory.CreateDirectory(DirPath);
                            }
                        }
                        File.Move(FilePath, fullPath);
                    }
                }
            }
        }//HandleProccessedFiles
       
        static void EraseEmptyFolders(string DirPath)
        {
            // A folder that holds files stops the walk, so its subfolders stay even if they are
            // empty.
            if (Directory.GetFiles(DirPath).Length != 0)
            {
                return;
            }
            string[] subDirs = Directory.GetDirectories(DirPath);
            if (subDirs.Length > 0)
            {
                foreach (string folder in subDirs)
                {
                    // The substring test skips the failed folder and every folder on its path when
                    // they sit under the hot folder.
                    if(!FailedFolderPath.Contains(folder))
                    {
                        EraseEmptyFolders(folder);                        
                    }
                }
            }
            // The hot folder itself is kept.
            if (DirPath != Properties.Settings.Default.DIHOFA_Hot_Folder)
            {
                if (Directory.GetDirectories(DirPath).Length == 0)
                {
                    Directory.Delete(DirPath);
                }
            }
        }//EraseEmptyFolders

        private static void ReleaseComObject(object o)
        {
            if (o != null && System.Runtime.InteropServices.Marshal.IsComObject(o))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(o);
            }
        }//ReleaseComObject
    }
}
