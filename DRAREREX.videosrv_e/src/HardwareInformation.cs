/*
 * Picks a MAC address for this machine from the network adapters of a given type, returning the
 * first one in sorted order, or an empty string when none qualifies.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using log4net;

namespace DRAREREX.videosrv_e
{
    public class HardwareInformation
    {
        private const int MIN_MAC_ADDR_LENGTH = 12;

        private static readonly ILog _log = LogManager.GetLogger(typeof(HardwareInformation));

        /// <summary>
        /// Возвращает MAC-адрес компьютера (на котором запущена программа). ;)
        /// </summary>
        public static string GetMacAddress(NetworkInterfaceType preferredNicType)
        {
            string ret = string.Empty;
            List<string> availableAddresses = new List<string>();
            foreach(NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            { 
                var physicalAddress = adapter.GetPhysicalAddress();
                _log.Debug(string.Format("Found NetworkInterface, type: {0}, MAC Address: {1}", adapter.NetworkInterfaceType, physicalAddress));
                // PhysicalAddress text is hex digits without separators, so a 6-byte address gives
                // 12 characters; shorter or empty addresses are skipped.
                if (adapter.NetworkInterfaceType == preferredNicType && !string.IsNullOrEmpty(physicalAddress.ToString()) &&
                    physicalAddress.ToString().Length >= MIN_MAC_ADDR_LENGTH)
                {
                    _log.Debug("Selected nic: max speed = " + adapter.Speed + ", MAC: " + physicalAddress);
                    availableAddresses.Add(physicalAddress.ToString());
                }
                
            }

            if (availableAddresses.Count > 0)
            {
                // Sorting makes the choice independent of adapter enumeration order: of
                // 0A00270000AA and 00155D000001, the second is returned.
                availableAddresses.Sort();
                ret = availableAddresses[0];
            }
            
            _log.Debug(string.Format("MAC Address: {0}", ret));

            return ret;
        }


    }
}
