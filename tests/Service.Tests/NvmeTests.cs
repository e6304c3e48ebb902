using System.Linq;
using VALVINOR.Adi.Service;
using Xunit;

public class NvmeTests
{
    [Fact]
    public void HealthLogBytesBecomeWarningBitsAndLittleEndianAttributes()
    {
        byte[] log = new byte[512];
        log[0] = 0x12;                      // temperature threshold, volatile memory backup failed
        log[1] = 0x3A; log[2] = 0x01;       // composite temperature 314 K
        log[128] = 0xD2; log[129] = 0x04;   // power on hours 1234
        log[136] = 0xFF;                    // upper half of the 16-byte counter is not read

        Nvme.SmartErrorFlags flags = new Nvme.SmartErrorFlags(log[0]);
        Assert.Equal(new[] { false, true, false, false, true, true },
            new[] { flags.AvailableSpaceLow, flags.TemperatureThreshold, flags.ReliabilityDegraded, flags.ReadOnly, flags.VolatileMemoryBackupDeviceFailed, flags.SmartError });

        var values = Nvme.ToSmartAttributes(log).ToDictionary(x => x.Id, x => x.RawData);
        Assert.Equal(0x12UL, values[0]);
        Assert.Equal(314UL, values[1]);
        Assert.Equal(1234UL, values[128]);
        Assert.Equal(0UL, values[3]);
    }
}
