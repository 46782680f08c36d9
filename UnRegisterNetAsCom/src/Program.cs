/*
 * Unregisters a fixed .NET assembly from COM by running RegAsm.exe from the running runtime's
 * folder on the copy in the working directory, also passing a type library name derived from the
 * assembly. If either file is missing, it prints a message and exits.
 */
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
            // For example, this yields "PrivovanSoft.RtfToHtml.tlb".
            string tlbFileName = Path.GetFileNameWithoutExtension(assemblyName) + ".tlb";

            string regAsmPath = RuntimeEnvironment.GetRuntimeDirectory();
            string assemblyPath = Directory.GetCurrentDirectory();
            // The runtime folder becomes the RegAsm.exe path and the working folder the assembly
            // path. TrimEnd stops a trailing backslash from doubling.
            regAsmPath = regAsmPath.TrimEnd('\\') + "\\RegAsm.exe";
            assemblyPath = assemblyPath.TrimEnd('\\') + "\\" + assemblyName;
            if (!File.Exists(assemblyPath))
            {
                Console.Write("Can't find assembly " + assemblyName + ".");
                return;
            }

            if (!File.Exists(regAsmPath))
            {
                Console.Write("Can't find RegAsm.exe utility\n");
               return;
            }

            // Only the assembly path is quoted, so a path containing spaces stays one argument.
            string commandlineArguments = "/u \"" + assemblyPath + "\"" + " /tlb:" + tlbFileName;
            // The program neither waits for RegAsm nor checks its exit code.
            Process.Start(regAsmPath, commandlineArguments);
        }
    }
}
