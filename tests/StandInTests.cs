// Each job of the library through the public wrappers and the native stand-in from stubs/. The
// stand-in's sensor folder (ZKFV_SENSOR_DIR, set in test.runsettings) is filled by each test with
// images of its own fingers.
using System;
using System.IO;
using System.Linq;
using System.Text;
using caldevo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit makes a new instance for each test, so the constructor's Init and Dispose's Terminate
/// bracket every test. The library state and the sensor folder are shared by the whole process,
/// which is why test parallelization is turned off above.
/// </summary>
public class StandInTests : IDisposable
{
    /// <summary>
    /// Images are Side by Side pixels, 1024 bytes. TemplateCapacity is the buffer size offered for
    /// each template.
    /// </summary>
    const int Side = 32, TemplateCapacity = 1024;
    static readonly string SensorDir = Environment.GetEnvironmentVariable("ZKFV_SENSOR_DIR");
    static readonly zkfingervein Utils = new zkfingervein();
    /// <summary>
    /// Open sets this and Capture reads it. The first test keeps using it after Terminate to check
    /// that old handles fail.
    /// </summary>
    IntPtr dev;

    public StandInTests()
    {
        Assert.Equal(zkfverrdef.MIMERA_ERR_OK, zkfingervein.Init());
    }

    public void Dispose()
    {
        zkfingervein.Terminate();
    }

    // Writes one capture a finger into the sensor folder, in this order; a finger's captures share
    // its pattern and differ by noise.
    static void PlaceFingers(params int[] fingers)
    {
        // The folder is emptied first so files from an earlier test never join this test's
        // captures.
        if (Directory.Exists(SensorDir)) { Directory.Delete(SensorDir, true); }
        Directory.CreateDirectory(SensorDir);
        for (int i = 0; i < fingers.Length; i++)
        {
            // Files are named by capture index in two digits, so name order is placement order.
            // The fingerprint seed is finger*2 and the vein seed is finger*2+1: finger 2 gives
            // patterns 4 and 5, so no pattern repeats across types or fingers.
            File.WriteAllBytes(Path.Combine(SensorDir, $"{i:D2}.fp.pgm"), Image(fingers[i] * 2, i));
            File.WriteAllBytes(Path.Combine(SensorDir, $"{i:D2}.fv.pgm"), Image(fingers[i] * 2 + 1, i));
        }
    }

    static byte[] Image(int pattern, int capture)
    {
        // A seeded Random gives the same shape for the same pattern. The noise seed comes from the
        // capture index, so each capture differs.
        var shape = new Random(pattern);
        var noise = new Random(1000 + capture);
        // Each pixel is a shape value from 0 to 199, plus noise from -20 to 20, plus 20. It stays
        // within 0 to 239, so the byte cast never wraps.
        var pixels = Enumerable.Range(0, Side * Side).Select(_ => (byte)(shape.Next(200) + noise.Next(-20, 21) + 20));
        // The result is a binary PGM: a text header, then Side*Side raw pixels.
        return Encoding.ASCII.GetBytes($"P5\n{Side} {Side}\n255\n").Concat(pixels).ToArray();
    }

    IntPtr Open(params int[] fingers)
    {
        PlaceFingers(fingers);
        dev = zkfingervein.OpenDevice(0);
        Assert.NotEqual(IntPtr.Zero, dev);
        return dev;
    }

    (byte[] fp, byte[] fv) Capture()
    {
        // The image buffers hold exactly the pixel count. The returned image has no header, as the
        // TakeLast comparison in the capture-order test shows.
        int cbFP = Side * Side, cbFV = Side * Side, cbFPT = TemplateCapacity, cbFVT = TemplateCapacity;
        byte[] fpT = new byte[cbFPT], fvT = new byte[cbFVT];
        Assert.Equal(zkfverrdef.MIMERA_ERR_OK, zkfingervein.CaptureFingerVeinImageAndTemplate(dev,
            new byte[cbFP], ref cbFP, new byte[cbFV], ref cbFV, fpT, ref cbFPT, fvT, ref cbFVT));
        return (fpT.Take(cbFPT).ToArray(), fvT.Take(cbFVT).ToArray());
    }

    /// <summary>
    /// Passes one to three templates. ElementAtOrDefault fills missing slots with null, and
    /// t.Length is the count. Returns the number the store wrote into id.
    /// </summary>
    int Add(IntPtr db, int type, params byte[][] t)
    {
        var id = new byte[4];
        Assert.Equal(zkfverrdef.MIMERA_ERR_OK, zkfingervein.DBAddEx(db, type, id, t[0], t.ElementAtOrDefault(1), t.ElementAtOrDefault(2), t.Length));
        int value = 0;
        Assert.True(Utils.ByteArray2Int(id, ref value));
        return value;
    }

