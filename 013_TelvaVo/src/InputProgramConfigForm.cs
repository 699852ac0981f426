/*
 * Lets the user pick one program of InputDevice from the programs Graph reports, and tick which of
 * its streams to use. Load parses the graph's programs and fills the program list. Each change of
 * selection refills the stream list, pre-ticking the streams InputProgram marks as used. OK copies
 * every listed stream and its tick into Pids and UsageFlags. The caller sets Graph, InputDevice
 * and optionally InputProgram and ProgramIndex before showing the dialog, and reads ProgramIndex,
 * Pids and UsageFlags after DialogResult.OK.
 */
namespace TelvaVo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using SLGraphClient;
    using TelvaVo.Properties;

    /// <summary>
    /// Chooses the program of the input device to record and which of its streams (PIDs) to use.
    /// After OK, Pids lists every PID of the chosen program and UsageFlags says which are used.
    /// </summary>
    public class InputProgramConfigForm : Form
    {
        private ComboBox cmbProgram;
        private ListView lvStreams;
        /// <summary>
        /// Same order as the combo box items, so a combo index also indexes this list.
        /// </summary>
        private List<SLGProgram> m_programs = new List<SLGProgram>();

        public SLGGraph Graph { get; set; }

        public SLGInputDevice InputDevice { get; set; }

        /// <summary>
        /// The program already configured; its used streams start checked.
        /// </summary>
        public SLGInputProgram InputProgram { get; set; }

        public uint ProgramIndex { get; set; }

        public List<uint> Pids { get; } = new List<uint>();

        public List<bool> UsageFlags { get; } = new List<bool>();

        public InputProgramConfigForm()
        {
            Text = "Input program";
            cmbProgram = new ComboBox() { DropDownStyle = ComboBoxStyle.DropDownList, Width = 300 };
            cmbProgram.SelectedIndexChanged += (s, e) => fillStreams();
            lvStreams = new ListView() { View = View.Details, CheckBoxes = true, FullRowSelect = true, Width = 300, Height = 150 };
            lvStreams.Columns.Add(Resources.InputProgramPIDColumn, 80);
            lvStreams.Columns.Add(Resources.InputProgramTypeColumn, 200);
            DialogLayout.Build(this, new Control[] { new Label() { Text = "Program:", AutoSize = true }, cmbProgram, lvStreams }, btnOk_Click);
            Load += InputProgramConfigForm_Load;
        }

        private void InputProgramConfigForm_Load(object sender, EventArgs e)
        {
            if (Graph == null || InputDevice == null || Graph.ParseProgram() != HR.S_OK)
            {
                MessageBox.Show(this, Resources.Err_InputProgram_Parse, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // On this early return the combo stays empty, so OK later reports that no stream
                // is selected.
                return;
            }
            m_programs = Graph.EnumeratePrograms().Where(p => p.InputDevice == InputDevice).ToList();
            if (m_programs.Count == 0)
            {
                MessageBox.Show(this, Resources.Err_NoInputPrograms, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            cmbProgram.Items.AddRange(m_programs.Select(p => (object)p.Index).ToArray());
            int index = m_programs.FindIndex(p => p.Index == ProgramIndex);
            // Falls back to the first program when ProgramIndex matches none. Setting the index
            // raises SelectedIndexChanged, which fills the streams, so m_programs must already be
            // assigned here.
            cmbProgram.SelectedIndex = index < 0 ? 0 : index;
        }

        private void fillStreams()
        {
            lvStreams.Items.Clear();
            if (cmbProgram.SelectedIndex < 0)
                return;
            var used = new HashSet<uint>();
            // Used flags are taken only when the shown program is the configured one, matched by
            // Index.
            if (InputProgram != null && InputProgram.Index == m_programs[cmbProgram.SelectedIndex].Index)
            {
                IEnumerator<SLGStream> streams = InputProgram.GetStreamsEnumerator();
                while (streams.MoveNext())
                    if (streams.Current.UsageFlag)
                        used.Add(streams.Current.PID);
            }
            IEnumerator<SLGStream> programStreams = m_programs[cmbProgram.SelectedIndex].GetStreamsEnumerator();
            while (programStreams.MoveNext())
            {
                SLGStream stream = programStreams.Current;
                // With no used stream known (another program, no InputProgram, or none flagged),
                // every stream starts ticked; otherwise only the used PIDs do. Tag keeps the PID
                // as a uint for OK to unbox.
                var item = new ListViewItem(stream.PID.ToString()) { Tag = stream.PID, Checked = used.Count == 0 || used.Contains(stream.PID) };
                item.SubItems.Add(stream.MajorType);
                lvStreams.Items.Add(item);
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            if (cmbProgram.SelectedIndex < 0 || lvStreams.CheckedItems.Count == 0)
            {
                MessageBox.Show(this, Resources.Err_Pid_NoSelected, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            ProgramIndex = m_programs[cmbProgram.SelectedIndex].Index;
            Pids.Clear();
            UsageFlags.Clear();
            // Unticked streams are kept too, so Pids and UsageFlags have the same length, pair up
            // by index and cover the whole program; e.g. three streams with the second unticked
            // give flags true, false, true.
            foreach (ListViewItem item in lvStreams.Items)
            {
                Pids.Add((uint)item.Tag);
                UsageFlags.Add(item.Checked);
            }
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
