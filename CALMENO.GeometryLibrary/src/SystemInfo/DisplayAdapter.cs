using System;
using System.Linq;
using Microsoft.Win32;
using System.Collections.Generic;

namespace CALMENO.GeometryLibrary.SystemInfo
{
	/// <summary>
	/// Holds one adapter's driver values read from a registry subkey. Each string property is null
	/// when its value has a kind the reader does not handle, and "n/a" when reading it throws.
	/// </summary>
	public class DisplayAdapter
	{
		public int DriverDateYear { get; set; }
		public int DriverDateMonth { get; set; }
		public int DriverDateDay { get; set; }
		public DateTime DriverDateDateTime { get; set; }
		public string DriverDateISO { get; set; }
		public long DriverDateFileTime { get; set; }
		public byte[] DriverDateDataBytes { get; set; }
		public long DriverDateDataLong { get; set; }
		public DateTime DriverDateDataDateTime { get; set; }
		public string DriverDate { get; set; }
		public string DriverDateData { get; set; }
		public string DriverDesc { get; set; }
		public string DriverVersion { get; set; }
		public string HardwareInformationAdapterString { get; set; }
		public string HardwareInformationBiosString { get; set; }
		public string HardwareInformationDacType { get; set; }
		public string HardwareInformationChipType { get; set; }
		public string HardwareInformationMemorySize { get; set; }
		public string HardwareInformationQwMemorySize { get; set; }
		public string OpenGLDriverName { get; set; }
		public string OpenGLDriverNameWoW { get; set; }
		public string ProviderName { get; set; }

		/// <summary>
		/// Returns false only for a null key; otherwise it fills what it can and returns true. A
		/// DriverDate whose parts do not parse throws out of here, and the detector's per-subkey
		/// catch then drops that adapter.
		/// </summary>
		internal bool GetRegistryData(RegistryKey key)
		{
			if (key == null)
				return false;
			DriverDate = GetRkValueAsString(key, "DriverDate");
			if (!string.IsNullOrEmpty(DriverDate))
			{
				// The text is read in month-day-year order, so values[0] is the month and
				// values[2] the year. DriverDateISO then reorders it as yyyy-MM-dd.
				string[] values = DriverDate.Split(new[] { '-' });
				// Any other part count leaves all the date fields at their defaults.
				if (values.Count() == 3)
				{
					DriverDateMonth = int.Parse(values[0]);
					DriverDateDay = int.Parse(values[1]);
					DriverDateYear = int.Parse(values[2]);
					DriverDateDateTime = new DateTime(DriverDateYear, DriverDateMonth, DriverDateDay);
					DriverDateISO = DriverDateDateTime.ToString("yyyy-MM-dd");
					DriverDateFileTime = DriverDateDateTime.ToFileTime();
				}
			}

			// The same value is read twice: once as spaced hex text for display, and once as raw
			// bytes for conversion.
			DriverDateData = GetRkValueAsBinary(key, "DriverDateData");
			DriverDateDataBytes = GetRkValueAsBytes(key, "DriverDateData");
			// Only an 8-byte value converts. BitConverter reads it in machine byte order as a
			// FILETIME count of 100 ns ticks since 1601, and FromFileTime returns it as local
			// time.
			if (DriverDateDataBytes != null && DriverDateDataBytes.Count() == 8)
			{
				DriverDateDataLong = BitConverter.ToInt64(DriverDateDataBytes, 0);
				DriverDateDataDateTime = DateTime.FromFileTime(DriverDateDataLong);
			}

			DriverDesc = GetRkValueAsString(key, "DriverDesc");
			DriverVersion = GetRkValueAsString(key, "DriverVersion");
			HardwareInformationAdapterString = GetRkValueAsString(key, "HardwareInformation.AdapterString");
			HardwareInformationBiosString = GetRkValueAsString(key, "HardwareInformation.BiosString");
			HardwareInformationDacType = GetRkValueAsString(key, "HardwareInformation.DacType");
			HardwareInformationChipType = GetRkValueAsString(key, "HardwareInformation.ChipType");
			// Memory sizes may be stored as DWORD, QWORD or binary, so they go through the numeric
			// formatter rather than the string one.
			HardwareInformationMemorySize = GetRkValueAsNumber(key, "HardwareInformation.MemorySize");
			HardwareInformationQwMemorySize = GetRkValueAsNumber(key, "HardwareInformation.qwMemorySize");
			OpenGLDriverName = GetRkValueAsString(key, "OpenGLDriverName");
			OpenGLDriverNameWoW = GetRkValueAsString(key, "OpenGLDriverNameWoW");
			ProviderName = GetRkValueAsString(key, "ProviderName");

			return true;
		}
		/// <summary>
		/// Retrieves the supplied RegistryKey's value as an array of Bytes
		/// </summary>
		/// <param name="key">The RegistryKey to work on</param>
		/// <param name="name">The RegistryKey value name</param>
		/// <returns>The value's bytes, or null if it is not binary or fails</returns>
		private byte[] GetRkValueAsBytes(RegistryKey key, string name)
		{
			// A missing value makes GetValueKind throw, so this returns null for it.
			try
			{
				RegistryValueKind rkind = key.GetValueKind(name);
				object rkval = key.GetValue(name);

				if (rkind == RegistryValueKind.Binary)
					return (byte[])rkval;
			}
			catch
			{
			}

			return null;
		}