    [Fact]
    public void InitOnceAndTerminateEndsTheStartedState()
    {
        Open(1);
        // Init while already started reports ALREADY_INIT. After Terminate, device and store calls
        // fail until Init runs again.
        Assert.Equal(zkfverrdef.MIMERA_ERR_ALREADY_INIT, zkfingervein.Init());
        Assert.Equal(zkfverrdef.MIMERA_ERR_OK, zkfingervein.Terminate());
        Assert.Equal(zkfverrdef.MIMERA_ERR_INIT, zkfingervein.GetDeviceCount());
        Assert.Equal(IntPtr.Zero, zkfingervein.OpenDevice(0));
        Assert.Equal(IntPtr.Zero, zkfingervein.DBInit(dev));
        Assert.Equal(zkfverrdef.MIMERA_ERR_OK, zkfingervein.Init());
        // A handle from before Terminate stays invalid after a new Init.
        Assert.Equal(zkfverrdef.MIMERA_ERR_INVALID_HANDLE, zkfingervein.CloseDevice(dev));
    }

    [Fact]
    public void VersionWritesItsTextOrTheLengthItNeeds()
    {
        var version = new byte[64];
        int length = version.Length;
        Assert.Equal(zkfverrdef.MIMERA_ERR_OK, zkfingervein.GetSDKVersion(version, ref length));
        // length comes back as the text length without its terminating zero byte, which the next
        // assertion finds at that index.
        Assert.InRange(length, 1, 63);
        Assert.Equal(length, Array.IndexOf(version, (byte)0));
        int small = 2;
        // A two-byte buffer is too small, and small is set to that same length, not length plus
        // one.
        Assert.Equal(zkfverrdef.MIMERA_ERR_MEMORY_NOT_ENOUGH, zkfingervein.GetSDKVersion(new byte[2], ref small));
        Assert.Equal(length, small);
    }

    [Fact]
    public void TheSensorFolderIsTheOneDevice()
    {
        Open(1);
        Assert.Equal(1, zkfingervein.GetDeviceCount());
        // Only index 0 exists. After closing, both the same handle and a zero handle are invalid,
        // and removing the folder removes the device.
        Assert.Equal(IntPtr.Zero, zkfingervein.OpenDevice(1));
        Assert.Equal(zkfverrdef.MIMERA_ERR_OK, zkfingervein.CloseDevice(dev));
        Assert.Equal(zkfverrdef.MIMERA_ERR_INVALID_HANDLE, zkfingervein.CloseDevice(dev));
        Assert.Equal(zkfverrdef.MIMERA_ERR_INVALID_HANDLE, zkfingervein.CloseDevice(IntPtr.Zero));
        Directory.Delete(SensorDir, true);
        Assert.Equal(0, zkfingervein.GetDeviceCount());
        Assert.Equal(IntPtr.Zero, zkfingervein.OpenDevice(0));
    }

    [Fact]
    public void ParametersAreKeptPerCode()
    {
        Open(1);
        int size = 16;
        var value = new byte[16];
        // Code 3 reports NOT_SUPPORT until something is set. After that it returns those four
        // bytes with size set to 4.
        Assert.Equal(zkfverrdef.MIMERA_ERR_NOT_SUPPORT, zkfingervein.GetParameters(dev, 3, value, ref size));
        Assert.Equal(zkfverrdef.MIMERA_ERR_OK, zkfingervein.SetParameters(dev, 3, new byte[] { 1, 2, 3, 4 }, 4));
        Assert.Equal(zkfverrdef.MIMERA_ERR_OK, zkfingervein.GetParameters(dev, 3, value, ref size));
        Assert.Equal(new byte[] { 1, 2, 3, 4 }, value.Take(size));
        size = 2;
        // Too small a buffer gives MEMORY_NOT_ENOUGH, and size is set to the four bytes needed.
        Assert.Equal(zkfverrdef.MIMERA_ERR_MEMORY_NOT_ENOUGH, zkfingervein.GetParameters(dev, 3, value, ref size));
        Assert.Equal(4, size);
    }

