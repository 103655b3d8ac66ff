/*
 * Tests two things. First, that splitting a byte stream into SysEx messages and packets gives back
 * what was sent. Second, the MIDI device name and id lookups, the device selector combo and the
 * input dialog, run against port lists read from the MIDI_IN_DEVICES and MIDI_OUT_DEVICES
 * environment variables at each call. MidiDeviceTests sets those variables in its constructor and
 * clears them in Dispose. xUnit builds a new instance for each test, so each test starts with the
 * same four inputs and two outputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MidiUtilities.Classes;
using MidiUtilities.Controls;
using MidiUtilities.Forms;
using P3.Pkts;
using P3.V4;
using Utilities;
using Xunit;

namespace Tests
{
    public class SysExSplitTests
    {
        [Fact]
        public void SplitsAUnitsPacketStreamIntoValidPackets()
        {
            P3.V4.P3 unit = new P3.V4.P3();
            Bars.Fill(unit[1][0][0], 1, 2);
            List<Pkt> sent = unit.PacketSequence;
            // The packets' bytes are laid end to end, as in a .syx file.
            byte[] stream = ArrayFuncs.ConcatByteArrays(sent.Select(p => p.Bytes).ToArray());

            List<Pkt> pkts = SysExUtils.SplitBytesIntoPkts(stream);
            Assert.Equal(sent.Count, pkts.Count);
            Assert.All(pkts, p => Assert.Equal(ValidationState.OK, p.ValidationState));
            Assert.Equal(2, pkts.Count(p => p.PacketType == PacketType.BarV4));
            // The raw messages come back in order, so message 20 is exactly the bytes of packet
            // 20.
            Assert.Equal(sent[20].Bytes, SysExUtils.SplitBytesIntoMultiSysExBytes(stream)[20]);
        }

        [Fact]
        public void KeepsOnlyTheDataBytesOfClosedMessages()
        {
            // Noise before, a status byte inside, a message cut by a new F0, a stray F7, an unclosed tail.
            byte[] stream = ArrayFuncs.StringAsBytes("00 F0 01 F8 02 F7 F7 F0 03 F0 04 F7 33 F0 05");
            // Trace: 00 is dropped. F0 01 F8 02 F7 closes with F8 left out. The next F7 has no F0
            // before it. F0 03 is cut off by a new F0 and dropped. F0 04 F7 closes. 33 is noise,
            // and F0 05 never closes.
            List<byte[]> messages = SysExUtils.SplitBytesIntoMultiSysExBytes(stream);
            Assert.Equal(2, messages.Count);
            Assert.Equal(ArrayFuncs.StringAsBytes("F0 01 02 F7"), messages[0]);
            Assert.Equal(ArrayFuncs.StringAsBytes("F0 04 F7"), messages[1]);

            List<Pkt> pkts = SysExUtils.SplitBytesIntoPkts(stream);
            // SplitBytesIntoPkts yields one packet for each closed message, holding the same
            // bytes.
            Assert.Equal(messages, pkts.Select(p => p.Bytes));
        }
    }

    /// <summary>
    /// Sets the stand-in's device variables; one class, so its tests never run side by side.
    /// </summary>
    public class MidiDeviceTests : IDisposable
    {
        public MidiDeviceTests()
        {
            // Four inputs with ids 0 to 3. "in a" differs from "In A" only in case, to show which
            // id a case-blind lookup returns.
            Environment.SetEnvironmentVariable("MIDI_IN_DEVICES", "In A;In B;in a;In C");
            Environment.SetEnvironmentVariable("MIDI_OUT_DEVICES", "Out A;Out C");
        }

        public void Dispose()
        {
            // Setting a variable to null removes it, so later tests see no devices.
            Environment.SetEnvironmentVariable("MIDI_IN_DEVICES", null);
            Environment.SetEnvironmentVariable("MIDI_OUT_DEVICES", null);
        }

        static DeviceDefinition Device(string name, string inName, string outName)
        {
            return new DeviceDefinition { Name = name, InMidiName = inName, OutMidiName = outName };
        }

        [Fact]
        public void MapsDeviceNamesAndIds()
        {
            Assert.Equal(0, MidiDeviceUtils.InDeviceIdFromName("IN A"));    // case ignored, lowest id wins
            Assert.Equal(3, MidiDeviceUtils.InDeviceIdFromName("In C"));
            Assert.Equal(-1, MidiDeviceUtils.InDeviceIdFromName("Out A"));
            Assert.Equal("In B", MidiDeviceUtils.InDeviceNameFromId(1));
            // An id past the last input, here 4, gives an empty string.
            Assert.Equal("", MidiDeviceUtils.InDeviceNameFromId(4));
            Assert.Equal(-1, MidiDeviceUtils.ValidateInDeviceId(-1));

            Assert.Equal(1, MidiDeviceUtils.OutDeviceIdFromName("out c"));
            Assert.Equal(-1, MidiDeviceUtils.OutDeviceIdFromName("In A"));
            Assert.Equal("Out A", MidiDeviceUtils.OutDeviceNameFromId(0));
            Assert.Equal("", MidiDeviceUtils.OutDeviceNameFromId(2));
            Assert.Equal(1, MidiDeviceUtils.ValidateOutDeviceId(1));
            // ValidateOutDeviceId returns the id when an output port has it and -1 otherwise. Once
            // MIDI_OUT_DEVICES is cleared, id 0 no longer exists, because the list is read again
            // at each call.
            Assert.Equal(-1, MidiDeviceUtils.ValidateOutDeviceId(2));

            Environment.SetEnvironmentVariable("MIDI_OUT_DEVICES", null);
            Assert.Equal(-1, MidiDeviceUtils.ValidateOutDeviceId(0));
        }

        [Fact]
        public void DeviceSelectorListsDevicesWithBothPortsPresent()
        {
            DeviceConfig config = new DeviceConfig();
            config.DeviceList.Add(Device("Alpha", "In A", "Out A"));
            config.DeviceList.Add(Device("Beta", "In B", "Out B"));      // no Out B port
            // The combo takes its devices from the shared Singleton<DeviceConfigInst>, so the test
            // puts its own config there before Populate.
            Singleton<DeviceConfigInst>.Instance.DeviceConfig = config;

            DeviceSelectorCombo combo = new DeviceSelectorCombo();
            combo.Populate();
            // Beta is left out because no output port is named Out B; only devices whose input and
            // output names both resolve are listed.
            Assert.Equal(new object[] { config.DeviceList[0] }, combo.Items.Cast<object>());
            Assert.Equal("Alpha", combo.GetSelectedDeviceName());      // a lone device is selected

            config.DeviceList.Add(Device("Gamma", "In C", "Out C"));
            combo.Populate();
            Assert.Equal(2, combo.Items.Count);
            // With two devices listed, nothing is selected, so the selected device is null and its
            // name is empty.
            Assert.Null(combo.GetSelectedDevice());
            Assert.Equal("", combo.GetSelectedDeviceName());

            // SetSelectedDevice matches names without regard to case, given either a string or a
            // DeviceDefinition's Name; an unlisted name such as Beta leaves no selection.
            combo.SetSelectedDevice("GAMMA");
            Assert.Same(config.DeviceList[2], combo.GetSelectedDevice());
            combo.SetSelectedDevice(Device("alpha", null, null));
            Assert.Same(config.DeviceList[0], combo.GetSelectedDevice());
            combo.SetSelectedDevice("Beta");
            Assert.Equal(-1, combo.SelectedIndex);
        }

        [Fact]
        public void InputDialogOffersTheInputsAndReturnsTheChosenId()
        {
            using (frmMidiInDialog dialog = new frmMidiInDialog())
            {
                // Setting InDeviceId before the dialog is shown preselects that input, and the
                // property is read again after the dialog closes.
                dialog.InDeviceId = 1;
                MidiInSelectorCombo combo = dialog.Controls.OfType<MidiInSelectorCombo>().Single();
                object[] listed = null;
                int preselected = -2;
                // ShowDialog blocks until the dialog closes, so the checks and the OK click run in
                // the Shown handler, and the click closes the dialog with DialogResult.OK.
                dialog.Shown += (s, e) =>
                {
                    listed = combo.Items.Cast<object>().ToArray();
                    preselected = combo.SelectedIndex;
                    combo.SelectedIndex = 3;
                    ((Button)dialog.Controls["okButton"]).PerformClick();
                };

                Assert.Equal(DialogResult.OK, dialog.ShowDialog());
                Assert.Equal(new object[] { "In A", "In B", "in a", "In C" }, listed);
                Assert.Equal(1, preselected);
                Assert.Equal(3, dialog.InDeviceId);

                // 4 is past the last input id, 3, so the property holds -1.
                dialog.InDeviceId = 4;
                Assert.Equal(-1, dialog.InDeviceId);
            }
        }
    }
}
