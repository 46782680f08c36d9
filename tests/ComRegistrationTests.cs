/*
 * Runs the register and unregister programs under mono and checks the files the RegAsm program
 * leaves in the working folder: registry.txt, with one tab-separated line per class, and the .tlb
 * listing. Each test gets its own temporary folder, so no test sees another's registry.txt.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the built register and unregister programs the way their user does, in a folder that
    /// holds the library, through the RegAsm stand-in installed in Mono's runtime folder.
    /// </summary>
    public class ComRegistrationTests
    {
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Reads standard output to its end before WaitForExit, so a child that fills the pipe
        /// can't block. Standard error is not redirected and so isn't returned.
        /// </summary>
        static string Run(string exe, string folder)
        {
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, exe) + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = folder
            };
            // MONO_IOMAP=all lets Mono resolve Windows-style paths, with backslashes and any
            // letter case.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var p = Process.Start(info))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// Each call gives a new folder holding only a copy of the library.
        /// </summary>
        static string FolderWithLibrary()
        {
            string dir = Pdf.TempDir();
            File.Copy(Path.Combine(Bin, "PrivovanSoft.RtfToHtml.dll"), Path.Combine(dir, "PrivovanSoft.RtfToHtml.dll"));
            return dir;
        }

        [Fact]
        public void RegisterWritesTheLibrarysClassesAndTypeLibrary()
        {
            string dir = FolderWithLibrary();

            string output = Run("RegisterNetAsCom.exe", dir);

            Assert.Contains("Types registered successfully", output);
            Assert.Contains("type library was registered successfully", output);
            string[] registry = File.ReadAllLines(Path.Combine(dir, "registry.txt"));
            // Single fails if the class is missing or registered twice. The trailing tab makes the
            // prefix match the whole class-name field.
            string line = registry.Single(l => l.StartsWith("PrivovanSoft.PdfMetamorphosis\t"));
            // A registry line is class, braced upper-case GUID, assembly full name and code-base
            // URI, separated by tabs.
            Assert.Matches(@"\t\{[0-9A-F-]{36}\}\tPrivovanSoft.RtfToHtml, Version=", line);
            // The code base is a file URI of the copy in this folder, so it ends in the file name.
            Assert.EndsWith("/PrivovanSoft.RtfToHtml.dll", line);
            Assert.Contains(registry, l => l.StartsWith("eTextStyle\t"));
            Assert.Contains("coclass PdfMetamorphosis", File.ReadAllText(Path.Combine(dir, "PrivovanSoft.RtfToHtml.tlb")));
        }

        [Fact]
        public void UnregisterRemovesTheClassesAndTypeLibrary()
        {
            string dir = FolderWithLibrary();
            Run("RegisterNetAsCom.exe", dir);
            string tlb = Path.Combine(dir, "PrivovanSoft.RtfToHtml.tlb");
            Assert.True(File.Exists(tlb));

            Run("UnRegisterNetAsCom.exe", dir);

            // The program starts RegAsm without waiting for it.
            for (int i = 0; i < 100 && File.Exists(tlb); i++) Thread.Sleep(100);
            Assert.False(File.Exists(tlb));
            // The file stays but is empty, since all its lines belonged to this assembly.
            Assert.Empty(File.ReadAllLines(Path.Combine(dir, "registry.txt")));
        }

        [Theory]
        [InlineData("RegisterNetAsCom.exe")]
        [InlineData("UnRegisterNetAsCom.exe")]
        public void WithoutTheLibraryInTheFolderNothingIsRegistered(string exe)
        {
            string dir = Pdf.TempDir();

            // Both programs report the missing library before registry.txt is ever written.
            Assert.StartsWith("Can't find assembly", Run(exe, dir));
            Assert.False(File.Exists(Path.Combine(dir, "registry.txt")));
        }
    }
}