    [Fact]
    public void CaptureTakesTheFingersInNameOrderUntilNoneIsLeft()
    {
        Open(1, 2);
        int small = 10, cbFP = Side * Side, cbFV = Side * Side;
        byte[] fp = new byte[cbFP], fv = new byte[cbFV];
        // The failed capture with a ten-byte image buffer does not use up a finger, since the loop
        // still expects file 00 first.
        Assert.Equal(zkfverrdef.MIMERA_ERR_MEMORY_NOT_ENOUGH, zkfingervein.CaptureFingerVeinImage(dev, new byte[10], ref small, fv, ref cbFV));
        foreach (var i in new[] { 0, 1 })
        {
            // Both sizes are reset on each pass because the previous call overwrote them.
            cbFP = cbFV = Side * Side;
            Assert.Equal(zkfverrdef.MIMERA_ERR_OK, zkfingervein.CaptureFingerVeinImage(dev, fp, ref cbFP, fv, ref cbFV));
            // Only the vein image is compared, against the file without its header.
            Assert.Equal(File.ReadAllBytes(Path.Combine(SensorDir, $"0{i}.fv.pgm")).TakeLast(Side * Side), fv.Take(cbFV));
        }
        // Two placements allow two captures, so a third finds none and gives MIMERA_ERR_CAPTURE.
        Assert.Equal(zkfverrdef.MIMERA_ERR_CAPTURE, zkfingervein.CaptureFingerVeinImage(dev, fp, ref cbFP, fv, ref cbFV));
    }

    [Fact]
    public void VerifyScoresOneFingerHighAndTwoFingersLow()
    {
        // a and b are finger 1 with different noise, and c is finger 2. A match returns a score
        // from 70 to 100, and a mismatch returns the error code for its type.
        Open(1, 1, 2);
        var (a, b, c) = (Capture(), Capture(), Capture());
        Assert.InRange(zkfingervein.Verify(dev, 0, a.fp, a.fp.Length, b.fp, b.fp.Length), 70, 100);
        Assert.InRange(zkfingervein.Verify(dev, 1, a.fv, a.fv.Length, b.fv, b.fv.Length), 70, 100);
        Assert.Equal(zkfverrdef.MIMERA_ERR_VERIFY_FP, zkfingervein.Verify(dev, 0, a.fp, a.fp.Length, c.fp, c.fp.Length));
        Assert.Equal(zkfverrdef.MIMERA_ERR_VERIFY_FV, zkfingervein.Verify(dev, 1, a.fv, a.fv.Length, c.fv, c.fv.Length));
    }

    [Fact]
    public void MergeMakesOneRegistrationTemplateOfThree()
    {
        Open(1, 1, 1, 1);
        var (a, b, c, d) = (Capture(), Capture(), Capture(), Capture());
        int cb = 8;
        var reg = new byte[TemplateCapacity];
        // A cb of 8 is too small. The call sets cb to the size needed, so the second call with the
        // same cb succeeds.
        Assert.Equal(zkfverrdef.MIMERA_ERR_MEMORY_NOT_ENOUGH, zkfingervein.MergeFPEx(dev, a.fp, b.fp, c.fp, 3, reg, ref cb));
        Assert.Equal(zkfverrdef.MIMERA_ERR_OK, zkfingervein.MergeFPEx(dev, a.fp, b.fp, c.fp, 3, reg, ref cb));
        // The merged template has the length of a single capture's template.
        Assert.Equal(a.fp.Length, cb);
        // The merged template scores higher against a fourth capture than capture a alone does,
        // with both compared at length cb.
        Assert.True(zkfingervein.Verify(dev, 0, reg, cb, d.fp, d.fp.Length) > zkfingervein.Verify(dev, 0, a.fp, cb, d.fp, d.fp.Length));
    }

    [Fact]
    public void StoreNumbersEachTypeAndDeletesClearsAndCounts()
    {
        Open(1, 2);
        var (a, b) = (Capture(), Capture());
        var db = zkfingervein.DBInit(dev);
        // A handle that was never opened gives no store.
        Assert.Equal(IntPtr.Zero, zkfingervein.DBInit(new IntPtr(1)));
        // Numbers count from 1 separately for each type. The two fingerprints get 1 and 2, and the
        // first vein entry, added from two templates, gets 1.
        Assert.Equal(new[] { 1, 2, 1 }, new[] { Add(db, 0, a.fp), Add(db, 0, b.fp), Add(db, 1, a.fv, b.fv) });
        Assert.Equal(2, zkfingervein.DBCount(db, 0));
        var one = new byte[4];
        Utils.Int2ByteArray(1, one);
        Assert.Equal(zkfverrdef.MIMERA_ERR_OK, zkfingervein.DBDel(db, 0, one));
        // Deleting a number twice gives DEL_FINGER. The next add gets 3, so the freed number 1 is
        // not reused.
        Assert.Equal(zkfverrdef.MIMERA_ERR_DEL_FINGER, zkfingervein.DBDel(db, 0, one));
        Assert.Equal(1, zkfingervein.DBCount(db, 0));
        Assert.Equal(3, Add(db, 0, a.fp));
        Assert.Equal(zkfverrdef.MIMERA_ERR_OK, zkfingervein.DBClear(db, 0));
        Assert.Equal(0, zkfingervein.DBCount(db, 0));
        // Clearing type 0 leaves the vein entry in place.
        Assert.Equal(1, zkfingervein.DBCount(db, 1));
        Utils.Int2ByteArray(2, one);
        // Vein number 2 was never given out, so deleting it gives DEL_VEIN.
        Assert.Equal(zkfverrdef.MIMERA_ERR_DEL_VEIN, zkfingervein.DBDel(db, 1, one));
        Assert.Equal(zkfverrdef.MIMERA_ERR_OK, zkfingervein.DBFree(db));
        // After DBFree, the store handle is invalid.
        Assert.Equal(zkfverrdef.MIMERA_ERR_INVALID_HANDLE, zkfingervein.DBCount(db, 0));
    }

