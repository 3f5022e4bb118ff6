using TALRORO.ControlLibrary.Controls;
using Xunit;

namespace Tests
{
    public class ControlLibraryTests
    {
        [Fact]
        public void QuotaBoxesConvertBetweenBytesAndTheirUnit()
        {
            long bytes;
            Assert.True(ByteUnits.TryParse("2.5", 0, out bytes));
            Assert.Equal(2684354560L, bytes);
            Assert.Equal("2.5", ByteUnits.ToText(bytes, 0));
            Assert.Equal("2560", ByteUnits.ToText(bytes, 1));
            Assert.True(ByteUnits.TryParse("512", 1, out bytes));
            Assert.Equal(536870912L, bytes);
            Assert.Equal("0.5", ByteUnits.ToText(bytes, 0));
            Assert.False(ByteUnits.TryParse("-1", 0, out bytes));
            Assert.False(ByteUnits.TryParse("ten", 1, out bytes));
        }
    }
}