		/// <summary>
		/// Retrieves the supplied RegistryKey's value as an array of bytes as hex
		/// </summary>
		/// <param name="key">The RegistryKey to work on</param>
		/// <param name="name">The RegistryKey value name</param>
		/// <returns>A string containing hexidecimal bytes, null if the value is not binary, or "n/a" if fails</returns>
		private string GetRkValueAsBinary(RegistryKey key, string name)
		{
			try
			{
				RegistryValueKind rkind = key.GetValueKind(name);
				object rkval = key.GetValue(name);
				string rvals = "";

				if (rkind == RegistryValueKind.Binary)
				{
					byte[] bytes = (byte[])rkval;
					for (int j = 0; j < bytes.Length; j++)
					{
						if (j > 0)
							rvals = rvals + " ";
						// Each byte becomes two lowercase hex digits separated by single spaces,
						// e.g. {0x0A, 0xFF} gives "0a ff".
						rvals = rvals + string.Format("{0:x2}", bytes[j]);
					}
					return rvals;
				}

			}
			catch
			{
				return "n/a";
			}

			return null;
		}

		/// <summary>
		/// Retrieves a supplied RegistryKey's value as a printable string
		/// </summary>
		/// <param name="key">The RegistryKey to work on</param>
		/// <param name="name">The RegistryKey value name</param>
		/// <returns>A string containing the formatted value, null for an unsupported kind, or "n/a" upon error</returns>
		private string GetRkValueAsNumber(RegistryKey key, string name)
		{
			try
			{
				RegistryValueKind rkind = key.GetValueKind(name);
				object rkval = key.GetValue(name);
				string rvals = "";

				switch (rkind)
				{
					case RegistryValueKind.Binary:
						byte[] bytes = (byte[])rkval;
						for (int j = 0; j < bytes.Length; j++)
						{
							if (j > 0) rvals = rvals + " ";
							rvals = rvals + string.Format("{0:x2}", bytes[j]);
						}
						return rvals;
					case RegistryValueKind.DWord:
						// A DWORD comes back as a signed int. Casting through int to uint keeps
						// large values positive, e.g. -1 prints "0xffffffff (4294967295)".
						uint rvalduint = (uint)(int)rkval;
						return string.Format("0x{0:x8} ({1})", rkval, rvalduint);
					case RegistryValueKind.QWord:
						// A QWORD goes the same way through long to ulong. x8 pads to at least 8
						// digits, and wider values print in full.
						ulong rvaluqword = (ulong)(long)rkval;
						return string.Format("0x{0:x8} ({1})", rkval, rvaluqword);
				}

			}
			catch
			{
				return "n/a";
			}

			return null;
		}

		/// <summary>
		/// Retrieves the supplied RegistryKey's value as a printable string
		/// </summary>
		/// <param name="key">The RegistryKey to work on</param>
		/// <param name="name">The RegistryKey value name</param>
		/// <returns>A string containing the formatted value, null for an unsupported kind, or "n/a" upon error</returns>
		private string GetRkValueAsString(RegistryKey key, string name)
		{
			try
			{
				RegistryValueKind rkind = key.GetValueKind(name);
				object rkval = key.GetValue(name);
				string rvals = "";

				switch (rkind)
				{
					case RegistryValueKind.Binary:
						byte[] bytes = (byte[])rkval;
						foreach (var b in bytes)
						{
							// Zero bytes are dropped and every other byte becomes one char, e.g.
							// {0x41, 0, 0x42, 0} gives "AB".
							if (b == 0) continue;
							rvals += (char)b;
						}
						return rvals;
					case RegistryValueKind.MultiString:
						string[] vals = (string[])rkval;
						for (int j = 0; j < vals.Length; j++)
						{
							// The parts of a multi-string are joined with ", ".
							if (j > 0)
								rvals = rvals + ", ";
							rvals = rvals + vals[j];
						}
						return rvals;
					case RegistryValueKind.String:
						return (string)rkval;
				}
			}

			catch
			{
				return "n/a";
			}

			return null;
		}
	}

	/// <summary>
	/// Collects adapters keyed by the name of their registry subkey.
	/// </summary>
	public sealed class DisplayAdaptersDetector
	{
		internal const string RegistryKeyName = @"SYSTEM\CurrentControlSet\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}";

		public Dictionary<string, DisplayAdapter> DisplayAdapters = new Dictionary<string, DisplayAdapter>();

		public bool LoadRegistryData()
		{
			try
			{
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryKeyName))
				{
					if (key != null)
					{
						object class_ntname = key.GetValue("Class");
						// The key must report its Class as "Display"; any other class returns
						// false before anything is read.
						if (class_ntname as string != "Display") return false;

						string[] skNames = key.GetSubKeyNames();

						foreach (string skName in skNames)
						{
							// A failure on one subkey skips only that adapter, and the rest are
							// still read.
							try
							{
								using (RegistryKey skKey = key.OpenSubKey(skName))
								{
									// Only subkeys that carry a DriverDesc value are treated as
									// adapters.
									if (skKey != null && skKey.GetValue("DriverDesc") != null)
									{
										DisplayAdapter da = new DisplayAdapter();
										if (da.GetRegistryData(skKey))
										{
											DisplayAdapters.Add(skName, da);
										}
									}
								}
							}
							catch
							{
							}
						}
					}
					else
						return false;
				}

				// Returns true even when no subkey yields an adapter.
				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
