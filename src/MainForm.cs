/*
 * Builds a window whose controls mirror the fields of a single Parameters instance and, on a
 * button press, writes that instance's bytes to a chosen serial port. The constructor seeds each
 * control from the instance's initial values, wires three buttons to Send with different lengths,
 * and lays everything out as label and control rows. Send copies the controls back into the same
 * instance, sets Length, takes the payload from GetBytes, then opens, writes and closes the port
 * for each press, reporting success or the exception message in the status label.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;

namespace LampreyEelActivator
{

    /// <summary>
    /// The main window: shows one Parameters object and sends it to the activator's serial port.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// One instance is shared for the form's lifetime: the constructor reads its defaults and
        /// every Send overwrites its fields before serializing it.
        /// </summary>
        private readonly Parameters parameters = new Parameters();

        internal readonly ComboBox PortBox = new ComboBox();
        internal readonly CheckBox UnlockBox = new CheckBox { Text = "Unlock" };
        internal readonly CheckBox TempBox = new CheckBox { Text = "Temperature" };
        internal readonly CheckBox VoltBox = new CheckBox { Text = "Voltage" };
        internal readonly CheckBox OnBox = new CheckBox { Text = "On" };
        /// <summary>
        /// Each box keeps the NumericUpDown default minimum of zero, so the maximum set here bounds
        /// what the user can enter.
        /// </summary>
        internal readonly NumericUpDown InitialBox = NewNumber(255, 0);
        internal readonly NumericUpDown HibTimeBox = NewNumber(4660.3m, 1);
        internal readonly NumericUpDown RunPeriodBox = NewNumber(255.99m, 2);
        internal readonly NumericUpDown CalIntervalBox = NewNumber(255, 0);
        internal readonly NumericUpDown CalCountBox = NewNumber(255, 0);
        internal readonly NumericUpDown TagIdBox = NewNumber(65535, 0);
        internal readonly Button OnOffButton = new Button { Text = "On/Off" };
        internal readonly Button PartialButton = new Button { Text = "Partial" };
        internal readonly Button FullButton = new Button { Text = "Full" };
        internal readonly Label StatusLabel = new Label { AutoSize = true };

        public MainForm()
        {
            Text = "Lamprey Eel Activator";
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            // The port list is filled once, so a port attached later is missing from the list,
            // though its name can still be typed because Send uses the box's text.
            PortBox.Items.AddRange(SerialPort.GetPortNames());
            UnlockBox.Checked = parameters.UnlockFlag;
            TempBox.Checked = parameters.TempFlag;
            VoltBox.Checked = parameters.VoltFlag;
            OnBox.Checked = parameters.OnFlag;
            // Setting Value outside a box's 0 to Maximum range throws ArgumentOutOfRangeException,
            // so the Parameters defaults must fit the ranges chosen above.
            InitialBox.Value = parameters.Initial;
            HibTimeBox.Value = (decimal)parameters.HibTime;
            RunPeriodBox.Value = (decimal)parameters.RunPeriod;
            CalIntervalBox.Value = parameters.CalInterval;
            CalCountBox.Value = parameters.CalCount;
            TagIdBox.Value = parameters.TagId;

            OnOffButton.Click += (sender, e) => Send(Parameters.OnOffLength);
            PartialButton.Click += (sender, e) => Send(Parameters.PartialLength);
            FullButton.Click += (sender, e) => Send(Parameters.FullLength);

            var flags = new FlowLayoutPanel { AutoSize = true };
            flags.Controls.AddRange(new Control[] { UnlockBox, TempBox, VoltBox, OnBox });
            var buttons = new FlowLayoutPanel { AutoSize = true };
            buttons.Controls.AddRange(new Control[] { OnOffButton, PartialButton, FullButton });

            // With two columns, controls fill the cells left to right, so each AddRow call's label
            // and control form one row in call order.
            var table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true };
            AddRow(table, "Port", PortBox);
            AddRow(table, "Flags", flags);
            AddRow(table, "Initial", InitialBox);
            AddRow(table, "Hibernation time", HibTimeBox);
            AddRow(table, "Run period", RunPeriodBox);
            AddRow(table, "Calibration interval", CalIntervalBox);
            AddRow(table, "Calibration count", CalCountBox);
            AddRow(table, "Tag ID", TagIdBox);
            AddRow(table, "Send", buttons);
            AddRow(table, "Status", StatusLabel);
            Controls.Add(table);
        }

        private static NumericUpDown NewNumber(decimal maximum, int decimalPlaces)
        {
            return new NumericUpDown { Maximum = maximum, DecimalPlaces = decimalPlaces };
        }

        private static void AddRow(TableLayoutPanel table, string label, Control control)
        {
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            table.Controls.Add(control);
        }

        private void Send(int length)
        {
            parameters.UnlockFlag = UnlockBox.Checked;
            parameters.TempFlag = TempBox.Checked;
            parameters.VoltFlag = VoltBox.Checked;
            parameters.OnFlag = OnBox.Checked;
            // Casting decimal to int drops any fractional part.
            parameters.Initial = (int)InitialBox.Value;
            parameters.HibTime = (double)HibTimeBox.Value;
            parameters.RunPeriod = (double)RunPeriodBox.Value;
            parameters.CalInterval = (int)CalIntervalBox.Value;
            parameters.CalCount = (int)CalCountBox.Value;
            parameters.TagId = (int)TagIdBox.Value;
            // Length is the only value that differs between the three buttons, and it is set just
            // before GetBytes builds the payload.
            parameters.Length = length;
            byte[] bytes = parameters.GetBytes();

            try
            {
                // An empty or invalid port name makes construction or Open throw, and the catch
                // shows the message; the using block closes the port after each write.
                using (var port = new SerialPort(PortBox.Text))
                {
                    port.Open();
                    port.Write(bytes, 0, bytes.Length);
                }
                // This line runs only when opening, writing and closing the port all succeeded.
                StatusLabel.Text = "Sent " + bytes.Length + " bytes to " + PortBox.Text;
            }
            catch (Exception ex)
            {
                StatusLabel.Text = "Error: " + ex.Message;
            }
        }
    }

}
