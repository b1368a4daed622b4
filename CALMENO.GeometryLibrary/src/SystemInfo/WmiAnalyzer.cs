/*
 * Queries WMI for five hardware classes and keeps each result as a list of dictionaries, one per
 * returned instance, mapping every property name to its raw value. GetWmiObjects fills all five
 * properties, which stay null until it is called.
 */
using System.Collections.Generic;
using System.Management;

namespace CALMENO.GeometryLibrary.SystemInfo
{
	public class WmiAnalyzer
	{
		public List<Dictionary<string, object>> BaseBoard { get; private set; }
		public List<Dictionary<string, object>> BIOS { get; private set; }
		public List<Dictionary<string, object>> PhysicalMemory { get; private set; }
		public List<Dictionary<string, object>> Processor { get; private set; }
		public List<Dictionary<string, object>> VideoController { get; private set; }

		private List<Dictionary<string, object>> GetWmiProperties(string wmiClassName)
		{
			ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM " + wmiClassName);
			if (searcher == null)
				return null;

			List<Dictionary<string, object>> results = new List<Dictionary<string, object>>();

			// Each instance the query returns becomes one dictionary, added in the order the
			// searcher enumerates them.
			foreach (ManagementBaseObject info in searcher.Get())
			{
				Dictionary<string, object> result = new Dictionary<string, object>();

				foreach (PropertyData pData in info.Properties)
				{
					result.Add(pData.Name, pData.Value);
				}

				results.Add(result);
			}

			return results;
		}

		public void GetWmiObjects()
		{
			// The queries run one after another; if one throws, the properties before it keep
			// their new lists and the ones after it are not assigned.
			BaseBoard = GetWmiProperties("Win32_BaseBoard");
			BIOS = GetWmiProperties("Win32_BIOS");
			PhysicalMemory = GetWmiProperties("Win32_PhysicalMemory");
			Processor = GetWmiProperties("Win32_Processor");
			VideoController = GetWmiProperties("Win32_VideoController");
		}
	}
}