    // Enrols fingers 1 and 2 for both types, then captures finger 2 again and finger 3, unknown.
    (IntPtr db, (byte[] fp, byte[] fv) known, (byte[] fp, byte[] fv) unknown) Enrol()
    {
        // Because a is added first, finger 2's entries get number 2 in each type, which is the
        // number the identify tests expect.
        Open(1, 2, 2, 3);
        var (a, b) = (Capture(), Capture());
        var db = zkfingervein.DBInit(dev);
        foreach (var f in new[] { a, b }) { Add(db, 0, f.fp); Add(db, 1, f.fv); }
        return (db, Capture(), Capture());
    }

    [Fact]
    public void IdentifyFindsTheEnrolledNumberOfEachType()
    {
        var (db, known, unknown) = Enrol();
        var id = new byte[4];
        int score = 0, value = 0;
        Assert.Equal(zkfverrdef.MIMERA_ERR_OK, zkfingervein.DBIdentify(db, 0, known.fp, known.fp.Length, id, ref score));
        Assert.True(Utils.ByteArray2Int(id, ref value) && value == 2 && score >= 70);
        Assert.Equal(zkfverrdef.MIMERA_ERR_OK, zkfingervein.DBIdentify(db, 1, known.fv, known.fv.Length, id, ref score));
        Assert.True(Utils.ByteArray2Int(id, ref value) && value == 2 && score >= 70);
        // A probe with no match returns the not-found code of its type.
        Assert.Equal(zkfverrdef.MIMERA_ERR_VERIFY_FP, zkfingervein.DBIdentify(db, 0, unknown.fp, unknown.fp.Length, id, ref score));
        Assert.Equal(zkfverrdef.MIMERA_ERR_VERIFY_FV, zkfingervein.DBIdentify(db, 1, unknown.fv, unknown.fv.Length, id, ref score));
    }

    [Fact]
    public void HybridIdentifyFusesBothScoresOfOneNumber()
    {
        var (db, known, unknown) = Enrol();
        var id = new byte[4];
        int score = 0, value = 0;
        // Modes 0, 1 and 2 all find number 2 from the known finger's pair of templates.
        foreach (var mode in new[] { 0, 1, 2 })
        {
            Assert.Equal(zkfverrdef.MIMERA_ERR_OK, zkfingervein.DBHybridIdentify(db, mode, known.fp, known.fp.Length, known.fv, known.fv.Length, id, ref score));
            Assert.True(Utils.ByteArray2Int(id, ref value) && value == 2 && score >= 70);
        }
        // Pairing finger 2's fingerprint with finger 3's vein makes mode 2 fail with
        // MIMERA_ERR_FAIL.
        Assert.Equal(zkfverrdef.MIMERA_ERR_FAIL, zkfingervein.DBHybridIdentify(db, 2, known.fp, known.fp.Length, unknown.fv, unknown.fv.Length, id, ref score));
    }

    [Fact]
    public void ThresholdsAreKeptPerCodeAndDecideIdentify()
    {
        var (db, known, _) = Enrol();
        int value = 0, score = 0;
        Assert.Equal(zkfverrdef.MIMERA_ERR_OK, zkfingervein.GetThreshold(db, 1, ref value));
        // The vein threshold, code 1, starts at 70 in a fresh store.
        Assert.Equal(70, value);
        // 101 is above 100, the highest score the verify test accepts, so even the known finger's
        // vein is then rejected.
        Assert.Equal(zkfverrdef.MIMERA_ERR_OK, zkfingervein.SetThreshold(db, 1, 101));
        Assert.Equal(zkfverrdef.MIMERA_ERR_OK, zkfingervein.GetThreshold(db, 1, ref value));
        Assert.Equal(101, value);
        Assert.Equal(zkfverrdef.MIMERA_ERR_VERIFY_FV, zkfingervein.DBIdentify(db, 1, known.fv, known.fv.Length, new byte[4], ref score));
        // Codes 3 and -1 are rejected for both setting and reading.
        Assert.Equal(zkfverrdef.MIMERA_ERR_INVALID_PARAM, zkfingervein.SetThreshold(db, 3, 50));
        Assert.Equal(zkfverrdef.MIMERA_ERR_INVALID_PARAM, zkfingervein.GetThreshold(db, -1, ref value));
    }
}
