using System;
using System.Linq;
using Sanford.Multimedia.Midi;

namespace MidiUtilities.Classes
{
    /// <summary>
    /// Static helpers that map between MIDI device numbers (0 to DeviceCount - 1) and device names.
    /// </summary>
    public class MidiDeviceUtils
    {
        /// <summary>
        /// Returns the first input device whose name matches case-insensitively, so duplicate names
        /// resolve to the lowest id. Returns -1 if none matches. A null name throws once any device
        /// exists.
        /// </summary>
        public static int InDeviceIdFromName(string name)
        {
            int returnVal = -1;
            for (int i = 0; i < InputDevice.DeviceCount; i++)
            {
                if (InputDevice.GetDeviceCapabilities(i).name.ToLower() == name.ToLower())
                {
                    returnVal = i;
                    break;
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Public method to get a Input device name from its Id
        /// Returns an empty string if deviceId is out of range, deviceId must be >= 0 and < InputDevice.DeviceCount
        /// </summary>
        public static string InDeviceNameFromId(int deviceId)
        {
            string returnVal = "";
            // ValidateInDeviceId returns either -1 or the id itself, so any value >= 0 means the
            // id is in range.
            if (ValidateInDeviceId(deviceId) >= 0)
            {
                returnVal = InputDevice.GetDeviceCapabilities(deviceId).name;
            }
            return returnVal;
        }

        /// <summary>
        /// validates that deviceId is in the correct range
        /// returns -1 if Out of range, otherwise return deviceId
        /// </summary>
        public static int ValidateInDeviceId(int deviceId)
        {
            int returnVal = -1;
            if ((deviceId >= 0) && (deviceId < InputDevice.DeviceCount))
            {
                returnVal = deviceId;
            }
            return returnVal;
        }

        /// <summary>
        /// Public method to get an Output device Id from its name
        /// If no device with that name exists, -1 will be returned.
        /// </summary>
        public static int OutDeviceIdFromName(string name)
        {
            int returnVal = -1;
            // The name comparison ignores case. If several devices share a name, the lowest id
            // wins.
            for (int i = 0; i < OutputDevice.DeviceCount; i++)
            {
                if (OutputDevice.GetDeviceCapabilities(i).name.ToLower() == name.ToLower())
                {
                    returnVal = i;
                    break;
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Public method to get an Output device name from its Id
        /// Returns an empty string if deviceId is out of range, deviceId must be >= 0 and < OutputDevice.DeviceCount
        /// </summary>
        public static string OutDeviceNameFromId(int deviceId)
        {
            string returnVal = "";
            // Any result >= 0 is deviceId itself, already checked to be in range.
            if (ValidateOutDeviceId(deviceId) >= 0)
            {
                returnVal = OutputDevice.GetDeviceCapabilities(deviceId).name;
            }

            return returnVal;
        }

        /// <summary>
        /// validates that deviceId is in the correct range
        /// returns -1 if Out of range, otherwise return deviceId
        /// </summary>
        public static int ValidateOutDeviceId(int deviceId)
        {
            int returnVal = -1;
            // An id equal to DeviceCount is already out of range, because ids start at zero.
            if ((deviceId >= 0) && (deviceId < OutputDevice.DeviceCount))
            {
                returnVal = deviceId;
            }
            return returnVal;
        }


    }



}
