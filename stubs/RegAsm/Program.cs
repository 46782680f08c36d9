// Stand-in for Windows' RegAsm.exe, which Mono lacks. It is copied into Mono's runtime folder,
// where UnRegisterNetAsCom and RegisterNetAsCom look for it. There is no Windows
// registry here: "RegAsm /codebase ASSEMBLY /tlb:FILE" reads the assembly's public COM-visible
// classes by reflection and writes their registration (class name, GUID, assembly, code base)
// to the plain registry file registry.txt in the working folder, and a type library listing to
// FILE; "RegAsm /u ASSEMBLY /tlb:FILE" removes the assembly's entries and FILE.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace RegAsm
{
    class Program
    {
        const string RegistryFile = "registry.txt";

        static int Main(string[] args)
        {
            bool unregister = args.Contains("/u");
            string tlb = args.Where(a => a.StartsWith("/tlb:")).Select(a => a.Substring(5)).FirstOrDefault();
            // On this system an absolute path starts with "/" too, so only the known options are
            // told apart from it.
            string path = args.FirstOrDefault(a => a != "/u" && a != "/codebase" && !a.StartsWith("/tlb:"));
            if (path == null)
            {
                Console.WriteLine("RegAsm : error RA0000 : No input file has been specified");
                return 100;
            }
            if (Path.DirectorySeparatorChar != '\\') path = path.Replace('\\', Path.DirectorySeparatorChar);

            Assembly assembly;
            try
            {
                assembly = Assembly.LoadFrom(path);
            }
            catch (Exception e)
            {
                Console.WriteLine("RegAsm : error RA0000 : Unable to locate input assembly '" + path + "': " + e.Message);
                return 100;
            }

            string name = assembly.GetName().Name;
            List<string> lines = File.Exists(RegistryFile)
                ? File.ReadAllLines(RegistryFile).Where(l => l.Split('\t')[2] != assembly.FullName).ToList()
                : new List<string>();

            if (unregister)
            {
                File.WriteAllLines(RegistryFile, lines);
                Console.WriteLine("Types un-registered successfully");
                if (tlb != null && File.Exists(tlb))
                {
                    File.Delete(tlb);
                    Console.WriteLine("Type library '" + Path.GetFullPath(tlb) + "' un-registered successfully");
                }
                return 0;
            }

            Type[] types = ComClasses(assembly).ToArray();
            foreach (Type t in types)
                lines.Add(t.FullName + "\t" + Clsid(t) + "\t" + assembly.FullName + "\t" + new Uri(Path.GetFullPath(path)).AbsoluteUri);
            File.WriteAllLines(RegistryFile, lines);
            Console.WriteLine("Types registered successfully: " + types.Length);
            if (tlb != null)
            {
                File.WriteAllLines(tlb, new[] { "library " + name + " " + NameGuid(assembly.FullName) }
                    .Concat(types.Select(t => "  coclass " + t.Name + " " + Clsid(t))));
                Console.WriteLine("Assembly exported to '" + Path.GetFullPath(tlb) + "', and the type library was registered successfully");
            }
            return 0;
        }

        /// <summary>
        /// The class's Guid attribute, or else a GUID made from its assembly and full name, so
        /// that every registration of the same class gets the same one.
        /// </summary>
        static string Clsid(Type t)
        {
            return t.GUID != Guid.Empty ? "{" + t.GUID.ToString().ToUpper() + "}" : NameGuid(t.Assembly.FullName + "\t" + t.FullName);
        }

        static string NameGuid(string name)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return "{" + new Guid(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(name))).ToString().ToUpper() + "}";
        }

        /// <summary>
        /// Public, creatable classes whose ComVisible setting (their own, else the assembly's,
        /// else true) lets COM see them.
        /// </summary>
        static IEnumerable<Type> ComClasses(Assembly assembly)
        {
            bool assemblyVisible = assembly.GetCustomAttributes(typeof(ComVisibleAttribute), false)
                .Cast<ComVisibleAttribute>().Select(a => a.Value).DefaultIfEmpty(true).First();
            return assembly.GetExportedTypes()
                .Where(t => t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition && t.GetConstructor(Type.EmptyTypes) != null)
                .Where(t => t.GetCustomAttributes(typeof(ComVisibleAttribute), false)
                    .Cast<ComVisibleAttribute>().Select(a => a.Value).DefaultIfEmpty(assemblyVisible).First())
                .OrderBy(t => t.FullName);
        }
    }
}
