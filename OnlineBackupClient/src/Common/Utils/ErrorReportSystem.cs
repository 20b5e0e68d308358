/*
 * Builds one plain-text error report from an exception, with the machine's state around it.
 * RetrieveErrorReport is the only public entry point and calls the private section builders in a
 * fixed order. Each builder returns its own text, and the caller adds the dashed separators
 * between sections. Most builders read WMI classes or the process list inside a catch-all block,
 * so a failure only cuts that section short and never stops the report. Sections that apply only
 * to the NT family check Win32Helper.IsWinNTFamily first and skip their WMI queries on other
 * systems.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;
using System.Windows.Forms;
using GarneVio.Client.Shared.IO;
using GarneVio.Client.Shared.SystemCore.Enums;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Client.Shared.Text;

namespace GarneVio.Client.Common.Utils
{
    /// <summary>
    /// Holds no state: every member is static, so reports can be built from any thread without
    /// setup or call order.
    /// </summary>
    public class ErrorReportSystem
    {
        /// <summary>
        /// Maps the detected OSVersion to a display name and adds the service pack lines. Any
        /// version not listed falls to "Unknown OS". Only GetOperationSystemInfo uses it, so it
        /// appears only in the full-configuration branch of the report.
        /// </summary>
        private static string GetOSName()
        {
            string message = string.Empty;

            OSVersion ver = Win32Helper.GetOSVersion();

            message += "\tOS Name: ";

            switch (ver)
            {
                case OSVersion.Win95:
                    message += "Microsoft Windows 95 \r\n";
                    break;

                case OSVersion.Win98:
                    message += "Microsoft Windows 98 \r\n";
                    break;

                case OSVersion.WinMe:
                    message += "Microsoft Windows Millennium \r\n";
                    break;

                case OSVersion.WinNT:
                    message += "Microsoft Windows NT \r\n";
                    break;

                case OSVersion.Win2000:
                    message += "Microsoft Windows 2000 \r\n";
                    break;

                case OSVersion.WinXP:
                    message += "Microsoft Windows XP \r\n";
                    break;

                case OSVersion.Win2008:
                    message += "Microsoft Windows Vista \r\n";
                    break;
                default:
                    message += "Unknown OS \r\n";
                    break;
            }

            // Adds nothing on systems outside the NT family, because GetServicePacks returns an
            // empty string there.
            message += GetServicePacks();

            return message;
        }

        /// <summary>
        /// Gives a single OS line from Win32Helper.GetOsName instead of the switch above.
        /// RetrieveErrorReport uses it when the version is WinNT, in place of the whole system
        /// configuration.
        /// </summary>
        private static string GetOSNameLine()
        {
            string message = string.Empty;

            message += MessageFormat.DoFormat("OS Name: {0}\r\n",
                                              Win32Helper.GetOsName());

            return message;
        }

        /// <summary>
        /// Gives one tab-indented "Service Pack N" line for each Win32_OperatingSystem instance, or
        /// an empty string outside the NT family.
        /// </summary>
        private static string GetServicePacks()
        {
            string message = string.Empty;

            if (!Win32Helper.IsWinNTFamily())
                return message;

            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");

                string servicePacks = string.Empty;

                // Lines build up in a local string and reach message only after the loop ends. If
                // any instance throws, for example when ServicePackMajorVersion is null and
                // ToString fails, the catch drops every service pack line and the method returns
                // empty.
                foreach (ManagementObject operatingSystem in searcher.Get())
                {
                    servicePacks += MessageFormat.DoFormat("\tService Pack {0}\r\n", operatingSystem["ServicePackMajorVersion"].ToString());
                }

                message += servicePacks;
            }
            catch
            {
            }

            return message;
        }

        /// <summary>
        /// Lists each running process, numbered from 1, with name, priority label, memory figures
        /// on the NT family, and whether it is responding. If reading any process throws, the catch
        /// ends the list there. Processes already written stay in the text, so the result can be
        /// partial but never empty of the header.
        /// </summary>
        private static string GetProcesses()
        {
            string message = "System Processes: \r\n";

            try
            {
                int index = 1;

                string priority;
                int basePriority;
                foreach (Process process in Process.GetProcesses())
                {
                    message += "Process #" + index + "\r\n";
                    message += "\t ProcessName: " + process.ProcessName + "\r\n";

                    basePriority = process.BasePriority;

                    // Only the four base priority values listed here get a label. Every other
                    // value shows as "Unknown". For example, a base priority of 8 shows as
                    // "Normal" and 6 shows as "Unknown".
                    switch (basePriority)
                    {
                        case 4:
                            priority = "Idle";
                            break;

                        case 8:
                            priority = "Normal";
                            break;

                        case 13:
                            priority = "High";
                            break;

                        case 24:
                            priority = "RealTime";
                            break;
                        default:
                            priority = "Unknown";
                            break;
                    }

                    message += "\t Priority: " + priority + " \r\n";
                    // Working set and virtual memory size are added only on the NT family. Other
                    // systems show just name, priority and responding.
                    if (Win32Helper.IsWinNTFamily())
                    {
                        message += "\t Physical memory usage: " + process.WorkingSet + "\r\n";
                        message += "\t Virtual memory usage: " + process.VirtualMemorySize + "\r\n";
                    }
                    message += "\t Responding: " + process.Responding + "\r\n";

                    message += "\r\n";
                    ++index;
                }
            }
            catch
            {
            }

            return message;
        }

        /// <summary>
        /// Appends the raw text of four settings files in a fixed order: logs, schedule, service
        /// settings, client settings. Each file name label is written before its file is read. If
        /// one read throws, the label is already in the text, the rest of the files are skipped,
        /// and what came earlier is kept.
        /// </summary>
        private static string GetSettings()
        {
            string message = string.Empty;

            try
            {
                message += string.Format("Content of <{0}> file: \r\n", "Logs.xml");
                message += Win32Helper.LoadStringFromFile(FilePathProvider.LogsFilePath) + "\r\n";

                message += string.Format("Content of <{0}> file: \r\n", "Schedule.xml");
                message += Win32Helper.LoadStringFromFile(FilePathProvider.SchedulerFilePath) + "\r\n";

                message += string.Format("Content of <{0}> file: \r\n", "ServiceSettings.xml");
                message += Win32Helper.LoadStringFromFile(FilePathProvider.ServiceSettingsFilePath) + "\r\n";

                message += string.Format("Content of <{0}> file: \r\n", "ClientSettings.xml");
                message += Win32Helper.LoadStringFromFile(FilePathProvider.ClientSettingsFilePath) + "\r\n";
            }
            catch
            {
            }

            return message;
        }

        /// <summary>
        /// Returns a line with Application.ProductVersion, or an empty string if reading it throws.
        /// </summary>
        private static string GetVersionInfo()
        {
            string message = string.Empty;

            try
            {
                message += "GarneVio Version: " + Application.ProductVersion + "\r\n";
            }
            catch
            {
            }

            return message;
        }

        /// <summary>
        /// Lists each Win32_PhysicalMemory instance, numbered from 1, with description, capacity,
        /// type and speed. On systems outside the NT family it writes a single Unknown line instead
        /// of querying WMI.
        /// </summary>
        private static string GetMemoryInfo()
        {
            string message = "Memory: \r\n";
            message += string.Empty;

            if (Win32Helper.IsWinNTFamily())
            {
                try
                {
                    ManagementClass mgtClass = new ManagementClass("Win32_PhysicalMemory");
                    int index = 1;

                    foreach (ManagementObject mgtInstance in mgtClass.GetInstances())
                    {
                        message += MessageFormat.DoFormat("\tMemory #{0}\r\n", index);
                        message += MessageFormat.DoFormat("\t\tDescription:\t{0}\r\n", mgtInstance["Description"]);
                        message += MessageFormat.DoFormat("\t\tCapacity:\t{0} Bytes\r\n", mgtInstance["Capacity"]);

                        // The numeric MemoryType from WMI is used directly as an index into this
                        // table, which holds 21 names (indices 0 to 20).
                        string[] memoryType = new string[]{
                                                               "Unknown",
                                                               "Other",
                                                               "DRAM",
                                                               "Synchronous DRAM", 
                                                               "Cache DRAM" ,
                                                               "EDO" ,
                                                               "EDRAM",
                                                               "VRAM" ,
                                                               "SRAM" ,
                                                               "RAM" ,
                                                               "ROM" ,
                                                               "Flash" ,
                                                               "EEPROM",
                                                               "FEPROM" ,
                                                               "EPROM",
                                                               "CDRAM",
                                                               "3DRAM",
                                                               "SDRAM",
                                                               "SGRAM",
                                                               "RDRAM",
                                                               "DDR" 
                                                           };
                        
                        // Unboxes straight to ushort. A null or differently typed value throws
                        // here, and the catch ends the memory list after the modules already
                        // written.
                        ushort memType = (ushort)mgtInstance["MemoryType"];

                        // The bounds check keeps out-of-range codes from throwing. For example, a
                        // MemoryType of 2 prints "DRAM", and 21 or higher prints the Unknown line.
                        if (memType < memoryType.Length)
                        {
                            message += MessageFormat.DoFormat("\t\tMemory Type:\t{0}\r\n", memoryType[memType]);
                        }
                        else
                        {
                            message += "\t\tMemoryType:\t Unknown\r\n";
                        }

                        message += MessageFormat.DoFormat("\t\tSpeed:\t{0} nanoseconds\r\n", mgtInstance["Speed"]);
                        ++index;
                    }

                }
                catch
                {
                }
            }
            else
            {
                message += MessageFormat.DoFormat("\t\tUnknown\r\n", "Unknown");
            }

            return message;
        }

        /// <summary>
        /// Starts with the OS name and service packs from GetOSName, called outside the try block.
        /// It then adds build, time zone, memory, paging, CSD version, install date, swap and
        /// version figures for each Win32_OperatingSystem instance.
        /// </summary>
        private static string GetOperationSystemInfo()
        {
            string message = "Operation System: \r\n";
            message += GetOSName();

            try
            {
                ManagementClass mgtClass = new ManagementClass("Win32_OperatingSystem");
                foreach (ManagementObject mgtInstance in mgtClass.GetInstances())
                {
                    message += MessageFormat.DoFormat("\tBuild Number:\t{0}\r\n", mgtInstance["BuildNumber"]);
                    message += MessageFormat.DoFormat("\tCurrent Time Zone:\t{0}\r\n", mgtInstance["CurrentTimeZone"]);
                    message += MessageFormat.DoFormat("\tFree Physical Memory: \t{0} KB\r\n", mgtInstance["FreePhysicalMemory"]);
                    message += MessageFormat.DoFormat("\tFree Space In Paging Files:\t{0} KB\r\n", mgtInstance["FreeSpaceInPagingFiles"]);
                    message += MessageFormat.DoFormat("\tFree Virtual Memory:\t{0} KB\r\n", mgtInstance["FreeVirtualMemory"]);
                    message += MessageFormat.DoFormat("\tCSD Version:\t{0}\r\n", mgtInstance["CSDVersion"]);
                    // InstallDate is the only value here converted with ToString. If it is null,
                    // this line throws, and the catch keeps the lines already written for that
                    // instance but drops the lines after it.
                    message += MessageFormat.DoFormat("\tInstall Date:\t{0}\r\n", mgtInstance["InstallDate"].ToString());
                    message += MessageFormat.DoFormat("\tTotal Swap SpaceSize:\t{0} KB\r\n", mgtInstance["TotalSwapSpaceSize"]);
                    message += MessageFormat.DoFormat("\tTotal Virtual Memory Size:\t{0} KB\r\n", mgtInstance["TotalVirtualMemorySize"]);
                    message += MessageFormat.DoFormat("\tVersion:\t{0}\r\n", mgtInstance["Version"]);
                }
            }
            catch
            {
            }

            return message;
        }

        /// <summary>
        /// Lists every Win32_NetworkAdapterConfiguration instance, numbered from 1, with
        /// description and the keep-alive and TTL values exactly as WMI returns them. A failure
        /// keeps the adapters already written.
        /// </summary>
        private static string GetNetworkConnectionInfo()
        {
            string message = "Network Adapters: \r\n";

            try
            {
                ManagementClass mgtClass = new ManagementClass("Win32_NetworkAdapterConfiguration");
                int index = 1;

                foreach (ManagementObject mgtInstance in mgtClass.GetInstances())
                {
                    message += MessageFormat.DoFormat("\tAdapter #{0}\r\n", index);
                    message += MessageFormat.DoFormat("\t\tDescription:\t{0}\r\n", mgtInstance["Description"]);
                    message += MessageFormat.DoFormat("\t\tKeepAliveInterval:\t{0}\r\n", mgtInstance["KeepAliveInterval"]);
                    message += MessageFormat.DoFormat("\t\tKeepAliveTime:\t{0}\r\n", mgtInstance["KeepAliveTime"]);
                    message += MessageFormat.DoFormat("\t\tDefaultTTL:\t{0}\r\n", mgtInstance["DefaultTTL"]);
                    ++index;
                }
            }
            catch
            {
            }

            return message;
        }

        /// <summary>
        /// Writes caption, description, family, name and version for each Win32_Processor instance.
        /// The family code is turned into a name through the table below.
        /// </summary>
        private static string GetProcessorInfo()
        {
            string message = "Processor: \r\n";

            try
            {
                ManagementClass mgtClass = new ManagementClass("Win32_Processor");
                ManagementObjectCollection objects = mgtClass.GetInstances();

                foreach (ManagementObject mgtInstance in objects)
                {
                    message += MessageFormat.DoFormat("\tCaption :\t{0}\r\n", mgtInstance["Caption"]);
                    message += MessageFormat.DoFormat("\tDescription:\t{0}\r\n", mgtInstance["Description"]);
                    
                    // The raw Family value is used directly as an index into this 55-entry table.
                    // Both the number and the table entry at that index are printed.
                    string[] familyType = new string[] { 
                                                           "Other",
                                                           "Unknown",
                                                           "8086",
                                                           "80286",
                                                           "80386",
                                                           "80486",
                                                           "8087",
                                                           "80287",
                                                           "80387",
                                                           "80487",
                                                           "Pentium Family",
                                                           "Pentium Pro",
                                                           "Pentium II",
                                                           "Pentium MMX",
                                                           "Celeron",
                                                           "Pentium II Xeon",
                                                           "Pentium III",
                                                           "M1 Family",
                                                           "M2 Family",
                                                           "K5 Family",
                                                           "K6 Family",
                                                           "K6-2",
                                                           "K6-III",
                                                           "Athlon",
                                                           "Power PC Family",
                                                           "Power PC 601",
                                                           "Power PC 603",
                                                           "Power PC 603+",
                                                           "Power PC 604",
                                                           "Alpha Family",
                                                           "MIPS Family",
                                                           "SPARC Family",
                                                           "68040",
                                                           "68xxx Family",
                                                           "68000",
                                                           "68010",
                                                           "68020",
                                                           "68030",
                                                           "Hobbit Family",
                                                           "Weitek",
                                                           "PA-RISC Family",
                                                           "V30 Family",
                                                           "Pentium III Xeon",
                                                           "AS400 Family",
                                                           "IBM390 Family",
                                                           "i860",
                                                           "i960",
                                                           "SH-3",
                                                           "SH-4",
                                                           "ARM",
                                                           "StrongARM",
                                                           "6x86",
                                                           "MediaGX",
                                                           "MII",
                                                           "WinChip"
                                                       };

                    // As with MemoryType, a null or non-ushort Family value throws here and ends
                    // the processor section through the catch.
                    ushort familyIdx = (ushort)mgtInstance["Family"];

                    // Codes of 55 or higher print the Unknown family line instead of indexing past
                    // the end of the table.
                    if (familyIdx < familyType.Length)
                    {
                        message += MessageFormat.DoFormat("\tFamily:\t {0}, {1}\r\n", familyIdx, familyType[familyIdx]);
                    }
                    else
                    {
                        message += "Family:\t Unknown\r\n";
                    }

                    message += MessageFormat.DoFormat("\tName:\t{0}\r\n", mgtInstance["Name"]);
                    message += MessageFormat.DoFormat("\tVersion:\t{0}\r\n",  mgtInstance["Version"]);
                }

            }
            catch
            {
            }

            return message;
        }

        /// <summary>
        /// Joins the OS, processor, memory and network sections in that order, with blank lines
        /// between them. Each section catches its own WMI errors, so a failure in one does not
        /// remove the others.
        /// </summary>
        private static string GetSystemConfiguration()
        {
            string message = "Computer Information: \r\n";

            message += GetOperationSystemInfo();
            message += "\r\n";
            message += GetProcessorInfo();
            message += "\r\n";
            message += GetMemoryInfo();
            message += "\r\n";
            message += GetNetworkConnectionInfo();

            return message;
        }

        /// <summary>
        /// Builds the full report in this order: version, system info, the exception chain, running
        /// processes, settings files. Only the exception part has no try block. A null e therefore
        /// throws at e.GetType() instead of producing a report.
        /// </summary>
        public static string RetrieveErrorReport(Exception e)
        {
            string message = "";

            message += GetVersionInfo();

            message += "------------------------------------------------------------------------\r\n";

            // On WinNT only the single OS name line is written. Every other version gets the full
            // configuration with processor, memory and network details.
            if (Win32Helper.GetOSVersion() != OSVersion.WinNT)
            {
                message += GetSystemConfiguration();
                message += "------------------------------------------------------------------------\r\n";
            }
            else
            {
                message += GetOSNameLine();
                message += "------------------------------------------------------------------------\r\n";
            }
            
            message += string.Format("{0}: {1}\n", e.GetType(), e.Message);
            message += "Stack Trace: \r\n" + e.StackTrace + "\r\n";

            // Walks the InnerException chain from outermost to innermost and adds each type,
            // message and stack trace. The loop ends at the first null inner exception, so an
            // exception with no inner one adds nothing here.
            for (Exception ex = e.InnerException; ex != null; ex = ex.InnerException)
            {
                message += string.Format("Inner Exception {0}: {1}\n", ex.GetType(), ex.Message);
                message += "Stack Trace: \r\n" + ex.StackTrace + "\r\n";
            }

            message += "------------------------------------------------------------------------\r\n";
            // The process list and settings files come after the exception text, so the exception
            // details stay near the top of the report even when the later sections are long.
            message += GetProcesses();

            message += "------------------------------------------------------------------------\r\n";
            message += GetSettings();

            return message;
        }
    }
}
