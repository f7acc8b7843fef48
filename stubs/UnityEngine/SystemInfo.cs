// Stand-in for Unity's UnityEngine.SystemInfo: reports this machine. The setters are host/test
// hooks that override what is reported.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class SystemInfo
	{
		private static string _deviceUniqueIdentifier;
		private static int? _systemMemorySize;
		private static int? _processorCount;

		// A stable id made from the machine name: 40 hex digits.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (_deviceUniqueIdentifier == null)
				{
					byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
					_deviceUniqueIdentifier = Convert.ToHexString(hash).ToLowerInvariant();
				}
				return _deviceUniqueIdentifier;
			}
			set { _deviceUniqueIdentifier = value; }
		}

		// Megabytes of memory.
		public static int systemMemorySize
		{
			get
			{
				if (_systemMemorySize == null)
					_systemMemorySize = ReadMemorySize();
				return _systemMemorySize.Value;
			}
			set { _systemMemorySize = value; }
		}

		public static int processorCount
		{
			get { return _processorCount ?? Environment.ProcessorCount; }
			set { _processorCount = value; }
		}

		/// <summary>
		/// Always false here, whereas Unity reports whether the device has a gyroscope.
		/// </summary>
		public static bool supportsGyroscope { get; }

		private static int ReadMemorySize()
		{
			try
			{
				if (File.Exists("/proc/meminfo"))
				{
					foreach (string line in File.ReadLines("/proc/meminfo"))
					{
						if (!line.StartsWith("MemTotal:", StringComparison.Ordinal))
							continue;
						string[] parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
						long kilobytes;
						if (parts.Length >= 2 && long.TryParse(parts[1], out kilobytes))
							return (int)(kilobytes / 1024);
					}
				}
			}
			catch (IOException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
			return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
		}
	}
}
