/*
 * Dialog for choosing a MIDI input device through InDeviceId: the caller sets it before showing,
 * Load selects that entry, and OK stores the combo position back after checking it against the
 * input device count.
 */
using System;
using System.Windows.Forms;
using MidiUtilities.Classes;
using Sanford.Multimedia.Midi;

namespace MidiUtilities.Forms
{
    public partial class frmMidiInDialog : Form
    {
        private int mInDeviceId = -1;

        public frmMidiInDialog()
        {
            InitializeComponent();
        }

        public int InDeviceId
        {
            get
            {
                return mInDeviceId;
            }
            set
            {
                // Any id outside 0 to DeviceCount-1 is stored as -1.
                mInDeviceId = MidiDeviceUtils.ValidateInDeviceId(value);
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            InDeviceId = midiInSelectorCombo1.SelectedIndex;
            DialogResult = DialogResult.OK;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void frmMidiInDialog_Load(object sender, EventArgs e)
        {
            midiInSelectorCombo1.Populate();
            midiInSelectorCombo1.SelectedIndex = InDeviceId;
        }
    }
}
