namespace MidiUtilities.Classes
{
    /// <summary>
    /// A configured device: its name and the names of its MIDI input and output ports.
    /// </summary>
    public class DeviceDefinition
    {
        public string Name { get; set; }

        public string InMidiName { get; set; }

        public string OutMidiName { get; set; }

        /// <summary>
        /// -1 when no input port has InMidiName.
        /// </summary>
        public int InMidiId
        {
            get { return MidiDeviceUtils.InDeviceIdFromName(InMidiName); }
        }

        /// <summary>
        /// -1 when no output port has OutMidiName.
        /// </summary>
        public int OutMidiId
        {
            get { return MidiDeviceUtils.OutDeviceIdFromName(OutMidiName); }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
