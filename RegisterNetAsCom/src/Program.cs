using System;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace RegisterNetAsCom
{
    class Program
    {
        static void Main(string[] args)
        {
            /// Define file names
            string fileName = "PrivovanSoft.RtfToHtml.dll";
            // Being relative, the .tlb is written to the working folder.
            string tlbFileName = Path.GetFileNameWithoutExtension(fileName) + ".tlb";

            /// Define paths to exe files
            string RegAsmPath = RuntimeEnvironment.GetRuntimeDirectory();
            string CurrentPath = Directory.GetCurrentDirectory();
         
            // RegAsm is taken from the folder of the runtime running this program, so it matches
            // that framework version and this process's bitness.
            RegAsmPath = RegAsmPath.TrimEnd('\\') + @"\RegAsm.exe";
            CurrentPath = CurrentPath.TrimEnd('\\') + @"\" + fileName;

            if (!File.Exists(CurrentPath))
            {
                Console.Write("Can't find assembly: " + CurrentPath + ".");
                Thread.Sleep(3000);
                return;
            }

            if (!File.Exists(RegAsmPath))
            {
                Console.Write("Can't find RegAsm.exe utility\n");
                Thread.Sleep(3000);
                return;
            }

            /// Generation of parameters
            string Arguments = "/codebase \"" + CurrentPath + "\"" + " /tlb:" + tlbFileName;

            /// Launch of processing with writing of conclusion in a window of the console
            Process proc = new Process();
            ProcessStartInfo procInfo = new ProcessStartInfo(RegAsmPath);
            // Redirecting standard output requires UseShellExecute to be false.
            procInfo.UseShellExecute = false;
            procInfo.RedirectStandardOutput = true;
            procInfo.Arguments = Arguments;
            proc.StartInfo = procInfo;
            proc.Start();

            /// Receiving of result of processing
            StreamReader sr = proc.StandardOutput;

            // Print out result of processing in console window
            string text = sr.ReadToEnd();
            Console.WriteLine(text);

            proc.Close();

            // The pause keeps the console window open long enough to read the output.
            Thread.Sleep(3000);
        }
    }
}
