/*
 * A drop-down list of configured devices that have both a MIDI input id and a MIDI output id, read
 * from a shared DeviceConfigInst singleton. Populate must run first, because selection and reads
 * work only on the items it loads. Any index outside the list falls back to no selection.
 */
using System;
using System.Windows.Forms;
using Utilities;
using MidiUtilities.Classes;

namespace MidiUtilities.Controls
{
    public partial class DeviceSelectorCombo : ComboBox
    {
        public DeviceSelectorCombo()
            : base()
        {
            InitializeComponent();

            // DropDownList blocks free text entry, so the user can only pick a loaded item.
            DropDownStyle = ComboBoxStyle.DropDownList;
            FormattingEnabled = true;
        }

        public void Populate()
        {
            Items.Clear();

            foreach (DeviceDefinition device in Singleton<DeviceConfigInst>.Instance.DeviceConfig.DeviceList)
            {
                if ((device.InMidiId >= 0) && (device.OutMidiId >= 0))
                {
                    Items.Add(device);
                }
            }

            // With exactly one device it is picked automatically; with none or several, nothing is
            // selected.
            if (Items.Count == 1)
            {
                SelectedIndex = 0;
            }
            else
            {
                SelectedIndex = -1;
            }
        }

        public override int SelectedIndex
        {
            get
            {
                return base.SelectedIndex;
            }
            set
            {
                // Values below -1 or past the end, such as 5 on a 3-item list, clear the selection
                // instead of throwing.
                if ((value >= -1) && (value < Items.Count))
                {
                    base.SelectedIndex = value;
                }
                else
                {
                    base.SelectedIndex = -1;
                }
            }
        }

        /// <summary>
        /// Matches by name ignoring case and takes the first match; if nothing matches, the
        /// selection is cleared. A null name throws when lowered.
        /// </summary>
        public void SetSelectedDevice(string deviceName)
        {
            int setDeviceIndex = -1;
            for (int i = 0; i < Items.Count; ++i)
            {
                DeviceDefinition dev = (DeviceDefinition)Items[i];
                if (dev.Name.ToLower() == deviceName.ToLower())
                {
                    setDeviceIndex = i;
                    break;
                }
            }
            SelectedIndex = setDeviceIndex;
        }

        /// <summary>
        /// Compares by name only, not by reference, so a separate object with the same name selects
        /// the listed item.
        /// </summary>
        public void SetSelectedDevice(DeviceDefinition selectThisDevice)
        {
            int setDeviceIndex = -1;
            for (int i = 0; i < Items.Count; ++i)
            {
                DeviceDefinition item = (DeviceDefinition)Items[i];
                if (item.Name.ToLower() == selectThisDevice.Name.ToLower())
                {
                    setDeviceIndex = i;
                    break;
                }
            }
            SelectedIndex = setDeviceIndex;

        }

        /// <summary>
        /// Returns null when nothing is selected, while GetSelectedDeviceName returns an empty
        /// string in that case.
        /// </summary>
        public DeviceDefinition GetSelectedDevice()
        {
            DeviceDefinition returnVal = null;
            if ((SelectedIndex >= 0) && (SelectedIndex < Items.Count))
            {
                returnVal = (DeviceDefinition)SelectedItem;
            }
            return returnVal;
        }

        public string GetSelectedDeviceName()
        {
            string returnVal = "";
            if ((SelectedIndex >= 0) && (SelectedIndex < Items.Count))
            {
                returnVal = ((DeviceDefinition)SelectedItem).Name;
            }
            return returnVal;
        }

    }
}
