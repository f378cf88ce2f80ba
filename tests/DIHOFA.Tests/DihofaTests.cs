/*
 * Runs dihofa.sh end to end against a real dcmtk storescp on a free loopback port. Each test
 * instance gets a fresh temporary folder holding the hot, failed and received folders, a rewritten
 * copy of App.config and a local event log. A test builds DICOM files with dump2dcm or plain-text
 * files, calls Run, then checks the received, hot and failed folders and the event log entries.
 * The constructor creates the folders and Dispose kills storescp and deletes the whole folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace DIHOFA.Tests
{
    // Each test runs ./dihofa.sh as a user does, with its own folders, settings, storescp and event log.
    // One class, so that no two DIHOFA runs overlap.
    public class DihofaTests : IDisposable
    {
        /// <summary>
        /// Five levels up from the test binaries, the folder that holds dihofa.sh and
        /// src/DIHOFA/App.config.
        /// </summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
        readonly string Dir = Path.Combine(Path.GetTempPath(), "dihofa-test-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Binding port 0 lets the OS pick an unused port, which is read and then released so
        /// storescp can bind it.
        /// </summary>
        readonly int Port = FreePort();
        Process Server;
        int Instances;

        string Hot { get { return Path.Combine(Dir, "hot"); } }
        string Failed { get { return Path.Combine(Dir, "failed"); } }
        string Received { get { return Path.Combine(Dir, "received"); } }

        /// <summary>
        /// Failed is not created here, so MissingHotFolderIsOnlyLogged can check that DIHOFA does
        /// not create it either.
        /// </summary>
        public DihofaTests()
        {
            Directory.CreateDirectory(Hot);
            Directory.CreateDirectory(Received);
        }

        public void Dispose()
        {
            // Server stays null in tests that never call Listen, such as
            // MissingHotFolderIsOnlyLogged and TargetDownLogsErrorAndKeepsFiles.
            if (Server != null)
            {
                Server.Kill();
                Server.WaitForExit();
            }
            Directory.Delete(Dir, true);
        }

        static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static Process Start(string fileName, string arguments)
        {
            return Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false });
        }

        void Listen()
        {
            // storescp answers as AE title JDCOM and writes every received file into Received.
            Server = Start("storescp", "-aet JDCOM -od " + Received + " " + Port);
            // Polls up to 50 times at 100 ms, about 5 seconds, until a TCP connect succeeds; if
            // none does, Listen returns anyway and the test goes on.
            for (int i = 0; i < 50; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", Port).Close();
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        string Dicom(string name)
        {
            string path = Path.Combine(Hot, name);
            string dump = Path.Combine(Dir, "dump.txt");
            // Creates nested subfolders such as sub/deeper so that files can sit deep inside the
            // hot folder.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The same dump.txt is overwritten on every call; it holds only the SOP Class UID and
            // the numbered SOP Instance UID.
            File.WriteAllText(dump, "(0008,0016) UI =SecondaryCaptureImageStorage\n(0008,0018) UI [1.2.3." + ++Instances + "]\n");
            Start("dump2dcm", "-q -g " + dump + " " + path).WaitForExit();
            return path;
        }

        string NotDicom(string name)
        {
            string path = Path.Combine(Hot, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "not DICOM");
            return path;
        }

        // Runs ./dihofa.sh with App.config's values but for this test's folders and port; returns the event log's entries.
        string[] Run(string hot = null, int maximumFilesToSend = 100, bool eraseAndMove = true)
        {
            // Each Replace depends on a literal in App.config: the two paths, port 5104, 100 and
            // True. Every element whose value is exactly 100 or True is rewritten.
            string config = Path.Combine(Dir, "DIHOFA.config");
            File.WriteAllText(config, File.ReadAllText(Path.Combine(Root, "src/DIHOFA/App.config"))
                .Replace("/var/lib/dihofa/hot", hot ?? Hot).Replace("/var/lib/dihofa/failed", Failed)
                .Replace(">5104<", ">" + Port + "<").Replace(">100<", ">" + maximumFilesToSend + "<")
                .Replace(">True<", ">" + eraseAndMove + "<"));
            ProcessStartInfo info = new ProcessStartInfo(Path.Combine(Root, "dihofa.sh"), config) { UseShellExecute = false };
            // Both variables point the run at this test's folder, so runs never share data or log
            // entries.
            info.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(Dir, "data");
            info.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Path.Combine(Dir, "log");
            using (Process run = Process.Start(info))
            {
                // Fails the test if the script has not exited within 60 seconds; the process is
                // left running.
                Assert.True(run.WaitForExit(60000));
            }
            string log = Path.Combine(Dir, "log", "DIHOFA");
            // With no log folder the result is empty, so a run that logged nothing yields no
            // entries.
            return Directory.Exists(log) ? Directory.GetFiles(log, "*.log").Select(File.ReadAllText).ToArray() : new string[0];
        }

        static bool Logged(string[] log, EventLogEntryType type, string text)
        {
            // An entry matches on its numeric type line, for example "EntryType: 1\n" for Error.
            // An empty text therefore matches any entry of that type.
            return log.Any(entry => entry.Contains("EntryType: " + (int)type + "\n") && entry.Contains(text));
        }

        [Fact]
        public void SendsEveryBatchThenErasesSentFilesAndEmptiedSubfolders()
        {
            Listen();
            Dicom("a.dcm");
            Dicom("sub/b.dcm");
            Dicom("sub/deeper/c.dcm");
            // Three files at three depths with a batch size of 2, so a single batch of 2 is not
            // enough to send them all.
            string[] log = Run(maximumFilesToSend: 2);
            Assert.Equal(3, Directory.GetFiles(Received).Length);
            // An empty hot folder shows that sub and sub/deeper were removed along with the sent
            // files.
            Assert.Empty(Directory.GetFileSystemEntries(Hot));
            Assert.True(Logged(log, EventLogEntryType.Information, " Sent: "));
            Assert.False(Logged(log, EventLogEntryType.Error, ""));
        }

        [Fact]
        public void MovesFailedFileIntoFailedFolderKeepingItsSubfolder()
        {
            Listen();
            NotDicom("sub/bad.dcm");
            NotDicom("top.dcm");
            // The trailing separator on the hot path must still give sub/bad.dcm under the failed
            // folder.
            string[] log = Run(hot: Hot + Path.DirectorySeparatorChar);
            Assert.True(File.Exists(Path.Combine(Failed, "sub", "bad.dcm")));
            Assert.True(File.Exists(Path.Combine(Failed, "top.dcm")));
            Assert.Empty(Directory.GetFileSystemEntries(Hot));
            Assert.True(Logged(log, EventLogEntryType.Error, " Failed: "));
        }

        [Fact]
        public void MissingHotFolderIsOnlyLogged()
        {
            string missing = Path.Combine(Dir, "missing");
            string[] log = Run(hot: missing);
            // Exactly one entry: the run stops after logging the missing folder.
            Assert.Single(log);
            Assert.True(Logged(log, EventLogEntryType.Error, "Hot folder '" + missing + "' doesn't exist"));
            Assert.False(Directory.Exists(Failed));
        }

        [Fact]
        public void RunWhilePreviousSendingGoesOnOnlyWarns()
        {
            Listen();
            string file = Dicom("a.dcm");
            // A copy of /bin/sleep named DIHOFA keeps a process of that name running during the
            // run.
            string previous = Path.Combine(Dir, "DIHOFA");
            File.Copy("/bin/sleep", previous);
            using (Process sleeping = Start(previous, "60"))
            {
                string[] log = Run();
                sleeping.Kill();
                Assert.True(Logged(log, EventLogEntryType.Warning, "Previous sending was not finished"));
            }
            // After only the warning, the file stays and storescp receives nothing.
            Assert.True(File.Exists(file));
            Assert.Empty(Directory.GetFiles(Received));
        }

        [Fact]
        public void TargetDownLogsErrorAndKeepsFiles()
        {
            // With no Listen nothing answers on Port, so storescu cannot open an association.
            string file = Dicom("sub/a.dcm");
            string[] log = Run();
            Assert.True(Logged(log, EventLogEntryType.Error, "Association Request Failed"));
            Assert.True(File.Exists(file));
        }

        [Fact]
        public void KeepsFilesWhenEraseSentFilesAndMoveFailedFilesAreFalse()
        {
            Listen();
            string sent = Dicom("sub/a.dcm");
            string failed = NotDicom("sub/bad.dcm");
            // False replaces every True value in the config, so sent files are kept and failed
            // files are not moved.
            Run(eraseAndMove: false);
            Assert.Single(Directory.GetFiles(Received));
            Assert.True(File.Exists(sent));
            Assert.True(File.Exists(failed));
        }
    }
}
