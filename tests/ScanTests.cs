using Xunit;

// The stand-in's bench is one per process, so no two tests may drive it at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Top16II
{
    // Device scans against the default bench of stubs/ftd2xx.
    public class ScanTests
    {
        [Fact]
        public void RelayScanListsBothRelayBoardsAlone()
        {
            Assert.Equal(new object[] { "BR000001", "BR000002" }, BratadorUSB4.getSerialNumbers().ToArray());
        }

        [Fact]
        public void IoBoardScanListsTheIoBoardAlone()
        {
            Assert.Equal(new object[] { "IO000001" }, top16ioII.getSerialNumbers().ToArray());
            Assert.Equal(new object[] { "IO000001" }, top16ioII.getSerialNumbersNoScan().ToArray());
        }
    }
}
