using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace DRAREREX.Tests
{
    /// <summary>
    /// Starts a built program of the solution under mono, as the README does, with a private Mono
    /// registry, and reads what it left in that registry.
    /// </summary>
    public sealed class ProgramRun : IDisposable
    {
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "drarerex-test-" + Guid.NewGuid().ToString("N"));
        public string Registry => Path.Combine(Root, "registry");
        public string Home => Path.Combine(Root, "home");

        public ProgramRun()
        {
            Directory.CreateDirectory(Registry);
            Directory.CreateDirectory(Home);
        }

        public static string RepoRoot
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
                while (!File.Exists(Path.Combine(dir.FullName, "DRAREREX.sln")))
                    dir = dir.Parent;
                return dir.FullName;
            }
        }

        /// <summary>Output folder of a program, in the configuration the tests were built in.</summary>
        public static string OutputOf(string projectFolder)
        {
            string configuration = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)).Parent.Name;
            return Path.Combine(RepoRoot, projectFolder, "bin", configuration, "net48");
        }

        public (int ExitCode, string Out, string Err) Run(string exe, params string[] args)
        {
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Registry;
            info.EnvironmentVariables["HOME"] = Home;
            using (var process = Process.Start(info))
            {
                var err = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                if (!process.WaitForExit(120000))
                    process.Kill();
                return (process.ExitCode, output, err.Result);
            }
        }

        /// <summary>A string value of HKLM\keyPath as Mono stores it, or null.</summary>
        public string LocalMachineValue(string keyPath, string name)
        {
            string file = Path.Combine(Registry, "LocalMachine", keyPath.Replace('\\', '/').ToLowerInvariant(), "values.xml");
            if (!File.Exists(file))
                return null;
            return XDocument.Load(file).Root.Elements("value")
                .Where(v => (string)v.Attribute("name") == name).Select(v => v.Value).FirstOrDefault();
        }

        [DllImport("cryptpwd", EntryPoint = "decrypts")]
        private static extern int decrypts([MarshalAs(UnmanagedType.BStr)] ref string src);

        /// <summary>Decodes a value stored through CRYPTPWD's encrypts.</summary>
        public static string Decrypt(string value)
        {
            decrypts(ref value);
            return value;
        }

        public void Dispose()
        {
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
