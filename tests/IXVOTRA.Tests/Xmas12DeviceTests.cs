/*
 * Checks the device layer in two parts. A Cppi telegram is encoded, decoded and rejected on a bad
 * checksum. A module range is converted between units, and a channel is then driven in order:
 * ranges, displayed type and unit, atmosphere, then process values.
 */
using Xmas12.Business.Pressure;
using Xmas12.Business.PressureModule;
using Xmas12.Core;
using Xmas12.Protocols.Cppi;

namespace IXVOTRA.Tests
{
    public class Xmas12DeviceTests
    {
        [Fact]
        public void CppiTelegram_EncodesHeaderBlockAndCrc_AndRejectsBadChecksum()
        {
            var t = new iCppiTelegram(1, 502, 0x11, 0x22, 0x33, 0x44);
            var f = t.Telegram;
            // Expected header: 0x02, address 1, command 502 as 0x01 0xF6 (0x01F6 = 502), two zero
            // bytes, block length 4, then the data; two trailing bytes make 13.
            Assert.Equal(new byte[] { 0x02, 1, 0x01, 0xF6, 0, 0, 4, 0x11, 0x22, 0x33, 0x44 }, f.Take(11).ToArray());
            Assert.Equal(13, f.Length);

            // Leading noise is skipped; the decoded frame equals the encoded one.
            var data = new byte[] { 0xFF, 0x02 }.Concat(f).ToArray();
            // The stray 0xFF and the false 0x02 start byte must be skipped, and end must land just
            // past the frame.
            Assert.True(iCppiTelegram.TryDecode(data, 0, data.Length, out var d, out int end));
            Assert.Equal(data.Length, end);
            Assert.Equal((1, (ushort)502, 4), (d.Address, d.Command, d.Length));
            Assert.Equal(t.Block, d.Block);
            Assert.True(iCppiTelegram.IsStatusOk(d));

            var bad = (byte[])f.Clone();
            // Index 8 holds the data byte 0x22, so one flipped bit must fail both TryDecode and
            // the throwing constructor.
            bad[8] ^= 0x01;
            Assert.False(iCppiTelegram.TryDecode(bad, 0, bad.Length, out _, out _));
            Assert.Throws<FormatException>(() => new iCppiTelegram(bad));

            var cErr = new iCppiTelegram(new iCppiTelegram(1, 527).CreateAnswer(iCppiTelegram.StatusCError, new byte[] { 0, 107 }).Telegram);
            Assert.True(iCppiTelegram.IsStatusCError(cErr));
            Assert.False(iCppiTelegram.IsStatusOk(cErr));
            Assert.Equal(107, cErr.ErrorCode);
        }

        [Fact]
        public void ModuleRange_ConvertsUnitsAndPressureTypes()
        {
            var r = new TPressureRange(0, 1000, PressureType.Gauge, 2, 0.02);
            Assert.Equal("0.00~1000.00 kPa", r.RangeText);
            Assert.Equal(PressueRangeLevel.Middle, r.RangeLevel);

            // Converting 1000 kPa to MPa gives 1, and the digits rise from 2 to 5 because the unit
            // is 1000 times larger. For bar the range becomes 10 with 4 digits, and for Pa there
            // are 0 digits.
            var mpa = r.ConvertTo(PressureUnit.MPa);
            Assert.Equal(1, mpa.URV, 9);
            Assert.Equal(5, mpa.Digits);
            Assert.Equal("0.00000~1.00000 MPa", mpa.RangeText);
            Assert.Equal(1000, mpa.URV_kPa);
            Assert.Equal(0, r.ConvertTo(PressureUnit.Pa).Digits);
            Assert.Equal("0.0000~10.0000 bar", r.ConvertTo(PressureUnit.bar).RangeText);

            // An absolute module shown as gauge: the reading is moved by the atmosphere, over range is
            // judged on the module's own range.
            var pm = new TelveriaPressureModule("ATM", true);
            pm.Channel.SetRanges(new[] { new TPressureRange(0, 200, PressureType.Absolute, 3) });
            var item = pm.Channel.SelectedPressureFunctionalItem;
            Assert.Equal("0.000~200.000 kPa.a", item.InnerRange.RangeText);
            item.SetParameters(PressureType.Gauge, PressureUnit.bar, 5);
            // 1013.25 hPa is 101.325 kPa, so the absolute reading 151.325 kPa shows as 50 kPa
            // gauge, which is 0.50000 bar.
            pm.Channel.UpdateAtmosphere(1013.25, PressureUnit.hPa);
            pm.Channel.SetProcessValues(PressureType.Absolute, PressureUnit.kPa, 151.325);
            Assert.Equal(50, item.VarMgr.Ref.PV.Value_kPa, 6);
            Assert.Equal("0.50000", item.VarMgr.Ref.PV.ValueText);
            Assert.False(pm.Channel.IsOverRange);
            // 1.5 bar gauge is 251.325 kPa absolute, which is above the module's 200 kPa absolute
            // range.
            pm.Channel.SetProcessValues(PressureType.Gauge, PressureUnit.bar, 1.5);
            Assert.True(pm.Channel.IsOverRange);
        }
    }
}
