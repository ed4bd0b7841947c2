// STAND-IN for WMI (System.Management). Mono's throws NotImplementedException and this machine
// has no WMI, so a query finds no object; Trial then uses its own fallback.
using System.Collections;

namespace System.Management
{
	public class ManagementObjectSearcher
	{
		public ManagementObjectSearcher(string queryString)
		{
		}

		public ManagementObjectCollection Get()
		{
			return new ManagementObjectCollection();
		}
	}

	public class ManagementObjectCollection : IEnumerable
	{
		internal ManagementObjectCollection()
		{
		}

		public IEnumerator GetEnumerator()
		{
			return new ManagementObject[0].GetEnumerator();
		}
	}

	public class ManagementObject
	{
		private ManagementObject()
		{
		}

		public object this[string propertyName]
		{
			get { throw new NotSupportedException("There is no WMI on this machine."); }
		}
	}
}
