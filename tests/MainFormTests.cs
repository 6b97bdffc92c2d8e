/*
 * Checks the main window against a new Parameters at start, against a real pseudo-terminal when
 * sending, and with no port chosen. It also checks the symbol encoding that Parameters.GetBytes
 * produces. Each data bit travels as one byte: 240 for a one and 254 for a zero, highest bit
 * first. Decode reverses this so that the tests can compare whole bytes.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace LampreyEelActivator.Tests
{

    /// <summary>
    /// The real window at start, sending and failing to send, then the encoding rules of Parameters.
    /// </summary>
    public class MainFormTests
    {
        [Fact]
        public void StartShowsWhatNewParametersHold()
        {
            var form = new MainForm();
            Assert.Equal(9580m, form.TagIdBox.Value);
            Assert.Equal(3.00m, form.RunPeriodBox.Value);
            Assert.True(form.UnlockBox.Checked);
            Assert.False(form.VoltBox.Checked);
            // An index of -1 means no port is selected when the window opens.
            Assert.Equal(-1, form.PortBox.SelectedIndex);
        }

        [Fact]
        public void FullSendsAllTwelveBytesToThePort()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            // socat copies raw bytes written to the pseudo-terminal linked at "tag" into the file
            // "out", so the test can read back exactly what the form sent.
            var socat = Process.Start("socat", "-u pty,raw,echo=0,link=" + dir + "/tag CREATE:" + dir + "/out");
            try
            {
                // Polls up to 100 times at 50 ms, about 5 s, until socat has created the link.
                for (int i = 0; i < 100 && !File.Exists(dir + "/tag"); i++)
                {
                    Thread.Sleep(50);
                }
                var form = new MainForm();
                form.Show();
                form.PortBox.Text = dir + "/tag";
                form.TagIdBox.Value = 0x1234;
                form.TempBox.Checked = true;
                form.FullButton.PerformClick();
                form.Close();
                // Waits until all 96 symbols (12 bytes × 8) have reached the file.
                for (int i = 0; i < 100 && new FileInfo(dir + "/out").Length < 96; i++)
                {
                    Thread.Sleep(50);
                }
                byte[] symbols = File.ReadAllBytes(dir + "/out");
                Assert.Equal(96, symbols.Length);
                Assert.All(symbols, symbol => Assert.True(symbol == 240 || symbol == 254));
                // The tag id 0x1234 arrives low byte first, as 0x34 then 0x12 in the last two
                // bytes.
                Assert.Equal(new byte[] { 114, 12, 0x85, 30, 0, 0, 0, 3, 240, 0, 0x34, 0x12 }, Decode(symbols));
            }
            finally
            {
                socat.Kill();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void SendWithNoPortShowsAnError()
        {
            var form = new MainForm();
            form.Show();
            form.FullButton.PerformClick();
            Assert.StartsWith("Error", form.StatusLabel.Text);
            form.Close();
        }

        [Fact]
        public void ParametersRoundCapAndEncodeMostSignificantBitFirst()
        {
            var parameters = new Parameters { HibTime = 1.0, RunPeriod = 3.0, Length = Parameters.PartialLength };
            Assert.Equal(new byte[] { 14, 0, 0, 3 }, Decode(parameters.GetBytes()).Skip(4));
            // The first eight symbols read as bits 0,1,1,1,0,0,1,0, which is 114.
            Assert.Equal(new byte[] { 254, 240, 240, 240, 254, 254, 240, 254 }, parameters.GetBytes().Take(8));
            parameters.HibTime = 5000;
            parameters.RunPeriod = -1;
            // A hib time of 5000 comes out as 255, 255, and a run period of -1 comes out as 0, so
            // values are capped, not wrapped.
            Assert.Equal(new byte[] { 255, 255, 0, 0 }, Decode(parameters.GetBytes()).Skip(4));
            parameters.Length = 0;
            Assert.Empty(parameters.GetBytes());
        }

        private static byte[] Decode(byte[] symbols)
        {
            var bytes = new byte[symbols.Length / 8];
            for (int i = 0; i < symbols.Length; i++)
            {
                // A symbol of 240 at index i sets bit 0x80 >> (i % 8) of byte i / 8. For example,
                // index 9 sets 0x40 of byte 1.
                bytes[i / 8] |= (byte)(symbols[i] == 240 ? 0x80 >> (i % 8) : 0);
            }
            return bytes;
        }
    }

}
