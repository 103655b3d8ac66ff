using System.Collections.Generic;

namespace MidiUtilities.Classes
{
    /// <summary>
    /// The devices that the program has configured.
    /// </summary>
    public class DeviceConfig
    {
        private List<DeviceDefinition> mDeviceList = new List<DeviceDefinition>();

        public List<DeviceDefinition> DeviceList
        {
            get { return mDeviceList; }
        }
    }
}
