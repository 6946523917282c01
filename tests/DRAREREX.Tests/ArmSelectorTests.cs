/*
 * Runs the ARMSelectorRun console program against a private registry and checks the keys it leaves
 * behind. Installed prepares an install folder, an idb.exe shell script that appends its arguments
 * to idb.log, and the registry values the program reads. Run starts the program with step
 * arguments, fails on a non-zero exit and returns the trimmed output. Successive Run calls in one
 * test share one registry, which is how restarts are modelled, and disposing the ProgramRun
 * removes it before the next test.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace DRAREREX.Tests
{
    /// <summary>
    /// ARMSelector's profile jobs through its own VHostConfigManager (with the library's RegistryBinding and
    /// DRAREREXRegInfo), run by tests/ARMSelectorRun under mono with a private registry: WPF cannot run here.
    /// </summary>
    public class ArmSelectorTests
    {
        /// <summary>
        /// Env holds the profiles as Config_NNN subkeys plus Count and ActiveSetting; activation
        /// overwrites IPAddress and IPPort under Service.
        /// </summary>
        const string Env = @"SOFTWARE\BraviZa\Environment", Service = @"SOFTWARE\BraviZa\VHOST\VHostService";
        /// <summary>
        /// Computed once, through the native encrypts call, so it matches what the registry stores;
        /// profiles are expected to keep it in this encrypted form.
        /// </summary>
        static readonly string MonConnect = ProgramRun.Encrypt("Provider=SQLOLEDB;Data Source=127.0.0.1;Initial Catalog=MonitorSSTV");
        /// <summary>
        /// Kept in plain text in the install key, but a profile is expected to store it encrypted.
        /// </summary>
        const string MainCs = "Provider=SQLOLEDB;Data Source=127.0.0.1;Initial Catalog=Main";

        /// <summary>An installed base software: service keys, connection strings, idb.exe (logs its arguments), language folder.</summary>
        static ProgramRun Installed()
        {
            // Each ProgramRun has its own temporary root, so every test starts with an empty
            // registry.
            var run = new ProgramRun();
            string install = Path.Combine(run.Root, "intellect");
            // The en folder matches the Language value written below, which is where the loc step
            // looks for the resource assembly.
            Directory.CreateDirectory(Path.Combine(install, "Languages", "en"));
            // The script appends rather than overwrites, so each activation adds one line per
            // connection string.
            File.WriteAllText(Path.Combine(install, "idb.exe"), "#!/bin/sh\necho \"$@\" >> \"$(dirname \"$0\")/idb.log\"\n");
            // Without the execute bit the program could not start the script as idb.exe.
            Process("chmod", "+x \"" + Path.Combine(install, "idb.exe") + "\"");
            // SetLocalMachineValues rewrites the key's whole values.xml, so all values of one key
            // must be given in a single call.
            run.SetLocalMachineValues(@"SOFTWARE\DRAREREX\Intellect", "InstallPath", install, "Language", "en");
            run.SetLocalMachineValues(@"SOFTWARE\DRAREREX\Intellect\DB", "monitorsstv_main", MainCs);
            run.SetLocalMachineValues(Service, "IPAddress", "127.0.0.1", "IPPort", "7001");
            run.SetLocalMachineValues(@"SOFTWARE\BraviZa\MonitorSSTV", "MONCONNECT", MonConnect);
            return run;
        }

        /// <summary>
        /// Waits for exit so that, for example, chmod has finished before the program is started.
        /// </summary>
        static void Process(string file, string args) => System.Diagnostics.Process.Start(file, args).WaitForExit();

        static string Run(ProgramRun run, params string[] steps)
        {
            // OutputOf picks the runner's bin folder of the configuration the tests were built in.
            var result = run.Run(Path.Combine(ProgramRun.OutputOf("tests/ARMSelectorRun"), "ARMSelector.exe"), steps);
            // The error output becomes the assertion message, so a crash shows its stack trace.
            Assert.True(result.ExitCode == 0, result.Err);
            // Trim drops the final newline; lines inside the output stay joined by "\n", which the
            // expected strings rely on.
            return result.Out.Trim();
        }

        [Fact]
        public void FirstStartCreatesTheDefaultProfileFromTheServiceKeysAndActivatesIt()
        {
            using (var run = Installed())
            {
                // The resource assembly copied into the language folder lets the loc step print
                // the translated CFG_DEFAULT_CAPTION.
                string lang = Path.Combine(run.Root, "intellect", "Languages", "en");
                File.Copy(Path.Combine(ProgramRun.OutputOf("DRAREREX/ARMSelector"), "loc", "ARMSelector.resources.dll"), Path.Combine(lang, "ARMSelector.resources.dll"));
                // First line "Default" comes from the loc step; the second shows that with no
                // profiles a Config_001 is created and made active.
                Assert.Equal("Default\nConfig_001 Config_001", Run(run, "loc"));
                Assert.Equal("Config_001", run.LocalMachineValue(Env, "ActiveSetting"));
                Assert.Equal("1", run.LocalMachineValue(Env, "Count"));
                string cfg = Env + @"\Config_001";
                // Caption, address and port come from the defaults and the service key;
                // ConnectionString keeps MONCONNECT encrypted as is, and the main string is
                // decrypted before comparing with MainCs.
                Assert.Equal(new[] { "Default", "127.0.0.1", "7001", MonConnect, MainCs },
                    new[] { "Caption", "VHostAddress", "VHostPort", "ConnectionString" }.Select(n => run.LocalMachineValue(cfg, n))
                        .Concat(new[] { ProgramRun.Decrypt(run.LocalMachineValue(cfg, "MainConnectionString")) }));
                // activation hands both strings to idb.exe (started, not awaited)
                string log = Path.Combine(run.Root, "intellect", "idb.log");
                // idb.exe is started without waiting, so the log is polled up to 50 times at 100
                // ms, about five seconds, until it has two lines.
                for (int i = 0; i < 50 && (!File.Exists(log) || File.ReadAllLines(log).Length < 2); i++) Thread.Sleep(100);
                // The monitoring connection string is passed decrypted, although it is stored
                // encrypted.
                Assert.Contains("/set_cs monitorsstv=" + ProgramRun.Decrypt(MonConnect), File.ReadAllLines(log));
                Assert.Contains("/set_cs monitorsstv_main=" + MainCs, File.ReadAllLines(log));
            }
        }

        [Fact]
        public void ProfilesAreNumberedAcrossRemovalsAndRestarts()
        {
            using (var run = Installed())
            {
                // The first start creates Config_001; the two adds give Config_002 and Config_003,
                // and the active profile does not change.
                Assert.Equal("Config_001 Config_001,Config_002,Config_003", Run(run, "add", "add"));
                // A later run removes Config_002, leaving a gap in the numbering.
                Assert.Equal("Config_001 Config_001,Config_003", Run(run, "remove:Config_002"));
                // the gap is skipped on load; the next name after the count is taken, so 004
                Assert.Equal("Config_001 Config_001,Config_003,Config_004", Run(run, "add"));
                // Count is the number of profiles, three here, not the highest number used, which
                // is four.
                Assert.Equal("3", run.LocalMachineValue(Env, "Count"));
                // A new profile takes fixed defaults, port 7755 rather than the service key's
                // 7001.
                Assert.Equal(new[] { "New configuration", "127.0.0.1", "7755" },
                    new[] { "Caption", "VHostAddress", "VHostPort" }.Select(n => run.LocalMachineValue(Env + @"\Config_004", n)));
                // a profile without connection strings is not activated
                Assert.Equal("False\nConfig_001 Config_001,Config_003,Config_004", Run(run, "activate:Config_004"));
            }
        }

        [Fact]
        public void RemovingTheActiveProfileActivatesTheFirstLeftThenANewDefault()
        {
            using (var run = Installed())
            {
                // edits reach the registry without a save; activation copies the profile to the service keys
                Assert.Equal("Config_002 Config_002", Run(run, "add", "set:Config_002:IpAddress=127.0.0.2", "set:Config_002:IpPort=7002",
                    "set:Config_002:ConnectionStringRaw=" + MonConnect, "set:Config_002:MainConnectionStringRaw=" + ProgramRun.Encrypt(MainCs), "remove:Config_001"));
                // The set steps wrote the IpAddress property to the VHostAddress value with no
                // explicit save, and it is there after the process has exited.
                Assert.Equal("127.0.0.2", run.LocalMachineValue(Env + @"\Config_002", "VHostAddress"));
                // Removing the active Config_001 made Config_002 active, which copied its address
                // and port to the service key.
                Assert.Equal(new[] { "127.0.0.2", "7002" }, new[] { "IPAddress", "IPPort" }.Select(n => run.LocalMachineValue(Service, n)));
                // With no profile left, a new default is created and takes the name Config_001
                // again.
                Assert.Equal("Config_001 Config_001", Run(run, "remove:Config_002"));
                Assert.Equal("127.0.0.2", run.LocalMachineValue(Env + @"\Config_001", "VHostAddress"));
            }
        }
    }
}
