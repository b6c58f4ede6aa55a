/*
 * Drives a label printer through SATOPrinterAPI over USB or TCP/IP. It finds the port through WMI
 * and the registry, sets up the connection, polls status and tracks jobs. SendPrintJob sends bytes
 * and stores the job in _currentJobNamePair. MonitorPrinterStatus later reads the status reply,
 * compares its job name and buffer count with that job, clears it through ClearPendingJob and
 * raises OnPrintJobUpdated. Queries only work after ConfigureConnection has set
 * _satoPrinter.Interface, and repeated poll failures trigger a throttled reconnect. One static
 * lock shared by every instance serialises driver access, and EnsureCorrectCommsProtocol checks
 * and, if needed, rewrites the printer's protocol setting whenever the cached protocol is not
 * known.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Management;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Torrimex.Print.PrinterApi.EventArgs;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Implementation;
using Torrimex.Print.PrinterApi.Model;
using Microsoft.Win32;
using SATOPrinterAPI;
using Navigator.SharedKernel.GlobalHelpers;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Contract.Enums;
using System.Runtime.InteropServices;

namespace Torrimex.Print.PrinterApi.Printers
{
    using Printer = SATOPrinterAPI.Printer;

    public class SbplPrinter : TorrimexPrinterBase, ITorrimexPrinter
    {
        #region Private Variables

        /// <summary>
        /// Static, so one lock serialises driver access across every SbplPrinter in the process,
        /// not just per printer: a slow query on one printer delays all others. Every method that
        /// touches _satoPrinter or _currentJobNamePair takes it with Wait or WaitAsync and gives it
        /// back with Release, so each Wait must be paired with exactly one Release on every path.
        /// </summary>
        static readonly Melvetor.Squid.Lite.Threading.ThreadLocker _printerLock = new Melvetor.Squid.Lite.Threading.ThreadLocker();
        /// <summary>
        /// Name is used both as the log prefix and as the Windows printer name that
        /// GetPortInfoByDriverName looks up in Win32_Printer, so it must match the installed
        /// printer exactly.
        /// </summary>
        private readonly PrinterSettingModel _printerSettings;
        /// <summary>
        /// Replaced with a fresh instance on each ConfigureConnection. A null reference or an
        /// instance whose Interface has no value is treated as unconfigured, and status is forced
        /// to Disconnected in that case.
        /// </summary>
        private Printer _satoPrinter;
        /// <summary>
        /// UTC time of the last forced reconnect. DateTime.MinValue means none yet, so the first
        /// time the error threshold is reached the elapsed time is huge and recovery runs at once;
        /// it is reset to MinValue when comms recover.
        /// </summary>
        private DateTime _lastRecoveryAttempt = DateTime.MinValue;
        /// <summary>
        /// Minimum gap in seconds between two forced reconnects from the MonitorPrinterStatus error
        /// path; failures inside the gap only refresh the error status.
        /// </summary>
        private const int RecoveryCooldownSeconds = 5;
        /// <summary>
        /// Last status code passed to UpdateStatus. It starts as '\0', which no printer code uses,
        /// so the first real reading always differs and publishes a status. It is set back to '\0'
        /// after the error threshold so the next good reading is published again even if it matches
        /// the old code.
        /// </summary>
        private char _printerStatusByte;
        /// <summary>
        /// Consecutive failed polls, reset to 0 by any successful pass through
        /// MonitorPrinterStatus; it climbs to MaxCommsRetryCount and then stays there while
        /// failures continue.
        /// </summary>
        private int _commsErrorCount = 0;

        // Protocol tracking
        private int _currentProtocol = UNKNOWN_PROTOCOL;

        /// <summary>
        /// Cached protocol markers. UNKNOWN_PROTOCOL makes EnsureCorrectCommsProtocol query the
        /// printer on the next poll; USB_PROTOCOL or LAN_PROTOCOL, when it matches the interface,
        /// lets it skip all protocol traffic.
        /// </summary>
        private const int UNKNOWN_PROTOCOL = -1;
        private const int USB_PROTOCOL = 0;
        private const int LAN_PROTOCOL = 1;
        #endregion
        public int MaxQueueSize => 10;

        /// <summary>
        /// With 3, the first three consecutive failures only increment _commsErrorCount to 1, 2 and
        /// 3; the fourth and later failures see 3 &gt;= 3 and take the recovery branch.
        /// </summary>
        public int MaxCommsRetryCount => 3;

        protected override int _activeMonitoringInterval => 250;

        protected override int _standbyMonitoringInterval => 2000;

        #region Constructor

        /// <summary>
        /// Construction is not cheap: besides storing settings it calls ConfigureConnection, which
        /// queries WMI, reads the registry and opens a driver instance. Failures there are caught
        /// and logged rather than thrown, leaving the printer status Disconnected.
        /// </summary>
        public SbplPrinter(PrinterSettingModel settings, ILogService logger)
            : base(settings.Name, logger)
        {
            _printerSettings = settings;
            // new char() is '\0', the "no status seen yet" marker described at _printerStatusByte.
            _printerStatusByte = new char();
            // No job is pending until SendPrintJob records one; MonitorPrinterStatus only reports
            // success or failure while this holds a job.
            _currentJobNamePair = null;
            _logger.LogMessage($"Constructing SbplPrinter: {_printerSettings.Name}, {this.GetHashCode()}");

            // Runs under the static lock, so constructing a printer waits for any other instance
            // that currently holds it.
            ConfigureConnection();
        }

        /// <summary>
        /// Resolves the port information of a SATO printer from its Windows printer name.
        /// </summary>
        public static SATOPrinterAPI.Driver.PortInfo GetPortInfoByDriverName(string DriverName)
        {
            // Passing only the driver name makes RetrievePortInfo first look the port name up in
            // Win32_Printer, then resolve it through the registry or the name pattern; null means
            // the printer is absent or its driver name lacks the SATO text.
            return RetrievePortInfo(DriverName, null);
        }

        /// <summary>
        /// Skips the WMI step and resolves the given port name directly through the registry
        /// monitors or the USB, COM and LPT name patterns.
        /// </summary>
        public static SATOPrinterAPI.Driver.PortInfo GetPortInfoByName(string PortName)
        {
            // A null driver name leaves RetrievePortInfo's WMI branch out, so only PortName
            // decides the result.
            return RetrievePortInfo(null, PortName);
        }

        /// <summary>
        /// Resolves the printer's port (IP/port for LAN, USB port id for USB, COM/LPT for serial/parallel)
        /// from either a driver name (Win32_Printer lookup) or an already-known port name (registry lookup).
        /// </summary>
        private static SATOPrinterAPI.Driver.PortInfo RetrievePortInfo(string DriverName, string PortName)
        {
            // Built up in place and returned only on a recognised interface; every unrecognised
            // case ends with null instead.
            SATOPrinterAPI.Driver.PortInfo portInfo = new SATOPrinterAPI.Driver.PortInfo();
            // If neither argument supplies a name, portName stays "", matches no registry port and
            // contains none of USB, COM or LPT, so the method returns null.
            string portName = "";

            if (DriverName != null)
            {
                //Determine port by printer driver
                string Query = "SELECT * from Win32_Printer WHERE Name = '" + DriverName.Replace("\\", "\\\\").Replace("'", "\\'") + "'";
                // Backslashes and single quotes in the name were doubled or escaped above, so a
                // shared name such as \\server\printer stays inside the WQL string literal.
                using (var searcher = new ManagementObjectSearcher(Query))
                using (ManagementObjectCollection coll = searcher.Get())
                {
                    // Keeps only printers whose DriverName contains SATO, compared
                    // case-insensitively through ToUpper. A printer with the right name but
                    // another driver therefore resolves to null, and the caller then marks it
                    // Disconnected.
                    var colItems = coll.Cast<ManagementObject>()
                        .Where(x => x.Properties["DriverName"].Value.ToString().ToUpper().Contains("SATO"))
                        .Select(x => x.Properties["PortName"].Value.ToString());

                    var obj = colItems.FirstOrDefault();

                    // No matching driver means no port can be resolved; callers treat null as
                    // "printer not available".
                    if (obj == null)
                        return null;

                    // With several matches the first PortName returned by WMI is used.
                    portName = obj;
                }
            }

            // An explicit PortName overrides any name found through WMI, so if both arguments are
            // given PortName wins.
            if (PortName != null)
                portName = PortName;

            RegistryKey regKey = null;
            RegistryKey regKeyPortSettings = null;

            bool port_found = false;
            // Print monitors live under HKLM; each monitor has a Ports subkey whose child keys are
            // the port names Windows shows.
            string registryPath = "System\\CurrentControlSet\\Control\\Print\\Monitors";

            using (RegistryKey regMonitor = Registry.LocalMachine.OpenSubKey(registryPath))
            {
                // First pass looks only at monitors whose key name contains both SATO and ADVANCED
                // PORT, case-insensitively; the port itself must match portName exactly, including
                // case.
                List<string> monitors = regMonitor.GetSubKeyNames().Where(x => x.ToUpper().Contains("SATO") && x.ToUpper().Contains("ADVANCED PORT")).ToList();

                foreach (var monitor in monitors)
                {
                    using (RegistryKey regPorts = Registry.LocalMachine.OpenSubKey(registryPath + "\\" + monitor + "\\" + "Ports"))
                    {
                        List<string> ports = regPorts.GetSubKeyNames().Where(x => x == portName).ToList();

                        var port = ports.Cast<string>().FirstOrDefault();
                        if (port != null)
                        {
                            // Opened read-only with QueryValues; port_found and the break stop at
                            // the first such monitor holding the port, so the TCP/IP fallback
                            // below is skipped.
                            regKeyPortSettings = Registry.LocalMachine.OpenSubKey(registryPath + "\\" + monitor + "\\" + "Ports" + "\\" + portName, RegistryKeyPermissionCheck.Default, System.Security.AccessControl.RegistryRights.QueryValues);
                            port_found = true;
                            break;
                        }
                    }
                }

                // Fallback to the standard TCP/IP monitor. There is no break in this loop, so if
                // several such monitors list the port, the last one opened replaces regKey.
                if (!port_found)
                {
                    // Find the port from the standard TCP/IP port monitor when the label printer is on LAN
                    monitors = regMonitor.GetSubKeyNames().Where(x => x.ToUpper().Contains("STANDARD TCP/IP")).ToList();
                    foreach (var monitor in monitors)
                    {
                        using (RegistryKey regPorts = Registry.LocalMachine.OpenSubKey(registryPath + "\\" + monitor + "\\" + "Ports"))
                        {
                            List<string> ports = regPorts.GetSubKeyNames().Where(x => x == portName).ToList();

                            var port = ports.Cast<string>().FirstOrDefault();
                            if (port != null)
                            {
                                regKey = Registry.LocalMachine.OpenSubKey(registryPath + "\\" + monitor + "\\" + "Ports" + "\\" + portName, RegistryKeyPermissionCheck.Default, System.Security.AccessControl.RegistryRights.QueryValues);
                            }
                        }
                    }
                }
            }

            portInfo.Name = portName;

            // The advanced-port key is read first. Its address sits under IPAddress, and
            // PortNumber is stored as a DWORD, cast to int and turned into text, so a stored 1024
            // becomes "1024".
            if (regKeyPortSettings != null)
            {
                portInfo.IPAddress = (string)regKeyPortSettings.GetValue("IPAddress", string.Empty, RegistryValueOptions.DoNotExpandEnvironmentNames);

                portInfo.Port = ((int)regKeyPortSettings.GetValue("PortNumber")).ToString();
                portInfo.Interface = Printer.InterfaceType.NetworkTCPIP;

                // The key is disposed only on these two return paths, right after its values have
                // been read.
                regKeyPortSettings?.Dispose();
                return portInfo;
            }
            else if (regKey != null)
            {
                // The standard TCP/IP monitor keeps the address under HostName rather than
                // IPAddress; the result is still classed as NetworkTCPIP.
                portInfo.IPAddress = (string)regKey.GetValue("HostName", string.Empty, RegistryValueOptions.DoNotExpandEnvironmentNames);
                portInfo.Port = ((int)regKey.GetValue("PortNumber")).ToString();
                portInfo.Interface = Printer.InterfaceType.NetworkTCPIP;

                regKey?.Dispose();
                return portInfo;

            }
            else // USB, not LAN
            {
                // Neither monitor knew the port, so the name text decides. USB is checked first,
                // so a name containing both USB and COM is treated as USB. If USBPortMatch then
                // finds nothing, the method falls through to null without trying COM or LPT.
                if (portName.Contains("USB"))
                {
                    //Make sure it is SATO printer USB Port
                    string port = USBPortMatch(portName);

                    if (port != null)
                    {
                        portInfo.IPAddress = null;
                        portInfo.Port = port;
                        portInfo.Interface = Printer.InterfaceType.USB;
                        return portInfo;
                    }
                }
                else if (portName.Contains("COM"))
                {
                    portInfo.IPAddress = null;
                    // Serial and parallel names lose their colon, so "COM3:" becomes "COM3" and
                    // "LPT1:" becomes "LPT1".
                    portInfo.Port = portName.Replace(":", "");
                    portInfo.Interface = Printer.InterfaceType.Serial;
                    return portInfo;
                }
                else if (portName.Contains("LPT"))
                {
                    portInfo.IPAddress = null;
                    portInfo.Port = portName.Replace(":", "");
                    portInfo.Interface = Printer.InterfaceType.Parallel;
                    return portInfo;
                }
            }

            // Reached when a USB port cannot be matched or the name fits no known pattern.
            return null;
        }


        
        /// <summary>
        /// This function is only called if SATO printer is connected with USB
        /// Get SATO printer USB report from SATOPrinterAPI and match it with registry list of USB devices that are connected to system
        /// </summary>
        /// <param name="Port"></param>
        /// <returns></returns>
        private static string USBPortMatch(string Port)
        {
            //Get printer USB report from SATOPrinterAPI 
            Printer printer = new Printer();
            // The driver's own USB device list; when it is empty the WMI and registry searches are
            // skipped and null is returned.
            List<Printer.USBInfo> usbList = printer.GetUSBList();

            if (usbList.Count > 0)
            {
                // The two lists run in parallel: index i holds the hardware-id segment and the
                // instance segment of the same usbprint device.
                List<string> usbPrinterPortList = new List<string>();
                List<string> usbPrinterIdList = new List<string>();
                // parentIdPrefix is taken from the Plug and Play entity whose DeviceID contains
                // Port; it stays "" if none does, and the registry comparison below then only
                // matches an empty ParentIdPrefix.
                string parentIdPrefix = "";
                string usbPrinterParentIdPrefix = "";
                string portInfo = "";

                //Read through USB devices list from windows regsitry to match with printer's USB report
                string Query = "SELECT * from Win32_PnPEntity ";

                using (ManagementObjectSearcher searcher = new
                    ManagementObjectSearcher(Query))
                {
                    using (ManagementObjectCollection collection = searcher.Get())
                    {
                        foreach (ManagementObject m in collection)
                        {
                            using (m)
                            {
                                // Worked example: a third DeviceID segment "7&ABC&0&USB001" with
                                // Port "USB001" becomes "7&ABC&0&" after Replace, and Substring
                                // drops the trailing character to give "7&ABC&0". If several
                                // entities contain Port, the last one seen wins.
                                if (m.Properties["DeviceID"].Value != null && m.Properties["DeviceID"].Value.ToString().Contains(Port))
                                {
                                    var portInformation = m.Properties["DeviceID"].Value.ToString().Split('\\');
                                    parentIdPrefix = portInformation[2].Replace(Port, "");
                                    parentIdPrefix = parentIdPrefix.Substring(0, parentIdPrefix.Length - 1);
                                }
                                // Every entity served by the usbprint service is a candidate. From
                                // a DeviceID shaped like "USB\VID_x&PID_y\SERIAL" the second and
                                // third segments, "VID_x&PID_y" and "SERIAL", are stored.
                                if (m.Properties["Service"].Value != null && m.Properties["Service"].Value.ToString().ToLower().Contains("usbprint"))
                                {
                                    var portInformation = m.Properties["DeviceID"].Value.ToString().Split('\\');
                                    usbPrinterPortList.Add(portInformation[1]);
                                    usbPrinterIdList.Add(portInformation[2]);
                                }
                            }
                        }
                    }
                }

                // Candidates are checked in WMI order, and the loop stops at the first whose
                // registry ParentIdPrefix equals the prefix found above.
                for (int i = 0; i < usbPrinterPortList.Count; i++)
                {
                    //Find USB device info from each registry list of USB devices.
                    try
                    {
                        // Opens the candidate's Enum key with the hardware-id segment in upper
                        // case and the instance segment in lower case. If the key is missing,
                        // OpenSubKey returns null and the GetValue call throws; the empty catch
                        // below then moves on to the next candidate.
                        using (RegistryKey regUSBPort = Registry.LocalMachine.OpenSubKey("System\\CurrentControlSet\\Enum\\USB\\" + usbPrinterPortList[i].ToUpper() + "\\" + usbPrinterIdList[i].ToLower()))
                        {
                            // A missing ParentIdPrefix value reads as "", so that candidate
                            // matches only when parentIdPrefix is also "".
                            usbPrinterParentIdPrefix = (string)regUSBPort.GetValue("ParentIdPrefix", string.Empty, RegistryValueOptions.DoNotExpandEnvironmentNames);

                            //Compare with SATO USB report
                            if (usbPrinterParentIdPrefix.ToUpper() == parentIdPrefix.ToUpper())
                            {
                                // Builds "USB#<hardware id>#<instance id>" in upper case, the form
                                // searched for inside the driver's PortID strings below.
                                portInfo = "USB#" + usbPrinterPortList[i].ToUpper() + "#" + usbPrinterIdList[i].ToUpper();
                                break;
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                // The driver's own PortID is returned unchanged, not the string built here,
                // because that is the value ConfigureConnection stores in USBPortID; no containing
                // PortID means null.
                if (!string.IsNullOrEmpty(portInfo))
                {
                    foreach (Printer.USBInfo usb in usbList)
                    {
                        if (usb.PortID.ToUpper().Contains(portInfo))
                        {
                            return usb.PortID;
                        }
                    }
                }
            }
            return null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Rebuilds the driver connection from scratch under the static lock: it disconnects and
        /// drops the old instance, optionally forces finalisation, creates a new Printer and
        /// configures its interface from the port lookup. Every exception is caught and logged as
        /// Critical, and the finally block marks the printer Disconnected whenever no interface
        /// ended up configured.
        /// </summary>
        private void ConfigureConnection(bool forceHandleRelease = false)
        {
            try
            {
                // Taken outside the inner try but inside the outer one, so the finally below
                // always releases it, even when the configuration fails part way.
                _printerLock.Wait();
                _logger?.LogMessage($"[{_printerSettings.Name}] Get Lock", ErrorLevel.Debug);
                _logger.LogMessage($"[{_printerSettings.Name}] Configuring SbplPrinter Connection: {GetHashCode()} (forceHandleRelease={forceHandleRelease})");

                // Clean up any previous USB/serial handle before opening a new one (or before any forced handle-release attempt).
                try
                {
                    _satoPrinter?.Disconnect();
                }
                catch (Exception ex)
                {
                    _logger?.LogMessage($"[{_printerSettings.Name}] Error disconnecting previous SATO printer instance during reconfigure", ErrorLevel.Warning, ex);
                }
                // Cleared before the new instance exists, so if anything between here and the
                // switch throws, the finally sees an unconfigured printer and publishes
                // Disconnected.
                _satoPrinter = null;

                // Safety net for a genuinely wedged/stuck USB device: an explicit GC pass before reconnecting gives any
                // leftover device-level reference (e.g. an RCW in a helper object) a chance to be finalized and released
                // so a DLC_unloadDriver-style re-claim can succeed. forceHandleRelease is a best-effort, opt-in identifier
                // used when the connection was already found broken (e.g. after repeated comms failures / reconnect).
                if (forceHandleRelease)
                {
                    _logger?.LogMessage($"[{_printerSettings.Name}] Attempting USB handle release (GC) before reconnect", ErrorLevel.Warning);
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }

                // The fresh instance has no Interface until one of the switch cases sets it, which
                // is what the finally block checks.
                _satoPrinter = new Printer();

                //Get connection information
                SATOPrinterAPI.Driver.PortInfo port = GetPortInfoByDriverName(_printerSettings.Name);

                // Only the Usb and LAN settings configure the printer. Any other PrinterCommsType,
                // or a resolved interface that disagrees with the setting (which throws and is
                // logged), leaves Interface unset, so status becomes Disconnected.
                if (port != null)
                {
                        //Matching printer connection
                        switch (_printerSettings.PrinterCommsType)
                        {
                            case PrinterCommsType.Usb:
                                //Make sure comms information gathered from registry matched with printer settings
                                if (port.Interface != Printer.InterfaceType.USB)
                                    throw new InvalidOperationException($"Printer: '{_printerSettings.Name}' returning driver for {port.Interface}, not {_printerSettings.PrinterCommsType} as configured");

                                // USBPortID receives the driver's own PortID string chosen by
                                // USBPortMatch.
                                _satoPrinter.Interface = Printer.InterfaceType.USB;
                                _satoPrinter.USBPortID = port.Port;
                                break;

                            case PrinterCommsType.LAN:
                                //Make sure comms information gathered from registry matched with printer settings
                                if (port.Interface != Printer.InterfaceType.NetworkTCPIP)
                                    throw new InvalidOperationException($"Printer: '{_printerSettings.Name}' returning driver for {port.Interface}, not {_printerSettings.PrinterCommsType} as configured");

                                _satoPrinter.Interface = Printer.InterfaceType.NetworkTCPIP;

                                //Get printer IP address and port number
                                var ipPort = _printerSettings.PortConnectionString.Split(':');
                                // The address and port used come from the registry lookup, not
                                // from PortConnectionString.
                                _satoPrinter.TCPIPAddress = port.IPAddress;
                                _satoPrinter.TCPIPPort = port.Port;  //Or ipPort[1]
                                break;
                        }
                    }
                    else
                    {
                        // The wording only reflects whether this was a forced recovery; in both
                        // cases the finally block then marks the printer Disconnected.
                        _logger?.LogMessage($"[{_printerSettings.Name}] Could not resolve printer port - printer may be {((forceHandleRelease) ? "in a wedged/stuck USB state (recovery attempt)" : "disconnected or unavailable")}", ErrorLevel.Error);
                    }

                
            }
            catch (Exception ex)
            {
                // Swallowed so that the constructor, Connect and the poll error path never see an
                // exception from reconfiguration.
                _logger?.LogMessage($"[{_printerSettings.Name}] Error in ConfigureConnection", ErrorLevel.Critical, ex);
            }
            finally
            {
                //No reason the disconnect settings logic should have to live in here, we can just do it once on init
                if (_satoPrinter == null || !_satoPrinter.Interface.HasValue)
                {
                    //Printer is unconfigured... invalid state as a result of probably having disconnected cable from PC and having to reinitialise everything once its fixed.
                    PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Disconnected, TorrimexPrinterOperationalStatus.Offline, TorrimexPrinterFunctionalStatus.No_Errors);

                }
                // The release sits in finally because every exit from this method, including early
                // throws from the switch, must hand the shared lock back.
                _logger?.LogMessage($"[{_printerSettings.Name}] Release Lock", ErrorLevel.Debug);
                _printerLock.Release();
            }
        }

        /// <summary>
        /// Returns "address:port" for a LAN printer or the USB port id for a USB printer, falling
        /// back to the configured name when the interface is unset or any error occurs. It takes
        /// the static lock itself, and MonitorPrinterStatus calls it only while not holding that
        /// lock.
        /// </summary>
        private string GetPrinterIdentifier()
        {
            _printerLock.Wait();
            _logger.LogMessage($"[{_printerSettings.Name}] Get Lock", ErrorLevel.Debug);
            try
            {
                // A null _satoPrinter makes this line throw; the catch logs it and the method
                // still returns the printer name.
                if (_satoPrinter.Interface != null)
                {
                    switch (_satoPrinter.Interface)
                    {
                        case Printer.InterfaceType.NetworkTCPIP:
                            return _satoPrinter.TCPIPAddress + ":" + _satoPrinter.TCPIPPort;

                        case Printer.InterfaceType.USB:
                            return _satoPrinter.USBPortID;
                    }
                }
            }
            catch(Exception ex)
            {
                _logger.LogMessage($"[{_printerSettings.Name}] Error in GetPrinterIdentifier", ErrorLevel.Warning, ex);
            }
            finally
            {
                _logger.LogMessage($"[{_printerSettings.Name}] Release Lock", ErrorLevel.Debug);
                _printerLock.Release();
            }
            return _printerSettings.Name;
        }

        #endregion

        #region Public Methods

        public override void Connect()
        {
            // Reconfigures and polls once only when not already Connected; base.Connect runs in
            // every case, after the poll when one is made.
            if (PrinterStatus.PrinterComStatus != TorrimexPrinterComStatus.Connected)
            {
                ConfigureConnection();
                // One immediate poll, so PrinterStatus reflects the new connection before
                // base.Connect runs.
                MonitorPrinterStatus();
            }
            base.Connect();
        }

        public override void Disconnect()
        {
            base.Disconnect();
        }

        /// <summary>
        /// Clears the driver buffer and then sends the memory-clear command, both under the lock.
        /// Because the catch takes every Exception, the Release after it is reached without a
        /// finally.
        /// </summary>
        public void EmptySpool()
        {
            _printerLock.Wait();
            _logger.LogMessage($"[{_printerSettings.Name}] Get Lock", ErrorLevel.Debug);
            try
            {
                _satoPrinter.ClearBuffer();
                SendCancelCommand();
            }
            catch (Exception ex)
            {
                _logger.LogMessage($"[{_printerSettings.Name}] Error in EmptySpool", ErrorLevel.Warning, ex);
            }
            _logger.LogMessage($"[{_printerSettings.Name}] Release Lock", ErrorLevel.Debug);
            _printerLock.Release();
        }

        /// <summary>
        /// Takes no lock itself; every caller in this class already holds it. It returns true only
        /// when the first reply byte is 0x06 or 0x15, and false on an empty reply, any other byte
        /// or an exception. No caller here uses the result.
        /// </summary>
        private bool SendCancelCommand()
        {
            try
            {
                Thread.Sleep(10);
                // Send Memory Clear Instruction Command
                byte[] cmdData = new byte[] { 0x01, 0x018 };
                // The short sleeps on either side of this query pace it against the preceding and
                // following traffic on the same connection.
                byte[] data = _satoPrinter.Query(cmdData);
                Thread.Sleep(100);

                if (data == null || data.Length == 0)
                    return false;

                if (data[0] == 0x06 || data[0] == 0x15)
                    return true;
            }
            catch (Exception ex)
            {
                _logger.LogMessage($"[{_printerSettings.Name}] Error sending Cancel Command", ErrorLevel.Warning, ex);
            }

            return false;
        }

        /// <summary>
        /// Sends the one-byte status request and parses the fixed-width reply after the STX
        /// character. It takes no lock, so callers must hold it. A null reply returns null quietly,
        /// while any parse failure returns null after sending the cancel command and marking the
        /// protocol unknown.
        /// </summary>
        private Printer.Status GetSatoPrinterStatusInternal()
        {
            string result = null;
            byte[] cmdData;
            byte[] rawData;

            cmdData = new byte[] { 0x05 };

            try
            {
                // Query can throw on a broken connection; that is caught below and handled like a
                // malformed reply.
                rawData = _satoPrinter.Query(cmdData);

                if (rawData != null)
                    result = System.Text.Encoding.ASCII.GetString(rawData);

                if (result != null)
                {
                    char stx = Convert.ToChar(0x02);

                    Printer.Status ps = new Printer.Status();
                    // Offsets count from just after STX: 2 characters of job id, 1 status code, 6
                    // digits of buffer count and 16 of job name. For "<STX>01A000001LABEL..." this
                    // gives JobID "01", Code "A", Buffer 1 and the next 16 characters as JobName.
                    // Fewer than 26 characters after STX, or non-digits in the buffer field, throw
                    // and go to the catch.
                    ps.JobID = result.Substring(result.IndexOf(stx) + 1, 2);
                    ps.Code = result.Substring(result.IndexOf(stx) + 3, 1);
                    ps.Buffer = int.Parse(result.Substring(result.IndexOf(stx) + 4, 6));
                    ps.JobName = result.Substring(result.IndexOf(stx) + 10, 16);
                    ps.Raw = result;
                    AssignStatusState(ref ps);
                    return ps;
                }
            }
            catch (Exception)
            {
                // The cancel is sent while the caller still holds the lock; setting the protocol
                // to unknown makes the caller's EnsureCorrectCommsProtocol query the printer
                // again.
                _logger.LogMessage($"[{_printerSettings.Name}] Incorrect printer status response, sending CANCEL command to restore comms: {result}", ErrorLevel.Warning);
                SendCancelCommand();

                //Cancel command throws this printer incorrectly to an unrecoverable state; Sato doesnt support multiple comms protocols well, this seems to be the closest accurate way to represent that this thread is aut of sync with the printer
                _currentProtocol = UNKNOWN_PROTOCOL;
            }

            return null;
        }

        /// <summary>
        /// Fills IsOnline, IsError, Description and State from the one-character Code. Upper-case
        /// letters and the punctuation codes are online without error, lower-case letters are
        /// offline errors, and digits are offline without error. Any other code leaves both flags
        /// false and both texts null.
        /// </summary>
        private void AssignStatusState(ref Printer.Status ps)
        {
            // Printer.Status is a class (it can be null), so the assignments land on the object
            // whose reference the caller passed in.
            switch (ps.Code)
            {
                case "A":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "NO ERROR";
                    ps.State = "WAIT TO RECEIVE";
                    break;
                case "B":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "RIBBON/LABEL NEAR END";
                    ps.State = "WAIT TO RECEIVE";
                    break;
                case "C":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "BUFFER NEAR FULL";
                    ps.State = "WAIT TO RECEIVE";
                    break;
                case "D":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "RIBBON/LABEL NEAR END & BUFFER NEAR FULL";
                    ps.State = "WAIT TO RECEIVE";
                    break;
                case "E":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "PRINTER PAUSED (NO ERROR)";
                    ps.State = "WAIT TO RECEIVE";
                    break;
                case "G":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "NO ERROR";
                    ps.State = "PRINTING";
                    break;
                case "H":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "RIBBON/LABEL NEAR END";
                    ps.State = "PRINTING";
                    break;
                case "I":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "BUFFER NEAR FULL";
                    ps.State = "PRINTING";
                    break;
                case "J":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "RIBBON/LABEL NEAR END & BUFFER NEAR FULL";
                    ps.State = "PRINTING";
                    break;
                case "K":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "PRINTER PAUSED (NO ERROR)";
                    ps.State = "PRINTING";
                    break;
                case "M":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "NO ERROR";
                    ps.State = "STANDBY";
                    break;
                case "N":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "RIBBON/LABEL NEAR END";
                    ps.State = "STANDBY";
                    break;
                case "O":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "BUFFER NEAR FULL";
                    ps.State = "STANDBY";
                    break;
                case "P":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "RIBBON/LABEL NEAR END & BUFFER NEAR FULL";
                    ps.State = "STANDBY";
                    break;
                case "Q":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "PRINTER PAUSED (NO ERROR)";
                    ps.State = "STANDBY";
                    break;
                case "S":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "NO ERROR";
                    ps.State = "ANALYZING / EDITING";
                    break;
                case "T":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "RIBBON/LABEL NEAR END";
                    ps.State = "ANALYZING / EDITING";
                    break;
                case "U":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "BUFFER NEAR FULL";
                    ps.State = "ANALYZING / EDITING";
                    break;
                case "V":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "RIBBON/LABEL NEAR END & BUFFER NEAR FULL";
                    ps.State = "ANALYZING / EDITING";
                    break;
                case "W":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "PRINTER PAUSED (NO ERROR)";
                    ps.State = "ANALYZING / EDITING";
                    break;
                // Every lower-case code sets IsOnline false and IsError true with State "ERROR";
                // MonitorPrinterStatus logs IsError on the failure path.
                case "a":
                    ps.IsOnline = false;
                    ps.IsError = true;
                    ps.Description = "BUFFER OVERFLOW";
                    ps.State = "ERROR";
                    break;
                case "b":
                    ps.IsOnline = false;
                    ps.IsError = true;
                    ps.Description = "HEAD OPEN";
                    ps.State = "ERROR";
                    break;
                case "c":
                    ps.IsOnline = false;
                    ps.IsError = true;
                    ps.Description = "PAPER END";
                    ps.State = "ERROR";
                    break;
                case "d":
                    ps.IsOnline = false;
                    ps.IsError = true;
                    ps.Description = "RIBBON END";
                    ps.State = "ERROR";
                    break;
                case "e":
                    ps.IsOnline = false;
                    ps.IsError = true;
                    ps.Description = "MEDIA ERROR";
                    ps.State = "ERROR";
                    break;
                case "f":
                    ps.IsOnline = false;
                    ps.IsError = true;
                    ps.Description = "SENSOR ERROR";
                    ps.State = "ERROR";
                    break;
                case "g":
                    ps.IsOnline = false;
                    ps.IsError = true;
                    ps.Description = "HEAD ERROR";
                    ps.State = "ERROR";
                    break;
                case "h":
                    ps.IsOnline = false;
                    ps.IsError = true;
                    ps.Description = "CUTTER/COVER OPEN ERROR";
                    ps.State = "ERROR";
                    break;
                case "i":
                    ps.IsOnline = false;
                    ps.IsError = true;
                    ps.Description = "CARD ERROR";
                    ps.State = "ERROR";
                    break;
                case "j":
                    ps.IsOnline = false;
                    ps.IsError = true;
                    ps.Description = "CUTTER ERROR";
                    ps.State = "ERROR";
                    break;
                case "k":
                    ps.IsOnline = false;
                    ps.IsError = true;
                    ps.Description = "OTHER ERRORS";
                    ps.State = "ERROR";
                    break;
                case "o":
                    ps.IsOnline = false;
                    ps.IsError = true;
                    ps.Description = "RFID TAG ERROR";
                    ps.State = "ERROR";
                    break;
                case "p":
                    ps.IsOnline = false;
                    ps.IsError = true;
                    ps.Description = "RFID PROTECT ERROR";
                    ps.State = "ERROR";
                    break;
                case "q":
                    ps.IsOnline = false;
                    ps.IsError = true;
                    ps.Description = "BATTERY ERROR";
                    ps.State = "ERROR";
                    break;
                // Digit codes are offline but not errors; only the Description changes between
                // them.
                case "0":
                    ps.IsOnline = false;
                    ps.IsError = false;
                    ps.Description = "NO ERROR";
                    ps.State = "OFFLINE";
                    break;
                case "1":
                    ps.IsOnline = false;
                    ps.IsError = false;
                    ps.Description = "RIBBON/LABEL NEAR END";
                    ps.State = "OFFLINE";
                    break;
                case "2":
                    ps.IsOnline = false;
                    ps.IsError = false;
                    ps.Description = "BUFFER NEAR FULL";
                    ps.State = "OFFLINE";
                    break;
                case "3":
                    ps.IsOnline = false;
                    ps.IsError = false;
                    ps.Description = "RIBBON/LABEL NEAR END & BUFFER NEAR FULL";
                    ps.State = "OFFLINE";
                    break;
                case "4":
                    ps.IsOnline = false;
                    ps.IsError = false;
                    ps.Description = "BATTERY NEAR END";
                    ps.State = "OFFLINE";
                    break;
                case "5":
                    ps.IsOnline = false;
                    ps.IsError = false;
                    ps.Description = "BATTERY NEAR END & RIBBON NEAR END";
                    ps.State = "OFFLINE";
                    break;
                case "6":
                    ps.IsOnline = false;
                    ps.IsError = false;
                    ps.Description = "BATTERY NEAR END & BUFFER NEAR FULL";
                    ps.State = "OFFLINE";
                    break;
                case "7":
                    ps.IsOnline = false;
                    ps.IsError = false;
                    ps.Description = "BATTERY NEAR END & RIBBON NEAR END & BUFFER NEAR FULL";
                    ps.State = "OFFLINE";
                    break;
                // Punctuation codes repeat the online states with battery-near-end variants in the
                // Description.
                case "!":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "BATTERY NEAR END";
                    ps.State = "WAIT TO RECEIVE";
                    break;
                case "\"":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "BATTERY NEAR END & RIBBON NEAR END";
                    ps.State = "WAIT TO RECEIVE";
                    break;
                case "#":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "BATTERY NEAR END & BUFFER NEAR FULL";
                    ps.State = "WAIT TO RECEIVE";
                    break;
                case "$":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "BATTERY NEAR END & RIBBON NEAR END & BUFFER NEAR FULL";
                    ps.State = "WAIT TO RECEIVE";
                    break;
                case "%":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "BATTERY NEAR END";
                    ps.State = "PRINTING";
                    break;
                case "&":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "BATTERY NEAR END & RIBBON NEAR END";
                    ps.State = "PRINTING";
                    break;
                case "'":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "BATTERY NEAR END & BUFFER NEAR FULL";
                    ps.State = "PRINTING";
                    break;
                case "(":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "BATTERY NEAR END & RIBBON NEAR END & BUFFER NEAR FULL";
                    ps.State = "PRINTING";
                    break;
                case ")":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "BATTERY NEAR END";
                    ps.State = "STANDBY";
                    break;
                case "*":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "BATTERY NEAR END & RIBBON NEAR END";
                    ps.State = "STANDBY";
                    break;
                case "+":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "BATTERY NEAR END & BUFFER NEAR FULL";
                    ps.State = "STANDBY";
                    break;
                case ",":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "BATTERY NEAR END & RIBBON NEAR END & BUFFER NEAR FULL";
                    ps.State = "STANDBY";
                    break;
                case "-":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "BATTERY NEAR END";
                    ps.State = "ANALYZING / EDITING";
                    break;
                case ".":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "BATTERY NEAR END & RIBBON NEAR END";
                    ps.State = "ANALYZING / EDITING";
                    break;
                case "/":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "BATTERY NEAR END & BUFFER NEAR FULL";
                    ps.State = "ANALYZING / EDITING";
                    break;
                case "@":
                    ps.IsOnline = true;
                    ps.IsError = false;
                    ps.Description = "BATTERY NEAR END & RIBBON NEAR END & BUFFER NEAR FULL";
                    ps.State = "ANALYZING / EDITING";
                    break;
                // An unknown code gives a status with null texts rather than an exception.
                default:
                    ps.IsOnline = false;
                    ps.IsError = false;
                    ps.Description = null;
                    ps.State = null;
                    break;
            }
        }

        /// <summary>
        /// One poll pass. It reads status and checks the protocol under the lock, releases it,
        /// updates PrinterStatus, then decides whether the pending job succeeded or failed. Every
        /// exception, including the deliberate one for an unreadable status, ends in the outer
        /// catch, which counts failures and triggers throttled recovery; nothing is rethrown to the
        /// caller.
        /// </summary>
        protected override void MonitorPrinterStatus()
        {
            try
            {
                //Get Status From Printer API
                Printer.Status ps = null;

                // Held only for the driver calls; the job evaluation further down runs after it is
                // released.
                _printerLock.Wait();
                _logger.LogMessage($"[{_printerSettings.Name}] Get Lock", ErrorLevel.Debug);
                // The pending job is captured under the same lock as the status read, so the
                // evaluation below always pairs a status with the job it was read against.
                var pendingJob = _currentJobNamePair;
                try
                {
                    // A failed read resets _currentProtocol to unknown, so the protocol check
                    // below talks to the printer and, when it succeeds, the read is retried once.
                    ps = GetSatoPrinterStatusInternal();

                    // On most polls this returns at once because the cached protocol already
                    // matches the interface; it only queries or writes printer settings when the
                    // cache is unknown or different.
                    if (EnsureCorrectCommsProtocol())
                    {
                        if (ps == null)
                        {
                            //On protocol change, try getting status again
                            ps = GetSatoPrinterStatusInternal();
                            if (ps != null)
                            {
                                _logger.LogMessage($"[{_printerSettings.Name}] Comms Protocol Restored Successfully");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions here come from the protocol check or the retry. A forced reset
                    // then writes the protocol settings without reading them first.
                    _logger.LogMessage($"[{_printerSettings.Name}] Couldn't get Sbpl printer status", ErrorLevel.Warning, ex);

                    if (EnsureCorrectCommsProtocol(true))
                    {
                        _logger.LogMessage($"[{_printerSettings.Name}] Comms Protocol Restored");
                    }
                    else
                    {
                        _logger.LogMessage($"[{_printerSettings.Name}] Error Restoring Comms Protocol", ErrorLevel.Warning);
                    }
                }
                // Released before the job evaluation so ClearPendingJob and GetPrinterIdentifier,
                // which take the lock themselves, and any OnPrintJobUpdated handler do not run
                // under it.
                _logger.LogMessage($"[{_printerSettings.Name}] Release Lock", ErrorLevel.Debug);
                _printerLock.Release();

                if (ps == null)
                {
                    // Thrown on purpose so an unreadable status is counted by the outer catch just
                    // like a comms exception.
                    throw new Exception("Throw Error: Couldn't get Sbpl printer status");
                }

                //Update status of printer
                UpdateStatus(ps.Code[0]);

                // Only logs: the printer reports exactly one buffered job whose name matches the
                // current job, meaning it has not printed yet.
                if (!(ps.JobName.Trim() == "{0}") && ps.Buffer == 1)
                {
                    if (ps.JobName.Trim() == _currentJobNamePair?.InternalJobName?.Trim())
                        _logger.LogMessage($"[{_printerSettings.Name}] Waiting for job to print, JobName: {_currentJobNamePair.InternalJobName}");
                }

                // Success rule: the printer is not offline, a job is pending, and the printer
                // reports a different job name with a buffer of 0 that is not the "{0}"
                // placeholder. Example: pending "JOB42", reply name "JOB41", buffer 0, code 'A',
                // which is reported as printed. ClearPendingJob succeeds only if no newer job
                // replaced this one in the meantime.
                if (PrinterStatus.PrinterOperationalStatus != TorrimexPrinterOperationalStatus.Offline && PrinterStatus.PrinterOperationalStatus != TorrimexPrinterOperationalStatus.Offline_Error &&
                    !string.IsNullOrEmpty(pendingJob?.InternalJobName))
                    if (ps.JobName.Trim() != pendingJob?.InternalJobName.Trim() && ps.Buffer == 0 && ps.JobName.Trim() != "{0}" && ClearPendingJob(pendingJob))
                    {
                        //Send successful print
                        var jobName = pendingJob?.DeepCopy();

                        // jobName is a deep copy, so the logs and the event keep the finished
                        // job's names even after _currentJobNamePair is reused.
                        _logger.LogMessage($"[{_printerSettings.Name}] Sending successfull print message, JobName: {jobName.InternalJobName}");
                        _logger.LogMessage($"[{_printerSettings.Name}] {GetPrinterIdentifier()} Label printed: {jobName?.InternalJobName?.Trim()}({ps.JobName.Trim()}), {PrinterStatus.PrinterFunctionalStatus.ToString()}, Buffer {ps.Buffer}");

                        // The success event passes InternalJobName for both name arguments, while
                        // the failure event below passes JobName and then InternalJobName.
                        OnPrintJobUpdated(new PrintJobUpdateEventArgs(jobName.InternalJobName, jobName.InternalJobName, true));
                    }

                // Failure rule: the printer reports the placeholder or a blank job name with a
                // buffer of 0 and is not printing, compiling or waiting to dispense, while a job
                // is still pending. The operational status checked here is the one UpdateStatus
                // set from this same reading.
                if (ps.JobName.Trim() == "{0}" || ps.JobName.Trim() == "")
                {
                    //Cancel command when printer failed to print
                    if (ps.Buffer == 0 && PrinterStatus.PrinterOperationalStatus != TorrimexPrinterOperationalStatus.Online_Printing
                        && PrinterStatus.PrinterOperationalStatus != TorrimexPrinterOperationalStatus.Online_Compiling_Print_Job
                        && PrinterStatus.PrinterOperationalStatus != TorrimexPrinterOperationalStatus.Online_Waiting_To_Dispense_Label
                        && pendingJob != null && !string.IsNullOrEmpty(pendingJob.InternalJobName) && ClearPendingJob(pendingJob))
                    {
                        _logger.LogMessage($"[{_printerSettings.Name}] Sending failed to print message, JobName: {pendingJob.InternalJobName}, {PrinterStatus.PrinterFunctionalStatus.ToString()}, Buffer {ps.Buffer}, Error: {ps.IsError}");
                        var jobName = pendingJob.DeepCopy();

                        OnPrintJobUpdated(new PrintJobUpdateEventArgs(jobName.JobName, jobName.InternalJobName, false));

                        _logger.LogMessage($"[{_printerSettings.Name}] {GetPrinterIdentifier()} Clearing buffer, Failed JobName: {jobName.InternalJobName}, {PrinterStatus.PrinterFunctionalStatus.ToString()}, Buffer {ps.Buffer}, Error: {ps.IsError}");
                        // The lock is retaken only for the buffer clear and cancel, after the
                        // failure event has been raised.
                        _printerLock.Wait();
                        _logger.LogMessage($"[{_printerSettings.Name}] Get Lock", ErrorLevel.Debug);
                        try
                        {
                            _satoPrinter.ClearBuffer();
                            SendCancelCommand();
                        }
                        catch (Exception ex)
                        {
                            _logger.LogMessage($"[{_printerSettings.Name}] Error clearing buffer", ErrorLevel.Warning, ex);
                        }
                        _logger.LogMessage($"[{_printerSettings.Name}] Release Lock", ErrorLevel.Debug);
                        _printerLock.Release();
                    }
                }

                // A successful status read means comms recovered; clear the error counter/cooldown so the next failure starts fresh.
                if (_commsErrorCount != 0)
                {
                    // Logged as a warning so recovery is visible; clearing the cooldown lets the
                    // next outage trigger recovery as soon as its threshold is reached.
                    _logger.LogMessage($"[{_printerSettings.Name}] Comms recovered - resetting error count (was {_commsErrorCount})", ErrorLevel.Warning);
                    _commsErrorCount = 0;
                    _lastRecoveryAttempt = DateTime.MinValue;
                }
            }
            catch (Exception ex)
            {
                //Make sure if printer is offline it should change the printer status to ReConnect
                if (_commsErrorCount >= MaxCommsRetryCount)
                {
                    // From here on the protocol is unknown and the status byte is '\0', so the
                    // next good reading re-checks the protocol and republishes status even if the
                    // code matches the old one.
                    _currentProtocol = UNKNOWN_PROTOCOL;

                    _printerStatusByte = new char();

                    // Cooldown-gated recovery: only re-resolve/reconnect at most once every RecoveryCooldownSeconds.
                    // Reconnecting every 250ms loop iteration keeps tearing down and re-establishing the driver
                    // connection on a wedged/stuck USB device, which fights itself and prevents ever recovering.
                    if ((DateTime.UtcNow - _lastRecoveryAttempt).TotalSeconds >= RecoveryCooldownSeconds)
                    {
                        // Stamped before reconnecting, so a slow or failing ConfigureConnection
                        // still counts as an attempt. With failures continuing, the count stays at
                        // 3 and a reconnect happens at most once every 5 seconds.
                        _lastRecoveryAttempt = DateTime.UtcNow;
                        _logger.LogMessage($"[{_printerSettings.Name}] Comms error threshold reached ({_commsErrorCount}/{MaxCommsRetryCount}) - attempting connection recovery", ErrorLevel.Warning);
                        // Release the old handle before re-opening, so a stuck USB device can recover.
                        ConfigureConnection(forceHandleRelease: true);
                    }

                    if (PrinterStatus.PrinterComStatus != TorrimexPrinterComStatus.Disconnected) //don't mask a deliberate Disconnect() as comms error
                    {
                        // Set on every failure past the threshold, whether or not a reconnect ran
                        // in this pass.
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Error, TorrimexPrinterOperationalStatus.Offline_Error, TorrimexPrinterFunctionalStatus.Comms_Error);
                    }
                }
                else
                {
                    // Below the threshold PrinterStatus is left unchanged, so a few isolated
                    // failures never show as a comms error.
                    _commsErrorCount++;
                    _logger.LogMessage($"[{_printerSettings.Name}] Comms error {_commsErrorCount}/{MaxCommsRetryCount}");
                }
            }
        }

        /// <summary>
        /// Compare-and-clear under the lock: it clears _currentJobNamePair only if it is still the
        /// very object the caller captured, compared by reference, so only one outcome is reported
        /// per job and a job sent in the meantime is never cleared by mistake.
        /// </summary>
        private bool ClearPendingJob(object pendingJob)
        {
            _printerLock.Wait();
            try
            {
                if (pendingJob == null || !ReferenceEquals(_currentJobNamePair, pendingJob))
                    return false;
                _currentJobNamePair = null;
                return true;
            }
            finally
            {
                _printerLock.Release();
            }
        }

        /// <summary>
        /// Returns an empty array instead of throwing, so a failed protocol read is parsed and
        /// compared rather than aborting the protocol check; the failure is only logged.
        /// </summary>
        private byte[] PrinterSafeQuery(byte[] cmdData)
        {
            try
            {
                return _satoPrinter.Query(cmdData);
            }
            catch (Exception ex)
            {
                _logger.LogMessage($"[{_printerSettings.Name}] Error in PrinterSafeQuery", ErrorLevel.Warning, ex);
            }
            return new byte[] { };
        }

        /// <summary>
        /// Makes sure the connection protocol lines up with what is expected
        /// </summary>
        /// <param name="forceReset"></param>
        /// <returns>
        /// True if successful. False if sending/getting failed.
        /// This DOES NOT include failure if the protocol is incorrect, that is what it ensures
        /// </returns>
        private bool EnsureCorrectCommsProtocol(bool forceReset = false)
        {
            try
            {
                // Only USB and NetworkTCPIP are ever set by ConfigureConnection, so the default
                // branch below is reached only for other interface values.
                if (_satoPrinter.Interface != null) //Throws error if called before interface has ben set up.
                {
                    switch (_satoPrinter.Interface)
                    {
                        case Printer.InterfaceType.NetworkTCPIP:
                            {
                                // Runs only when forced or when the cached protocol is not LAN.
                                // After one successful check later polls skip this block, so the
                                // printer is queried again only after the cache is reset to
                                // unknown.
                                if (forceReset || _currentProtocol != LAN_PROTOCOL)
                                {
                                    bool isCorrect = false;

                                    if (!forceReset)
                                    {
                                        _logger.LogMessage($"[{_printerSettings.Name}] Checking comms Protocol");
                                        // Read request for the IL section's PROTOCOL setting,
                                        // framed with the same control-character prefix that
                                        // SetPrinterSetting uses.
                                        var lanProtocol = PrinterSafeQuery(Utils.StringToByteArray("\x2\x12" + $"PB,IL,PROTOCOL" + "\x4\x3"));
                                        _logger.LogMessage($"[{_printerSettings.Name}] Protocol response: {Encoding.ASCII.GetString(lanProtocol)}");

                                        var lanSetting = ToPrinterSettingResponse(lanProtocol);
                                        // Correct for LAN means the IL section reports PROTOCOL
                                        // with the value "1"; a missing section or key also counts
                                        // as not correct.
                                        isCorrect = HasSetting(lanSetting, "IL", "PROTOCOL", "1");

                                        if (isCorrect)
                                        {
                                            _currentProtocol = LAN_PROTOCOL;
                                        }
                                    }

                                    //Set to lan protocol if force or not correct
                                    if (forceReset || !isCorrect)
                                    {
                                        // The cache becomes LAN only when the printer accepts the
                                        // write; a rejected write leaves it unknown, so the method
                                        // returns false and the next poll tries again.
                                        if (SetPrinterSetting("IL", "PROTOCOL", "1"))
                                        {
                                            _currentProtocol = LAN_PROTOCOL;
                                        }
                                        else
                                        {
                                            _currentProtocol = UNKNOWN_PROTOCOL;
                                        }
                                    }


                                    //Disable USB protocol
                                    if (!forceReset)
                                    {
                                        // isCorrect is reused here for the II section, whose
                                        // PROTOCOL is expected to be "0" on a LAN printer.
                                        var usbProtocol = PrinterSafeQuery(Utils.StringToByteArray("\x2\x12" + $"PB,II,PROTOCOL" + "\x4\x3"));
                                        var usbSetting = ToPrinterSettingResponse(usbProtocol);
                                        isCorrect = HasSetting(usbSetting, "II", "PROTOCOL", "0");
                                    }

                                    //Set to usb protocol if force or not correct
                                    if (forceReset || !isCorrect)
                                    {
                                        // The outcome of this write does not change
                                        // _currentProtocol; only the IL write above decides the
                                        // return value.
                                        SetPrinterSetting("II", "PROTOCOL", "0");
                                    }
                                }
                            }
                            break;

                        case Printer.InterfaceType.USB:
                            {
                                // Same pattern as the LAN case but with a single setting: the IU
                                // section's PROTOCOL must be "0", and there is no second section
                                // to correct.
                                if (forceReset || _currentProtocol != USB_PROTOCOL)
                                {
                                    bool isCorrect = false;

                                    if (!forceReset)
                                    {
                                        _logger.LogMessage($"[{_printerSettings.Name}] Checking comms Protocol");
                                        var usbProtocol = PrinterSafeQuery(Utils.StringToByteArray("\x2\x12" + $"PB,IU,PROTOCOL" + "\x4\x3"));
                                        _logger.LogMessage($"[{_printerSettings.Name}] Protocol response: {Encoding.ASCII.GetString(usbProtocol)}");

                                        var usbSetting = ToPrinterSettingResponse(usbProtocol);
                                        isCorrect = HasSetting(usbSetting, "IU", "PROTOCOL", "0");

                                        if (isCorrect)
                                        {
                                            _currentProtocol = USB_PROTOCOL;
                                        }
                                    }

                                    //Set to usb protocol if force or not correct
                                    if (forceReset || !isCorrect)
                                    {
                                        // The cache becomes USB only when the printer accepts the
                                        // write, otherwise it is set to unknown so the next poll
                                        // repeats the check.
                                        if(SetPrinterSetting("IU", "PROTOCOL", "0"))
                                        {
                                            _currentProtocol = USB_PROTOCOL;
                                        }
                                        else
                                        {
                                            _currentProtocol = UNKNOWN_PROTOCOL;
                                        }
                                    }
                                }
                            }
                            break;

                        default:
                            // Reported as false so MonitorPrinterStatus skips the status retry;
                            // the poll then fails and counts towards recovery.
                            _logger.LogMessage($"[{_printerSettings.Name}] Cannot check comms protocol - printer interface is not configured (port unresolved); connection needs recovery", ErrorLevel.Warning);
                            return false;
                    }
                }
                else
                {
                    _logger.LogMessage($"[{_printerSettings.Name}] Cannot check comms protocol - printer interface is not configured (port unresolved); connection needs recovery", ErrorLevel.Warning);
                    return false;
                }

            }
            catch (Exception ex)
            {
                // Exceptions from SetPrinterSetting or from parsing a reply, such as a duplicate
                // section, end here and also return false.
                _logger.LogMessage($"[{_printerSettings.Name}] Error in EnsureCorrectCommsProtocol", ErrorLevel.Warning, ex);
                return false;
            }

            // True when the cache holds LAN or USB after the checks; a forced reset whose write
            // was rejected leaves it unknown and returns false.
            return _currentProtocol != UNKNOWN_PROTOCOL;
        }

        /// <summary>
        /// Builds a length-prefixed write frame. Example for ("IL","PROTOCOL","1"): sectionSettings
        /// is "PROTOCOL:1\r\n", 12 characters; len is 8 + 1 + 3 = 12, where 3 covers the colon and
        /// CR LF. transmitSectionSettings is "IL,12,PROTOCOL:1\r\n", 18 characters, so the frame
        /// body becomes "PA,18,IL,12,PROTOCOL:1\r\n".
        /// </summary>
        private bool SetPrinterSetting(string sectionId, string settingName, string settingValue)
        {
            string sectionSettings = $"{settingName}:{settingValue}\r\n";

            int len = settingName.Length + settingValue.Length + 3;
            string transmitSectionSettings = sectionId + "," + len + "," + sectionSettings;
            int length = transmitSectionSettings.Length;

            _logger.LogMessage($"[{_printerSettings.Name}] Setting Printer Setting: {sectionId}, {settingName}, {settingValue}");
            // Sent with Query, so the method waits for the printer's reply; a null reply makes
            // GetString throw ArgumentNullException, which the caller catches.
            byte[] result = _satoPrinter.Query(Utils.StringToByteArray("\x2\x12" + "PA," + length + "," + transmitSectionSettings + "\x3"));

            string resultString = Encoding.ASCII.GetString(result);
            // Success means the whole ASCII reply is the text "6", the digit character, not byte
            // value 6; any other reply counts as rejected.
            return resultString == "6";
        }

        private bool HasSetting(Dictionary<string, Dictionary<string, string>> settingGroup, string sectionId, string settingName, string settingValue)
        {
            // Null-safe nested lookup with an exact, case-sensitive comparison of the value text.
            return settingGroup != null &&
                settingGroup.ContainsKey(sectionId) &&
                settingGroup[sectionId].ContainsKey(settingName) &&
                settingGroup[sectionId][settingName] == settingValue;
        }

        private Dictionary<string, Dictionary<string, string>> ToPrinterSettingResponse(byte[] result)
        {
            // Drops the first and last reply bytes as framing before parsing; a reply shorter than
            // two bytes gives a negative Take count, which yields an empty sequence.
            string resultString = Utils.ByteArrayToString(result.Skip(1).Take(result.Length - 2).ToArray());
            var response = new Dictionary<string, Dictionary<string, string>>();

            int numSections = 0;
            // The leading section count is parsed but does not drive the loop; parsing continues
            // until the text is used up.
            if (!int.TryParse(ReadResponseParameter(ref resultString), out numSections))
                numSections = 0;

            // Example: "1,IL,1,PROTOCOL:1\r\n" reads count "1", section "IL" and order "1", then
            // the settings block "PROTOCOL:1\r\n", giving {"IL": {"PROTOCOL": "1"}}. A section id
            // that appears twice makes Add throw ArgumentException.
            while (resultString != null && resultString.Length > 0)
            {
                string sectionID = ReadResponseParameter(ref resultString);
                // The order field is read only to move past it; its value is not kept.
                string order = ReadResponseParameter(ref resultString);

                response.Add(sectionID, GetSectionSettings(ref resultString));
            }

            return response;
        }

        private Dictionary<string, string> GetSectionSettings(ref string resultString)
        {
            // The settings block runs up to the next comma or the end of the text, so a comma ends
            // the block and the text after it is read as a new section.
            string numPairsString = ReadResponseParameter(ref resultString);
            var resDict = new Dictionary<string, string>();

            // ReadSettingPair shortens numPairsString on every pass and is only called while the
            // string is non-empty, which its first character access depends on.
            while (numPairsString.Length > 0)
            {
                string sectionSetting = ReadSettingPair(ref numPairsString);
                var keyValPair = sectionSetting.Split(':');
                // Lines without exactly one colon, including empty ones, are dropped silently; a
                // repeated key makes Add throw.
                if (keyValPair.Length == 2)
                    resDict.Add(keyValPair[0], keyValPair[1]);
            }
            return resDict;
        }

        private string ReadSettingPair(ref string resultString)
        {
            // Get section setting pairs of string. Inside a section, they are separated by Carriage Return or Linefeed character's.
            // Because, we need to trim them from end of this string also we need to trim them from the start of resultString for 
            // next section setting pair string.

            char c;
            // Built one character at a time; the loop below stops at the first CR or LF, or at the
            // end of the text.
            string settingPair = "";

            //Get first character
            c = resultString[0];

            // Read section setting pair. i.e. one line from setting group string. The string will end with CR, LF, C or R character. 
            while (c != '\r' && c != '\n')
            {
                settingPair += c.ToString();

                //Remove first character of string
                resultString = resultString.Remove(0, 1);

                // Running out of text is treated as a line end, so the last line needs no trailing
                // CR or LF.
                if (resultString.Length > 0)
                    c = resultString[0];
                else
                    c = '\r';
            }

            //Remove CR and LF from the string start. These characters make the string ended.
            while ((c == '\r' || c == '\n') && resultString.Length > 0)
            {
                //Remove first character of string
                resultString = resultString.Remove(0, 1);

                if (resultString.Length > 0)
                    c = resultString[0];
            }

            //Return section setting pair
            return settingPair;
        }

        /// <summary>
        /// Returns the text before the first comma and removes it and the comma from resultString.
        /// For "IL,1,X" it returns "IL" and leaves "1,X". Null or empty input returns "" and leaves
        /// resultString unchanged, so a null stays null.
        /// </summary>
        private string ReadResponseParameter(ref string resultString)
        {
            // Get response parameter. Response parameters are parmeters in the group string that 
            // send by printer. There are multiple paramters which are separated by comma.

            char c;
            // Two commas in a row yield an empty parameter; trailing text without a comma is
            // returned whole and leaves resultString empty.
            string parameter = "";

            if(!string.IsNullOrEmpty(resultString))
            {
                //Get first character
                c = resultString[0];

                //Read until string ends or comma character appeared
                while (c != ',')
                {
                    parameter += c.ToString();

                    //Remove first character of string
                    resultString = resultString.Remove(0, 1);

                    if (resultString.Length > 0)
                        c = resultString[0];
                    else
                        c = ',';
                }

                //Remove first character comma character
                if (c == ',' && resultString.Length > 0)
                    resultString = resultString.Remove(0, 1);
            }

            //Return parameter
            return parameter;
        }

        /// <summary>
        /// Publishes a new PrinterStatus only when the code differs from the last one, so a
        /// repeated code has no effect until _printerStatusByte is cleared. Codes '0' and '2' map
        /// to Offline, '1', '3' and '4' to Online, and each listed letter to a specific state.
        /// Every unlisted code, including 'h', 'p', 'q', '5' to '7' and all punctuation codes,
        /// becomes Offline_Error with Unknown_Error.
        /// </summary>
        private void UpdateStatus(char newStatus)
        {
            //Check to see if the status has changed
            if (newStatus != _printerStatusByte)
            {
                //Keep last printer status
                TorrimexPrinterStatus pns_old = PrinterStatus;
                    
                // Stored before the switch, so even the default branch counts as seen and is not
                // republished on the next identical reading.
                _printerStatusByte = newStatus;

                switch (_printerStatusByte)
                {
                    //Waiting For Data, No Errors (0)
                    case '0':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Offline, TorrimexPrinterFunctionalStatus.No_Errors);
                        break;

                    //Waiting For Data, No Errors (A)
                    case 'A':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Online_Waiting_For_Data, TorrimexPrinterFunctionalStatus.No_Errors);
                        break;

                    //Printing, Data, No Errors (G)
                    case 'G':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Online_Printing, TorrimexPrinterFunctionalStatus.No_Errors);
                        break;

                    //Waiting To Dispense Label, Data, No Errors (M)
                    case 'M':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Online_Waiting_To_Dispense_Label, TorrimexPrinterFunctionalStatus.No_Errors);
                        break;

                    //Compiling_Print_Job, Data, No Errors (S)
                    case 'S':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Online_Compiling_Print_Job, TorrimexPrinterFunctionalStatus.No_Errors);
                        break;

                    //Waiting For Data, Ribbon Near End (1)
                    case '1':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Online, TorrimexPrinterFunctionalStatus.Ribbon_Near_End);
                        break;

                    //Waiting For Data, Ribbon Near End (B)
                    case 'B':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Online_Waiting_For_Data, TorrimexPrinterFunctionalStatus.Ribbon_Near_End);
                        break;

                    //Printing, Data, Ribbon Near End (H)
                    case 'H':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Online_Printing, TorrimexPrinterFunctionalStatus.Ribbon_Near_End);
                        break;

                    //Waiting to Dispense Label, Data, Ribbon Near End (N)
                    case 'N':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Online_Waiting_To_Dispense_Label, TorrimexPrinterFunctionalStatus.Ribbon_Near_End);
                        break;

                    //Compiling_Print_Job, Data, Ribbon Near End (T)
                    case 'T':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Online_Compiling_Print_Job, TorrimexPrinterFunctionalStatus.Ribbon_Near_End);
                        break;

                    //Waiting For Data, Buffer Near Full (2)
                    case '2':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Offline, TorrimexPrinterFunctionalStatus.Buffer_Near_Full);
                        break;

                    //Waiting For Data, Buffer Near Full (C)
                    case 'C':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Online_Waiting_For_Data, TorrimexPrinterFunctionalStatus.Buffer_Near_Full);
                        break;

                    //Printing, Data, Buffer Near Full (I)
                    case 'I':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Online_Printing, TorrimexPrinterFunctionalStatus.Buffer_Near_Full);
                        break;

                    //Waiting to Dispense Label, Data, Buffer Near Full (O)
                    case 'O':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Online_Waiting_To_Dispense_Label, TorrimexPrinterFunctionalStatus.Buffer_Near_Full);
                        break;

                    //Compiling_Print_Job, Data, Buffer Near Full (U)
                    case 'U':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Online_Compiling_Print_Job, TorrimexPrinterFunctionalStatus.Buffer_Near_Full);
                        break;

                    //Waiting For Data, Ribbon Near End, Buffer Near Full (3)
                    case '3':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Online, TorrimexPrinterFunctionalStatus.Ribbon_Near_End_And_Buffer_Near_Full);
                        break;

                    //Waiting For Data, Ribbon Near End, Buffer Near Full (D)
                    case 'D':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Online_Waiting_For_Data, TorrimexPrinterFunctionalStatus.Ribbon_Near_End_And_Buffer_Near_Full);
                        break;

                    //Printing, Data, Ribbon Near End, Buffer Near Full (J)
                    case 'J':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Online_Printing, TorrimexPrinterFunctionalStatus.Ribbon_Near_End_And_Buffer_Near_Full);
                        break;

                    //Waiting to Dispense Label, Data, Ribbon Near End, Buffer Near Full (P)
                    case 'P':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Online_Waiting_To_Dispense_Label, TorrimexPrinterFunctionalStatus.Ribbon_Near_End_And_Buffer_Near_Full);
                        break;

                    //Compiling_Print_Job, Pause, Data, Ribbon Near End, Buffer Near Full (V)
                    case 'V':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Online_Compiling_Print_Job, TorrimexPrinterFunctionalStatus.Ribbon_Near_End_And_Buffer_Near_Full);
                        break;

                    //Online, Print Stop, (4)
                    case '4':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Online, TorrimexPrinterFunctionalStatus.Print_Stop_No_Error);
                        break;

                    //Waiting For Data, Print Stop, No Error (E)
                    case 'E':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Online_Waiting_For_Data, TorrimexPrinterFunctionalStatus.Print_Stop_No_Error);
                        break;

                    //Printing, No Error, Pause (K)
                    case 'K':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Online_Printing, TorrimexPrinterFunctionalStatus.Print_Stop_No_Error);
                        break;

                    //Waiting to Dispense Label, Pause, No Error (Q)
                    case 'Q':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Online_Waiting_To_Dispense_Label, TorrimexPrinterFunctionalStatus.Print_Stop_No_Error);
                        break;

                    //Compiling Print, Pause, No Error (W)
                    case 'W':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Online_Compiling_Print_Job, TorrimexPrinterFunctionalStatus.Print_Stop_No_Error);
                        break;

                    //Waiting For Data, Receive_Buffer_Full (a)
                    case 'a':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Offline_Error, TorrimexPrinterFunctionalStatus.Receive_Buffer_Full);
                        break;

                    //Head Open (b)
                    case 'b':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Offline_Error, TorrimexPrinterFunctionalStatus.Head_Open);
                        break;

                    //Paper End (c)
                    case 'c':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Offline_Error, TorrimexPrinterFunctionalStatus.Paper_End);
                        break;

                    //Ribbon End (d)
                    case 'd':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Offline_Error, TorrimexPrinterFunctionalStatus.Ribbon_End);
                        break;

                    //Media Error (e)
                    case 'e':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Offline_Error, TorrimexPrinterFunctionalStatus.Media_Error);
                        break;

                    //Sensor Error (f)
                    case 'f':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Offline_Error, TorrimexPrinterFunctionalStatus.Sensor_Error);
                        break;

                    //Head Error (g)
                    case 'g':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Offline_Error, TorrimexPrinterFunctionalStatus.Head_Error);
                        break;

                    //Memory CardError (i)
                    case 'i':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Offline_Error, TorrimexPrinterFunctionalStatus.Memory_Card_Error);
                        break;

                    //Cutter Error(j)
                    case 'j':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Offline_Error, TorrimexPrinterFunctionalStatus.Cutter_Error);
                        break;

                    //Other Error (k)
                    case 'k':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Offline_Error, TorrimexPrinterFunctionalStatus.Other_Error);
                        break;

                    //Rfid Tag Error(o)
                    case 'o':
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Offline_Error, TorrimexPrinterFunctionalStatus.Rfid_Tag_Error);
                        break;

                    //Unknown Error
                    default:
                        // Offline_Error here also blocks the success rule in MonitorPrinterStatus,
                        // so a pending job is not reported as printed while the printer shows an
                        // unlisted code.
                        PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Offline_Error, TorrimexPrinterFunctionalStatus.Unknown_Error);
                        break;
                }
            }
        }

        /// <summary>
        /// Sends the job under the lock, records it as pending only after Send returns, then waits
        /// 100 ms and logs one status reading. It returns true exactly when Send succeeded; a
        /// throwing Send leaves the job unrecorded and returns false.
        /// </summary>
        protected override async Task<bool> SendPrintJob(string format, TorrimexPrintJobNamePair jobNamePair)
        {
            // Awaited rather than blocking, but the lock stays held across the delay and status
            // read below, so polls and other printers wait about 100 ms longer.
            await _printerLock.WaitAsync();
            _logger.LogMessage($"[{_printerSettings.Name}] Get Lock", ErrorLevel.Debug);
            bool result = false;
            try
            {
                _logger.LogMessage($"[{_printerSettings.Name}] Start send");
                _satoPrinter.Send(Utils.StringToByteArray(format));
                _logger.LogMessage($"[{_printerSettings.Name}] End send");
                // Setting this is what lets MonitorPrinterStatus match later status replies to the
                // job; it replaces any earlier job still pending, whose outcome ClearPendingJob
                // then no longer reports.
                _currentJobNamePair = jobNamePair;
                result = true;

                await Task.Delay(100);

                // Only for the log: GetSatoPrinterStatusInternal handles its own errors, so a bad
                // reply here cannot change the result.
                var ps = GetSatoPrinterStatusInternal();
                _logger.LogMessage($"[{_printerSettings.Name}] Printer status: {ps?.Code} {ps?.JobName} {ps?.Buffer}");
            }
            catch (Exception ex)
            {
                _logger.LogMessage($"[{_printerSettings.Name}] Error in SendPrintJob", ErrorLevel.Warning, ex);
            }
            _logger.LogMessage($"[{_printerSettings.Name}] Release Lock", ErrorLevel.Debug);
            // Because the catch takes every Exception, this Release is reached on both paths
            // without a finally.
            _printerLock.Release();

            return result;
        }

        #endregion
    }
}
