/*
 * Builds a text snapshot of the machine's processors, memory modules and video controllers from
 * WMI and keeps it in a file under the user's application-data folder. A static constructor runs
 * one WMI search per WmiClass name and caches the results, and three formatter methods read from
 * that cache. hardWareRecord joins their output and compares it with the stored file, reporting
 * whether the file had to be written.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.IO;
using System.Text;

namespace DraviVex
{
	public class HardWareRecord
	{
		public static string logPath;
		/// <summary>
		/// Keyed by WmiClass member names, so readers must look up with WmiClass.X.ToString().
		/// </summary>
		private static Dictionary<string, ManagementObjectCollection> managementCollections;
		/// <summary>
		/// Runs once, before first use, and queries every enum member; each searcher's query is a
		/// table string followed by the enum name.
		/// </summary>
		static HardWareRecord()
		{
			HardWareRecord.managementCollections = new Dictionary<string, ManagementObjectCollection>();
			string[] names = Enum.GetNames(typeof(HardWareRecord.WmiClass));
			foreach (string text in names)
			{
				HardWareRecord.managementCollections.Add(text, new ManagementObjectSearcher(StringTable.Get(1018) + text).Get());
			}
		}
		public static string Cpuinfo()
		{
			StringBuilder stringBuilder = new StringBuilder();
			ManagementObjectCollection managementObjectCollection = HardWareRecord.managementCollections[HardWareRecord.WmiClass.Win32_Processor.ToString()];
			foreach (ManagementObject managementObject in managementObjectCollection)
			{
				stringBuilder.Append(StringTable.Get(1050) + managementObject[StringTable.Get(1060)] + StringTable.Get(1088));
				stringBuilder.Append(StringTable.Get(1094) + managementObject[StringTable.Get(1108)] + StringTable.Get(1088));
				stringBuilder.Append(StringTable.Get(1120) + managementObject[StringTable.Get(1134)] + StringTable.Get(1088));
			}
			return stringBuilder.ToString();
		}
		public static string MemoryInfo()
		{
			StringBuilder stringBuilder = new StringBuilder();
			long num = 0L;
			ManagementObjectCollection managementObjectCollection = HardWareRecord.managementCollections[HardWareRecord.WmiClass.Win32_PhysicalMemory.ToString()];
			int num2 = 1;
			foreach (ManagementObject managementObject in managementObjectCollection)
			{
				stringBuilder.Append(StringTable.Get(1164) + num2 + StringTable.Get(1172) + managementObject[StringTable.Get(1182)] + StringTable.Get(1088));
				// Values are summed across all modules before conversion.
				num += Convert.ToInt64(managementObject[StringTable.Get(1226)]);
				num2++;
			}
			stringBuilder.Append(StringTable.Get(1246));
			// Integer division by 1024 twice, so 8589934592 becomes 8192 and remainders are
			// dropped.
			stringBuilder.Append(num / 1024L / 1024L + StringTable.Get(1262));
			return stringBuilder.ToString();
		}
		public static string VideocardInfo()
		{
			long num = 0L;
			StringBuilder stringBuilder = new StringBuilder();
			ManagementObjectCollection managementObjectCollection = HardWareRecord.managementCollections[HardWareRecord.WmiClass.Win32_VideoController.ToString()];
			foreach (ManagementObject managementObject in managementObjectCollection)
			{
				// Reassigned per controller, so each appended line shows only that controller's
				// value.
				num = Convert.ToInt64(managementObject[StringTable.Get(1272)]);
				stringBuilder.Append(StringTable.Get(1050) + managementObject[StringTable.Get(1108)] + StringTable.Get(1088));
				stringBuilder.Append(StringTable.Get(1296) + num / 1024L / 1024L + StringTable.Get(1262));
			}
			return stringBuilder.ToString();
		}
		/// <summary>
		/// Returns true when the file was created or its content differed and was overwritten, and
		/// false when it already matched. Also sets logPath as a side effect.
		/// </summary>
		public static bool hardWareRecord()
		{
			bool result;
			string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			string text = appDataPath + StringTable.Get(1310);
			DirectoryInfo directoryInfo = new DirectoryInfo(text);
			if (!directoryInfo.Exists)
			{
				directoryInfo.Create();
			}
			HardWareRecord.logPath = text;
			string text2 = StringTable.Get(1342);
			string text3 = Path.Combine(HardWareRecord.logPath, text2);
			string text4 = HardWareRecord.Cpuinfo();
			string text5 = HardWareRecord.MemoryInfo();
			string text6 = HardWareRecord.VideocardInfo();
			string text7 = string.Empty;
			// Section order must stay fixed, since the comparison below is on the exact joined
			// text.
			text7 = text4 + text5 + text6;
			if (File.Exists(text3))
			{
				StreamReader streamReader = new StreamReader(text3);
				string value = streamReader.ReadToEnd();
				streamReader.Close();
				// Exact string comparison, so any change in WMI output or formatting counts as a
				// difference.
				if (value != text7)
				{
					StreamWriter streamWriter = new StreamWriter(text3, false);
					streamWriter.Write(text7);
					streamWriter.Close();
					result = true;
				}
				else
				{
					result = false;
				}
			}
			else
			{
				// Disposing the handle from File.Create releases the file before the StreamWriter
				// opens it.
				File.Create(text3).Dispose();
				StreamWriter streamWriter2 = new StreamWriter(text3, false);
				streamWriter2.Write(text7);
				streamWriter2.Close();
				result = true;
			}
			return result;
		}
		internal enum WmiClass
		{
			Win32_Processor,
			Win32_PerfFormattedData_PerfOS_Memory,
			Win32_PhysicalMemory,
			Win32_NetworkAdapterConfiguration,
			Win32_LogicalDisk,
			Win32_VideoController
		}
	}
}
