using System.Windows.Forms;
using MidiUtilities.Classes;
using Sanford.Multimedia.Midi;

namespace MidiUtilities.Controls
{
    /// <summary>
    /// Lists the MIDI input devices in id order, so an item's index is its device id.
    /// </summary>
    public class MidiInSelectorCombo : ComboBox
    {
        public MidiInSelectorCombo()
            : base()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            FormattingEnabled = true;
        }

        public void Populate()
        {
            Items.Clear();

            for (int i = 0; i < InputDevice.DeviceCount; i++)
            {
                Items.Add(MidiDeviceUtils.InDeviceNameFromId(i));
            }
        }
    }
}
