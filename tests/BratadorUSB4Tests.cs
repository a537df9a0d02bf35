/*
 * Drives the relay boards found by the scan through their serial numbers. setBits with true
 * switches on the relays in the mask and with false switches them off, and getBits reads the state
 * back. A failing call returns nonzero.
 */
using System.Collections;
using Xunit;

namespace Top16II
{
    public class BratadorUSB4Tests
    {
        [Fact]
        public void SetBitsSwitchesOneBoardsRelays()
        {
            ArrayList boards = BratadorUSB4.getSerialNumbers();
            // At least two boards must be listed; the second one checks that writes to the first
            // leave it alone.
            string board = (string)boards[0], other = (string)boards[1];
            int otherBits = BratadorUSB4.getBits(other);

            // Clearing all four relays first keeps the expected state independent of earlier
            // tests.
            Assert.Equal(0, BratadorUSB4.setBits(board, 0x0F, false));
            Assert.Equal(0, BratadorUSB4.setBits(board, 0x05, true));
            Assert.Equal(0x05, BratadorUSB4.getBits(board));
            // Only masked bits change, so 0x05 with bit 0x04 cleared leaves 0x01.
            Assert.Equal(0, BratadorUSB4.setBits(board, 0x04, false));
            Assert.Equal(0x01, BratadorUSB4.getBits(board));
            Assert.Equal(otherBits, BratadorUSB4.getBits(other));
        }

        [Fact]
        public void ChangeSerialNumberRelistsTheBoard()
        {
            string old = (string)BratadorUSB4.getSerialNumbers()[1];
            try
            {
                Assert.Equal(0, BratadorUSB4.changeSerialNumber(old, "BR000099"));
                object[] boards = BratadorUSB4.getSerialNumbers().ToArray();
                Assert.Contains("BR000099", boards);
                Assert.DoesNotContain(old, boards);
            }
            finally
            {
                // Restores the old serial even if an assert fails, so later scans still find it.
                BratadorUSB4.changeSerialNumber("BR000099", old);
            }
        }

        [Fact]
        public void UnknownSerialNumberFails()
        {
            // setBits signals an unknown board with 1, while getBits and changeSerialNumber return
            // -1.
            Assert.Equal(1, BratadorUSB4.setBits("NOSUCH", 0x01, true));
            Assert.Equal(-1, BratadorUSB4.getBits("NOSUCH"));
            Assert.Equal(-1, BratadorUSB4.changeSerialNumber("NOSUCH", "BR000099"));
        }
    }
}
