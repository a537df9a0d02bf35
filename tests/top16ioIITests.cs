/*
 * Exercises one I/O board whose outputs the bench wires back to its inputs. Each test opens the
 * first scanned board into a handle and Dispose closes it. Tests cover outputs read back as
 * inputs, PWM duty read as volts, and counting rising inputs, plus the codes returned for bad
 * handles and channels.
 */
using System;
using Xunit;

namespace Top16II
{
    // Each test opens the I/O board, whose outputs the bench wires back to its inputs.
    public class top16ioIITests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this opens the board once per test.
        /// </summary>
        private IntPtr handle = top16ioII.OpenTOP16DIOBoard((string)top16ioII.getSerialNumbers()[0]);

        public void Dispose()
        {
            top16ioII.CloseTop16DIOBoard(handle);
        }

        [Fact]
        public void OpenAndClose()
        {
            Assert.NotEqual(IntPtr.Zero, handle);
            Assert.Equal(FTDI_MM232.FT_OK, top16ioII.CloseTop16DIOBoard(handle));
            // A closed handle makes SetOutputs fail with -4.
            Assert.Equal(-4, top16ioII.SetOutputs(handle, 0x01, 1));
            Assert.Equal(IntPtr.Zero, top16ioII.OpenTOP16DIOBoard("NOSUCH"));
        }

        [Fact]
        public void OutputsReadBackThroughInputs()
        {
            // Passing 1 as the last argument sets the masked outputs and 0 clears them. Clearing
            // all eight first and then setting 0x05 and clearing 0x04 leaves only output 1 high.
            Assert.Equal(0, top16ioII.SetOutputs(handle, 0xFF, 0));
            Assert.Equal(0, top16ioII.SetOutputs(handle, 0x05, 1));
            Assert.Equal(0, top16ioII.SetOutputs(handle, 0x04, 0));
            Assert.Equal(1, top16ioII.getInput(handle, 1));
            Assert.Equal(0, top16ioII.getInput(handle, 2));
            Assert.Equal(0, top16ioII.getInput(handle, 3));
            // input 9 gets no reply, so all three tries fail
            Assert.Equal(-6, top16ioII.getInput(handle, 9));
        }

        [Fact]
        public unsafe void PwmDutyReadsBackAsVolts()
        {
            Assert.Equal(0, top16ioII.SetPWM(handle, 200, 3));
            // A duty of 200 out of 255 on a 5 V scale gives about 3.92157 V, checked to five
            // decimal places.
            Assert.Equal(200 * 5.0 / 255, top16ioII.readAnalogInput(handle, 3), 5);
            // a stale counter reply ahead of the analog one is a bad reply, tried again
            uint written;
            fixed (byte* command = System.Text.Encoding.ASCII.GetBytes("#I1\r"))
                FTDI_MM232.FT_Write(handle, command, 4, &written);
            Assert.Equal(200 * 5.0 / 255, top16ioII.readAnalogInput(handle, 3), 5);
            Assert.Equal(-4, top16ioII.readAnalogInput(handle, 9));
        }

        [Fact]
        public void CounterCountsRisingInputs()
        {
            // The count only rises on low-to-high changes. Starting low, the sequence high, low,
            // high gives two rising edges, so the count grows by 2.
            Assert.Equal(0, top16ioII.SetOutputs(handle, 0x80, 0));
            int count = top16ioII.readInputCount(handle, 8);
            top16ioII.SetOutputs(handle, 0x80, 1);
            top16ioII.SetOutputs(handle, 0x80, 0);
            top16ioII.SetOutputs(handle, 0x80, 1);
            Assert.Equal(count + 2, top16ioII.readInputCount(handle, 8));
        }
    }
}
