using System;
using System.IO;
using System.Net.Json;
using Xunit;

public class NewMathTests
{
    const double Tick = 346 * 0.00066;          // mm per count at the settings' fixed speed
    const double SensorW = 420, SensorH = 730;  // s_mm of the shipped settings
    const double PxPerMm = 1080.0 / 398.0;       // m_p / m_mm
    const double OffsetPx = 11 * PxPerMm;        // o_mm in pixels

    static LorraLor.NewMath Configured(Action<JsonObjectCollection> change = null)
    {
        var json = (JsonObjectCollection)new JsonTextParser().Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sensor_1080x1920.json")));
        change?.Invoke(json);
        var math = new LorraLor.NewMath();
        math.SetSetting(json);
        return math;
    }

    static void SetType(JsonObjectCollection json, int type)
    {
        json[0 + IndexOf(json, "type")] = new JsonNumericValue("type", type);
    }

    static int IndexOf(JsonObjectCollection json, string name)
    {
        for (int i = 0; i < json.Count; i++)
            if (json[i].Name == name) return i;
        return -1;
    }

    // Counts in the board's order C1..C4 for a shot at (x, y) mm of the sensor frame: C1 is the
    // corner (0, H), C2 (0, 0), C3 (W, 0), C4 (W, H).
    static int[] Counts(double x, double y)
    {
        Func<double, double, int> c = (cx, cy) => (int)Math.Round(Math.Sqrt((x - cx) * (x - cx) + (y - cy) * (y - cy)) / Tick);
        return new[] { c(0, SensorH), c(0, 0), c(SensorW, 0), c(SensorW, SensorH) };
    }

    static double[] Point(LorraLor.NewMath math, int[] n, double temp, int inch, int subType)
    {
        math.NewFiguresStart(n[0], n[1], n[2], n[3], temp, inch, subType);
        return (double[])math.conver_final.Clone();
    }

    [Fact]
    public void CountsOfAShotGiveItsScreenPoint()
    {
        var point = Point(Configured(), Counts(150, 300), 25, 3, 0);
        Assert.InRange(point[0], 150 * PxPerMm - OffsetPx - 3, 150 * PxPerMm - OffsetPx + 3);
        Assert.InRange(point[1], 300 * PxPerMm - OffsetPx - 3, 300 * PxPerMm - OffsetPx + 3);
    }

    [Fact]
    public void NodesWithNoCrossingStillGiveThePointOfTheShot()
    {
        // A shot near the left edge at about (18, 360) mm whose far sensors read a little long:
        // no pairing of the four nodes crosses.
        var point = Point(Configured(), new[] { 1596, 1594, 2426, 2464 }, 25, 3, 0);
        Assert.InRange(point[0], 0, 100);
        Assert.InRange(point[1], 360 * PxPerMm - OffsetPx - 40, 360 * PxPerMm - OffsetPx + 40);
    }

    [Fact]
    public void EachSettingsTypeSelectsItsModelTablesAndEveryListedKeyHasGrids()
    {
        string[] models = { "SMT32N", "SMT50K", "SMT24A", "SMT24A", "SMT27A", "SMT32A", "SMT55K" };
        for (int type = 0; type < models.Length; type++)
        {
            var math = Configured(json => SetType(json, type));
            Assert.Equal(models[type] + "DBx", math.DBx.GetType().Name);
            Assert.Equal(models[type] + "DBy", math.DBy.GetType().Name);
            Assert.True(math.DBx.addsmt.Length >= 240);
            foreach (int key in math.DBx.addsmt)
            {
                Assert.True(math.DBx.smtdb.ContainsKey(key), models[type] + "DBx lacks " + key);
                Assert.True(math.DBy.smtdb.ContainsKey(key), models[type] + "DBy lacks " + key);
            }
        }
    }

    [Fact]
    public void TemperaturesOutsideTenToFortyUseTheEndTables()
    {
        var math = Configured(json => SetType(json, 5));
        var shot = Counts(300, 400);
        var cold = Point(math, shot, 10, 0, 1);
        Assert.Equal(cold, Point(math, shot, -5, 0, 1));
        var hot = Point(math, shot, 39.99, 0, 1);
        Assert.Equal(hot, Point(math, shot, 55, 0, 1));
        Assert.NotEqual(cold[0], hot[0]);
    }

    [Fact]
    public void MatrixCorrectionMovesAPointByItsGrid()
    {
        var shot = Counts(220, 180);
        // SMT32N samples about 565 where the reference is 540 near this point: x moves back.
        var measured = Configured();
        var plain = Point(measured, shot, 25, 3, 0);
        var corrected = Point(measured, shot, 25, 0, 1);
        Assert.InRange(corrected[0] - plain[0], OffsetPx - 40, OffsetPx - 10);
    }

    [Fact]
    public void FiguresStartBeforeSetSettingLeavesNoPoint()
    {
        var math = new LorraLor.NewMath();
        math.NewFiguresStart(1200, 1500, 1800, 1400, 25, 3, 0);
        Assert.Equal(new double[] { 0, 0 }, math.conver_final);
    }

    [Fact]
    public void MissingSettingsKeyThrows()
    {
        var json = (JsonObjectCollection)new JsonTextParser().Parse("{\"v\":346,\"type\":0}");
        // "sp" is missing: its lookup gives null.
        Assert.Throws<NullReferenceException>(() => new LorraLor.NewMath().SetSetting(json));
    }
}
