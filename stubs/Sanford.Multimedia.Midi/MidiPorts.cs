// Stand-in for the machine's MIDI ports, which the Sanford.Multimedia.Midi package reports and
// which this machine does not have. The port names come from the environment variables
// MIDI_IN_DEVICES and MIDI_OUT_DEVICES, each a list of names separated by ';' whose positions are
// the device ids. They are read at each call; unset or empty means no devices.
using System;

namespace Sanford.Multimedia.Midi
{
    public struct DeviceCapabilities
    {
        public string name;
    }

    public class InputDevice
    {
        public static int DeviceCount
        {
            get { return MidiPorts.Names("MIDI_IN_DEVICES").Length; }
        }

        public static DeviceCapabilities GetDeviceCapabilities(int deviceId)
        {
            return MidiPorts.Capabilities("MIDI_IN_DEVICES", deviceId);
        }
    }

    public class OutputDevice
    {
        public static int DeviceCount
        {
            get { return MidiPorts.Names("MIDI_OUT_DEVICES").Length; }
        }

        public static DeviceCapabilities GetDeviceCapabilities(int deviceId)
        {
            return MidiPorts.Capabilities("MIDI_OUT_DEVICES", deviceId);
        }
    }

    internal static class MidiPorts
    {
        internal static string[] Names(string variable)
        {
            string list = Environment.GetEnvironmentVariable(variable);
            return String.IsNullOrEmpty(list) ? new string[0] : list.Split(';');
        }

        internal static DeviceCapabilities Capabilities(string variable, int deviceId)
        {
            string[] names = Names(variable);
            if (deviceId < 0 || deviceId >= names.Length)
            {
                throw new ArgumentOutOfRangeException("deviceId", "No MIDI device has this id.");
            }
            DeviceCapabilities caps;
            caps.name = names[deviceId];
            return caps;
        }
    }
}
