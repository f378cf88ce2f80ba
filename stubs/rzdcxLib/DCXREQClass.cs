// Stand-in for RZDCX's DCXREQ (the rzdcxLib COM interop class), which no registry serves:
// it hands each C-STORE to dcmtk's storescu, one process a file.
using System;
using System.Diagnostics;

namespace rzdcxLib
{
    public class DCXREQClass
    {
        public void Send(string callingAETitle, string calledAETitle, string host, ushort port, string fileNames,
                         out string succeededInstances, out string failedInstances)
        {
            succeededInstances = string.Empty;
            failedInstances = string.Empty;
            foreach (string fileName in fileNames.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                ProcessStartInfo info = new ProcessStartInfo("storescu",
                    "-aet \"" + callingAETitle + "\" -aec \"" + calledAETitle + "\" \"" + host + "\" " + port + " \"" + fileName + "\"");
                info.UseShellExecute = false;
                info.RedirectStandardError = true;
                using (Process storescu = Process.Start(info))
                {
                    string errors = storescu.StandardError.ReadToEnd();
                    storescu.WaitForExit();
                    if (storescu.ExitCode == 0)
                    {
                        succeededInstances += fileName + ";";
                    }
                    else if (errors.Contains("Association Request Failed") || errors.Contains("Association Rejected"))
                    {
                        throw new Exception(errors.Trim());
                    }
                    else
                    {
                        failedInstances += fileName + ";";
                    }
                }
            }
        }
    }
}
