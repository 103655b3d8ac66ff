/*
 * Builds a unit in memory, indexed unit, then bank, then part, then track. It gives one track two
 * bars and a ghost, and writes each packet of the unit's packet sequence to the file named on the
 * command line. It then reads the file back, splits it into packets and prints a count for each
 * packet type, with whether every packet of that type validated. Last, it shows the MIDI input
 * dialog and prints the chosen input. It returns 1 on wrong usage and 0 otherwise.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MidiUtilities.Classes;
using MidiUtilities.Forms;
using P3.Pkts;
using P3.V4;
using Utilities;

namespace P3Example
{
    /// <summary>
    /// Writes a unit's packets to a .syx file, lists what the file holds, then asks for a MIDI input.
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("Usage: P3Example.exe FILE.syx");
                return 1;
            }
            string path = args[0];

            // A unit whose bank 0, part 0, track 0 has two bars, shared as a ghost by track 3.
            P3.V4.P3 unit = new P3.V4.P3();
            Track track = unit[0][0][0];
            track.Pattern.Add(new Bar());
            track.Pattern.Add(new Bar());
            unit[0][0][3].PastePatternAsGhostWithMove(track);

            // The packets are appended one by one, so the old file is removed first; otherwise a
            // second run would add to its content. File.Delete does not throw when the file is
            // missing.
            File.Delete(path);
            foreach (Pkt pkt in unit.PacketSequence)
            {
                FileAccessUtils.AppendByteArrayToFile(path, pkt.Bytes);
            }

            byte[] bytes = FileAccessUtils.GetFileAsByteArray(path);
            Console.WriteLine("{0}: {1} bytes", path, bytes.Length);
            foreach (var group in SysExUtils.SplitBytesIntoPkts(bytes).GroupBy(pkt => pkt.PacketType))
            {
                bool allValid = group.All(pkt => pkt.ValidationState == ValidationState.OK);
                Console.WriteLine("{0}: {1} ({2})", AltString.GetAltString(group.Key), group.Count(),
                    allValid ? "all valid" : "not all valid");
            }
            Console.WriteLine("Bars in the unit: {0}", unit.CountOfBars);

            using (frmMidiInDialog dialog = new frmMidiInDialog())
            {
                // The id is checked as well, because the dialog reports -1 when the stored id
                // matches no input device.
                if (dialog.ShowDialog() == DialogResult.OK && dialog.InDeviceId >= 0)
                {
                    Console.WriteLine("MIDI input {0}: {1}", dialog.InDeviceId, MidiDeviceUtils.InDeviceNameFromId(dialog.InDeviceId));
                }
                else
                {
                    Console.WriteLine("No MIDI input chosen.");
                }
            }
            return 0;
        }
    }
}
