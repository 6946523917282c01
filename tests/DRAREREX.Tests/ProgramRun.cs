using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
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

        /// <summary>A program started in this run's private registry and home, its output redirected.</summary>
        public ProcessStartInfo StartInfo(string program, string arguments)
        {
            var info = new ProcessStartInfo(program, arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Registry;
            info.EnvironmentVariables["HOME"] = Home;
            return info;
        }

        public (int ExitCode, string Out, string Err) Run(string exe, params string[] args)
        {
            using (var process = Process.Start(StartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))))
            {
                var err = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                if (!process.WaitForExit(120000))
                    process.Kill();
                return (process.ExitCode, output, err.Result);
            }
        }

        /// <summary>Writes the string values (name, value, name, value, ...) of HKLM\keyPath as Mono stores them.</summary>
        public void SetLocalMachineValues(string keyPath, params string[] nameValues)
        {
            string dir = Path.Combine(Registry, "LocalMachine", keyPath.Replace('\\', '/').ToLowerInvariant());
            Directory.CreateDirectory(dir);
            new XElement("values", Enumerable.Range(0, nameValues.Length / 2).Select(i => new XElement("value",
                new XAttribute("name", nameValues[2 * i]), new XAttribute("type", "string"), nameValues[2 * i + 1]))).Save(Path.Combine(dir, "values.xml"));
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

        [DllImport("cryptpwd", EntryPoint = "encrypts")]
        private static extern int encrypts([MarshalAs(UnmanagedType.BStr)] ref string src);

        [DllImport("cryptpwd", EntryPoint = "decrypts")]
        private static extern int decrypts([MarshalAs(UnmanagedType.BStr)] ref string src);

        /// <summary>Encodes a value as CRYPTPWD's encrypts stores it.</summary>
        public static string Encrypt(string value)
        {
            encrypts(ref value);
            return value;
        }

        /// <summary>Decodes a value stored through CRYPTPWD's encrypts.</summary>
        public static string Decrypt(string value)
        {
            decrypts(ref value);
            return value;
        }

        /// <summary>Answers (Return) every visible message box titled as the pattern says, on the Xvfb display
        /// (xdotool); false when there is none.</summary>
        public static bool AnswerBoxes(string titlePattern)
        {
            var search = Process.Start(new ProcessStartInfo("xdotool", "search --onlyvisible --name " + titlePattern) { UseShellExecute = false, RedirectStandardOutput = true });
            var windows = search.StandardOutput.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            search.WaitForExit();
            if (windows.Length > 0)
                Thread.Sleep(500); // a box just mapped may not take keys yet
            foreach (var window in windows)
                Process.Start("xdotool", "key --window " + window.Trim() + " Return").WaitForExit();
            return windows.Length > 0;
        }

        public void Dispose()
        {
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
