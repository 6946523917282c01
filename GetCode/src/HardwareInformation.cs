/*
 * Derives machine-specific values: it picks one MAC address for a chosen network interface type,
 * turns a string into an uppercase hex MD5 digest, and hands a string by reference to the native
 * encrypts routine in CRYPTPWD.DLL, which can replace it in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

namespace GetCode
{
  public class HardwareInformation
  {
    /// <summary>
    /// Twelve characters is the separator-free hex text of a 6-byte address, so shorter addresses,
    /// including empty ones, are skipped.
    /// </summary>
    private const int MIN_MAC_ADDR_LENGTH = 12;

    [DllImport("CRYPTPWD.DLL", EntryPoint = "encrypts")]
    private static extern int encrypts([MarshalAs(UnmanagedType.BStr)] ref String src);

    public static string GetMacAddress(NetworkInterfaceType preferredNicType)
    {
      string macAddress = string.Empty;
      List<string> macAddresses = new List<string>();

      foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
      {
        PhysicalAddress pa = nic.GetPhysicalAddress();

        if (nic.NetworkInterfaceType == preferredNicType && !string.IsNullOrEmpty(pa.ToString()) && pa.ToString().Length >= MIN_MAC_ADDR_LENGTH)
        {
          macAddresses.Add(pa.ToString());
        }
      }

      if (macAddresses.Count > 0)
      {
        // Sorting makes the pick independent of adapter order: of all qualifying addresses the
        // alphabetically first is returned, and with none the result stays the empty string.
        macAddresses.Sort();
        macAddress = macAddresses[0];
      }

      return macAddress;
    }

    public static string calculateMd5Hash(string input)
    {
      // step 1, calculate MD5 hash from input
      MD5 md5 = System.Security.Cryptography.MD5.Create();
      // ASCII encoding turns non-ASCII characters into '?', so inputs differing only in such
      // characters hash the same.
      byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
      byte[] hash = md5.ComputeHash(inputBytes);

      // step 2, convert byte array to hex string
      StringBuilder sb = new StringBuilder();
      for (int i = 0; i < hash.Length; i++)
      {
        // X2 gives two uppercase hex digits per byte, so the 16-byte MD5 digest becomes 32
        // characters.
        sb.Append(hash[i].ToString("X2"));
      }
      return sb.ToString();
    }

    public static void CryptSC(ref string SC)
    {
        encrypts(ref SC);
    }
  }
}
