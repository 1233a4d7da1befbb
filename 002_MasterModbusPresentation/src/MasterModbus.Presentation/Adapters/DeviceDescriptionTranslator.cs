/*
 * Reads the DeviceFamily.DeviceInterfaces array of a device description JSON string into
 * InterfaceDescriptionData items holding a name, a display name and a maximum device count.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using MasterModbus.Application.BoundaryDataObjects;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MasterModbus.Presentation.Adapters
{
	internal sealed class DeviceDescriptionTranslator
	{
		internal static IEnumerable<InterfaceDescriptionData> ConvertInterfaceDescriptionsFrom(string deviceDescription)
		{
			var jDescription = JObject.Parse(deviceDescription);
			// A missing DeviceFamily or DeviceInterfaces token yields an empty sequence, and items
			// are only built when the result is enumerated.
			return (from item in jDescription?
					   .SelectToken("DeviceFamily")?
					   .SelectToken("DeviceInterfaces")?
					   .Value<JArray>() ?? new JArray()
				       select new InterfaceDescriptionData(
					       item["Name"]?.Value<string>()
					       , item["DisplayName"]?.Value<string>()
					       , item["MaxDeviceCount"]?.Value<int>() ?? -1));
		}
	}
}
