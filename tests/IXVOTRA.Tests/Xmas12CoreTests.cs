/*
 * Checks the unit registry and its conversions. Each default pressure unit must be found again by
 * its id and survive a round trip through kPa. A registered custom unit must convert through its
 * reference unit and vanish after removal. Temperature and rate conversions must hold, and a
 * conversion between kinds must be rejected.
 */
using Xmas12.Core;

namespace IXVOTRA.Tests;

public class Xmas12CoreTests
{
    [Fact]
    public void EveryUnitRoundTripsThroughItsId()
    {
        foreach (var unit in PressureUnit.GetDefaultUnits(false))
        {
            Assert.Same(unit, Units.GetUnitById(unit.Id));
            double v = Unit.Convert(123.456, PressureUnit.kPa, unit);
            // The round trip is compared to 9 decimals, so each unit's conversion to and from kPa
            // must agree closely.
            Assert.Equal(123.456, Units.Convert(v, unit, PressureUnit.kPa), 9);
        }
        Assert.Equal(14.503773773, Unit.Convert(1, PressureUnit.bar, Units.GetUnitByName("psi")), 6);
    }

    [Fact]
    public void CustomUnitUsesFactorAgainstItsReference()
    {
        try
        {
            // 2 User1 make 4 bar: one User1 is 200 kPa
            PressureUnit.RegisterCustomUnits(new PressureUnit(-1, "User1", PressureUnit.bar, 2.0 / 4.0));
            var custom = (PressureUnit)Units.GetUnitById(-1);
            Assert.True(custom.IsCustomized);
            Assert.Equal(200, PressureUnit.ConverttoKPa(1, custom), 9);
            Assert.Contains(custom, PressureUnit.Collection);
        }
        finally
        {
            // Removal runs in finally so the shared registry loses id -1 even when an assertion
            // fails; otherwise it would leak into other tests.
            PressureUnit.RemoveCustomUnits();
        }
        Assert.Null(Units.GetUnitById(-1));
    }

    [Fact]
    public void ConvertsTemperaturesAndRates()
    {
        var f = (TemperatureUnit)Units.GetUnitByName("℉");
        var k = (TemperatureUnit)Units.GetUnitByName("K");
        Assert.Equal(212, TemperatureUnit.ConvertFromCelsius(100, f), 9);
        Assert.Equal(-40, TemperatureUnit.ConvertToCelsius(-40, f), 9);
        Assert.Equal(273.15, TemperatureUnit.ConvertFromCelsius(0, k), 9);
        Assert.Equal(20, Unit.Convert(68, f, TemperatureUnit.C), 9);
        Assert.Equal(60, Units.Convert(1, RateUnit._1_s, Units.GetUnitById(RateUnit.Collection[1].Id)), 9);
        Assert.Throws<ArgumentException>(() => Unit.Convert(1, TemperatureUnit.C, PressureUnit.kPa));
    }
}
