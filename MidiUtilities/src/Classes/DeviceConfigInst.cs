namespace MidiUtilities.Classes
{
    /// <summary>
    /// Holds the program's DeviceConfig, shared as Singleton&lt;DeviceConfigInst&gt;.Instance.
    /// </summary>
    public class DeviceConfigInst
    {
        private DeviceConfig mDeviceConfig = new DeviceConfig();

        public DeviceConfig DeviceConfig
        {
            get { return mDeviceConfig; }
            set { mDeviceConfig = value; }
        }
    }
}
