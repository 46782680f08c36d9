using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace UnRegisterNetAsCom
{
    class Program
    {
        static void Main(string[] args)
        {
            string assemblyName = "PrivovanSoft.RtfToHtml.dll";
            string tlbFileName = Path.GetFileNameWithoutExtension(assemblyName) + ".tlb";

            string runtimeDirectory = RuntimeEnvironment.GetRuntimeDirectory();
            string currentDirectory = Directory.GetCurrentDirectory();
            // Both variables are reused as full file paths: the runtime folder becomes the
            // RegAsm.exe path and the working folder becomes the assembly path. TrimEnd stops a
            // trailing backslash from doubling.
            runtimeDirectory = runtimeDirectory.TrimEnd('\\') + "\\RegAsm.exe";
            currentDirectory = currentDirectory.TrimEnd('\\') + "\\" + assemblyName;
            if (!File.Exists(currentDirectory))
            {
                Console.Write("Can't find assembly " + assemblyName + ".");
                return;
            }

            if (!File.Exists(runtimeDirectory))
            {
                Console.Write("Can't find RegAsm.exe utility\n");
               return;
            }

            // The assembly path is quoted so spaces survive; /u unregisters, and /tlb names the
            // type library after the assembly.
            string commandlineArguments = "/u \"" + currentDirectory + "\"" + " /tlb:" + tlbFileName;
            // Started without waiting, so RegAsm's result is not checked here.
            Process.Start(runtimeDirectory, commandlineArguments);
        }
    }
}
