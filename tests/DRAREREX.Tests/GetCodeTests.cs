/*
 * Checks the GetCode console program against a code computed here from this machine's Ethernet
 * address and name. Without arguments the program prints the code; with a value and a name it
 * stores the value with the code, encrypted, under that name in the run's private registry.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace DRAREREX.Tests
{
    public class GetCodeTests
    {
        /// <summary>
        /// The executable from the GetCode project's output for the current build configuration.
        /// </summary>
        private static string Exe => Path.Combine(ProgramRun.OutputOf("GetCode"), "GetCode.exe");

        /// <summary>First five hex digits of MD5(MAC + fixed text + machine name), from this machine.</summary>
        private static string ExpectedCode()
        {
            // The lowest Ethernet address by ordinal order among those with at least 12 hex
            // digits; with none, an empty string still gives a code.
            string mac = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                .Select(n => n.GetPhysicalAddress().ToString())
                .Where(a => a.Length >= 12).OrderBy(a => a, StringComparer.Ordinal).FirstOrDefault() ?? "";
            using (var md5 = MD5.Create())
            {
                // ASCII encoding turns any non-ASCII character of the machine name into '?', so
                // the expected code does the same.
                byte[] hash = md5.ComputeHash(Encoding.ASCII.GetBytes(mac + "583987B8B68DCF0" + Environment.MachineName));
                // Uppercase hex with two digits per byte; five digits are the first two and a half
                // bytes of the hash.
                return string.Concat(hash.Select(b => b.ToString("X2"))).Substring(0, 5);
            }
        }

        [Fact]
        public void WithoutArgumentsPrintsTheSecureCode()
        {
            using (var run = new ProgramRun())
            {
                var result = run.Run(Exe);
                Assert.True(result.ExitCode == 0, result.Err);
                Assert.Equal($"SecureCode[{Environment.MachineName}]: {ExpectedCode()}", result.Out.Trim());
            }
        }

        [Fact]
        public void ValueAndNameStoreTheEncryptedValueWithTheCode()
        {
            using (var run = new ProgramRun())
            {
                // A Cyrillic value checks that non-ASCII text survives the arguments and the
                // encryption.
                var result = run.Run(Exe, "Лицензия 7", "Workplace");
                Assert.True(result.ExitCode == 0, result.Err);
                string stored = run.LocalMachineValue(@"SOFTWARE\BraviZa\MonitorSSTV", "Workplace");
                Assert.NotNull(stored);
                Assert.DoesNotContain("Лицензия", stored);
                // The decrypted value is the given text, a semicolon, then the code.
                Assert.Equal("Лицензия 7;" + ExpectedCode(), ProgramRun.Decrypt(stored));
            }
        }
    }
}
