/*
 * Computes a five-character code from the Ethernet MAC, a fixed string and the machine name. With
 * exactly two arguments it stores "first argument;code", passed through CryptSC, under the second
 * argument; otherwise it prints the code.
 */
using System;

namespace GetCode
{
  class Program
  {
    static void Main(string[] args)
    {
        // If no Ethernet address qualifies, strCode is empty and the hash covers only the constant
        // and machine name.
        string strCode = HardwareInformation.GetMacAddress(System.Net.NetworkInformation.NetworkInterfaceType.Ethernet);
        if (args.Length == 2)
        {
            string strSecureCode =
                string.Format("{0};{1}",
                args[0],
                HardwareInformation.calculateMd5Hash(strCode + "583987B8B68DCF0" + System.Environment.MachineName).Substring(0, 5));
            HardwareInformation.CryptSC(ref strSecureCode);

            DRAREREX.Misc.DRAREREXRegInfo.SetValueUsingFullPath(@"SOFTWARE\BraviZa\MonitorSSTV", args[1], strSecureCode);
        }
        else System.Console.WriteLine(string.Format("SecureCode[{0}]: {1}", System.Environment.MachineName, HardwareInformation.calculateMd5Hash(strCode + "583987B8B68DCF0" + System.Environment.MachineName).Substring(0, 5)));
    }
  }
}
