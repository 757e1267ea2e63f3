using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Microsoft.Win32;

namespace FTLib.OS
{
	/// <summary>
	/// The processor clock speed in Hz as the system reports it; Win.ApplicationProcessorSpeed and
	/// ApplicationProcessorSpeedInverse cap it at 3.5 GHz.
	/// </summary>
	public static class PROCESSOR
	{
		/// <summary>
		/// The nominal clock of the first processor: the "~MHz" value Windows keeps under
		/// HARDWARE\DESCRIPTION\System\CentralProcessor\0, else the first "cpu MHz" line of
		/// /proc/cpuinfo; 0 when neither is there.
		/// </summary>
		public static long GetProcessorSpeedCpuid()
		{
			try
			{
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0"))
				{
					object mhz = key?.GetValue("~MHz");
					if (mhz != null)
						return Convert.ToInt64(mhz) * 1000000L;
				}
				if (File.Exists("/proc/cpuinfo"))
				{
					foreach (string line in File.ReadAllLines("/proc/cpuinfo"))
					{
						if (line.StartsWith("cpu MHz"))
							return (long)(double.Parse(line.Substring(line.IndexOf(':') + 1).Trim(), CultureInfo.InvariantCulture) * 1000000.0);
					}
				}
			}
			catch
			{
			}
			return 0;
		}

		/// <summary>
		/// The current clock as the performance counter "Processor Information / Processor
		/// Frequency" (MHz) gives it; where that counter does not exist, the nominal clock of
		/// GetProcessorSpeedCpuid.
		/// </summary>
		public static long GetProcessorSpeedPerfCounter()
		{
			try
			{
				using (var counter = new PerformanceCounter("Processor Information", "Processor Frequency", "_Total", true))
				{
					long mhz = (long)counter.NextValue();
					if (mhz > 0)
						return mhz * 1000000L;
				}
			}
			catch
			{
			}
			return GetProcessorSpeedCpuid();
		}
	}
}
