// The rules the wrappers apply before any native call. Every call here is rejected up front, so
// none of them loads the native library.
using System;
using caldevo;
using Xunit;

/// <summary>
/// Each call gets a zero handle, or Some with one broken argument, so the expected code shows which
/// check the wrapper applies and in which order.
/// </summary>
public class WrapperRulesTests
{
    /// <summary>
    /// Copies of the two codes keep the assertions short.
    /// </summary>
    static readonly int Handle = zkfverrdef.MIMERA_ERR_INVALID_HANDLE;
    static readonly int Param = zkfverrdef.MIMERA_ERR_INVALID_PARAM;
    // Any non-zero value passes the wrappers' handle check.
    static readonly IntPtr Some = new IntPtr(1);
    /// <summary>
    /// T has eight bytes, so a valid size runs from 1 to 8; the tests use 0 and 9 as the values
    /// just outside.
    /// </summary>
    static readonly byte[] T = new byte[8];

    [Fact]
    public void ZeroHandleIsReportedAheadOfBadArguments()
    {
        // Most calls below also pass null arrays, zero sizes or a type of 7, yet each returns
        // INVALID_HANDLE, so the handle is checked first.
        int n = 0, m = 0, k = 0, l = 0;
        Assert.Equal(Handle, zkfingervein.SetParameters(IntPtr.Zero, 1, null, 0));
        Assert.Equal(Handle, zkfingervein.GetParameters(IntPtr.Zero, 1, null, ref n));
        Assert.Equal(Handle, zkfingervein.CaptureFingerVeinImage(IntPtr.Zero, null, ref n, null, ref m));
        Assert.Equal(Handle, zkfingervein.CaptureFingerVeinImageAndTemplate(IntPtr.Zero, null, ref n, null, ref m, null, ref k, null, ref l));
        Assert.Equal(Handle, zkfingervein.Verify(IntPtr.Zero, 0, null, 0, null, 0));
        Assert.Equal(Handle, zkfingervein.MergeFPEx(IntPtr.Zero, null, null, null, 0, null, ref n));
        Assert.Equal(Handle, zkfingervein.DBFree(IntPtr.Zero));
        Assert.Equal(Handle, zkfingervein.DBCount(IntPtr.Zero, 7));
        Assert.Equal(Handle, zkfingervein.DBAddEx(IntPtr.Zero, 7, null, null, null, null, 0));
        Assert.Equal(Handle, zkfingervein.DBDel(IntPtr.Zero, 7, null));
        Assert.Equal(Handle, zkfingervein.DBClear(IntPtr.Zero, 7));
        Assert.Equal(Handle, zkfingervein.DBIdentify(IntPtr.Zero, 7, null, 0, null, ref n));
        Assert.Equal(Handle, zkfingervein.DBHybridIdentify(IntPtr.Zero, 7, null, 0, null, 0, null, ref n));
        Assert.Equal(Handle, zkfingervein.SetThreshold(IntPtr.Zero, 0, 0));
        Assert.Equal(Handle, zkfingervein.GetThreshold(IntPtr.Zero, 0, ref n));
    }

    [Fact]
    public void NullArraysAndSizesOutsideOneToLengthAreInvalidParam()
    {
        // ok equals T.Length, over is one past it, and zero is below the lower bound.
        int zero = 0, over = 9, ok = 8, s = 0;
        Assert.Equal(Param, zkfingervein.SetParameters(Some, 1, null, 4));
        Assert.Equal(Param, zkfingervein.SetParameters(Some, 1, T, 0));
        Assert.Equal(Param, zkfingervein.SetParameters(Some, 1, T, 9));
        Assert.Equal(Param, zkfingervein.GetParameters(Some, 1, T, ref zero));
        Assert.Equal(Param, zkfingervein.GetParameters(Some, 1, T, ref over));

        // Each line breaks one buffer or one size and keeps the rest valid.
        Assert.Equal(Param, zkfingervein.CaptureFingerVeinImage(Some, null, ref ok, T, ref ok));
        Assert.Equal(Param, zkfingervein.CaptureFingerVeinImage(Some, T, ref ok, null, ref ok));
        Assert.Equal(Param, zkfingervein.CaptureFingerVeinImage(Some, T, ref over, T, ref ok));
        Assert.Equal(Param, zkfingervein.CaptureFingerVeinImage(Some, T, ref ok, T, ref zero));
        // The combined capture checks its template buffers the same way it checks its image
        // buffers.
        Assert.Equal(Param, zkfingervein.CaptureFingerVeinImageAndTemplate(Some, T, ref ok, T, ref ok, null, ref ok, T, ref ok));
        Assert.Equal(Param, zkfingervein.CaptureFingerVeinImageAndTemplate(Some, T, ref ok, T, ref ok, T, ref ok, null, ref ok));
        Assert.Equal(Param, zkfingervein.CaptureFingerVeinImageAndTemplate(Some, T, ref ok, T, ref over, T, ref ok, T, ref ok));

        // Verify's lengths are plain ints but follow the same rule of one up to the array length.
        Assert.Equal(Param, zkfingervein.Verify(Some, 0, null, 8, T, 8));
        Assert.Equal(Param, zkfingervein.Verify(Some, 0, T, 8, T, 0));
        // With count 1, the second and third templates may be null, so these calls fail on the
        // first template, the output buffer or its size.
        Assert.Equal(Param, zkfingervein.MergeFPEx(Some, null, null, null, 1, T, ref ok));
        Assert.Equal(Param, zkfingervein.MergeFPEx(Some, T, null, null, 1, null, ref ok));
        Assert.Equal(Param, zkfingervein.MergeFPEx(Some, T, null, null, 1, T, ref zero));
        // A null id buffer is rejected for add, delete and identify.
        Assert.Equal(Param, zkfingervein.DBAddEx(Some, 0, null, T, null, null, 1));
        Assert.Equal(Param, zkfingervein.DBDel(Some, 0, null));
        Assert.Equal(Param, zkfingervein.DBIdentify(Some, 0, T, 8, null, ref s));
        Assert.Equal(Param, zkfingervein.DBIdentify(Some, 0, T, 0, T, ref s));
        // Hybrid identify checks its second template and that template's length the same way as
        // the first.
        Assert.Equal(Param, zkfingervein.DBHybridIdentify(Some, 2, T, 8, null, 8, T, ref s));
        Assert.Equal(Param, zkfingervein.DBHybridIdentify(Some, 2, T, 8, T, 0, T, ref s));
    }

    [Fact]
    public void CountMustMatchTheTemplatesPresent()
    {
        int cb = 8;
        // count must equal the number of templates given: 2 with one, 3 with two, and 2 with three
        // all fail.
        Assert.Equal(Param, zkfingervein.MergeFPEx(Some, T, null, null, 2, T, ref cb));
        Assert.Equal(Param, zkfingervein.MergeFPEx(Some, T, T, null, 3, T, ref cb));
        Assert.Equal(Param, zkfingervein.MergeFPEx(Some, T, T, T, 2, T, ref cb));
        // DBAddEx also rejects 4, which is beyond its three slots, and rejects 0 even when
        // templates are present.
        Assert.Equal(Param, zkfingervein.DBAddEx(Some, 0, T, T, null, null, 2));
        Assert.Equal(Param, zkfingervein.DBAddEx(Some, 0, T, T, T, null, 1));
        Assert.Equal(Param, zkfingervein.DBAddEx(Some, 0, T, T, T, T, 4));
        Assert.Equal(Param, zkfingervein.DBAddEx(Some, 0, T, T, null, null, 0));
    }

    [Fact]
    public void StoreTypesAreZeroOrOneAndHybridModesZeroToTwo()
    {
        int s = 0;
        // Store types outside 0 and 1 fail for count, clear, add, delete and identify, and hybrid
        // mode 3 fails too.
        Assert.Equal(Param, zkfingervein.DBCount(Some, 2));
        Assert.Equal(Param, zkfingervein.DBClear(Some, -1));
        Assert.Equal(Param, zkfingervein.DBAddEx(Some, 2, T, T, null, null, 1));
        Assert.Equal(Param, zkfingervein.DBDel(Some, 2, T));
        Assert.Equal(Param, zkfingervein.DBIdentify(Some, 2, T, 8, T, ref s));
        Assert.Equal(Param, zkfingervein.DBHybridIdentify(Some, 3, T, 8, T, 8, T, ref s));
    }

    [Fact]
    public void IntAndByteArrayConvertBothWaysAndLeaveBadBuffersAlone()
    {
        var z = new zkfingervein();
        var buf = new byte[] { 9, 9, 9, 9, 7 };
        // The int is written little-endian, so -2 becomes FE FF FF FF. The fifth byte keeps its 7,
        // so only the first four bytes are touched and longer buffers are accepted.
        Assert.True(z.Int2ByteArray(-2, buf));
        Assert.Equal(new byte[] { 0xFE, 0xFF, 0xFF, 0xFF, 7 }, buf);
        int v = 0;
        Assert.True(z.ByteArray2Int(buf, ref v));
        Assert.Equal(-2, v);
        // 258 is 0x102, stored as 02 01 00 00, and it reads back unchanged.
        Assert.True(z.Int2ByteArray(258, buf) && z.ByteArray2Int(buf, ref v));
        Assert.Equal(258, v);

        var shortBuf = new byte[] { 1, 2, 3 };
        // A buffer shorter than four bytes, or a null one, gives false and is left as it was.
        Assert.False(z.Int2ByteArray(5, shortBuf));
        Assert.Equal(new byte[] { 1, 2, 3 }, shortBuf);
        Assert.False(z.Int2ByteArray(5, null));
        Assert.False(z.ByteArray2Int(shortBuf, ref v));
        Assert.False(z.ByteArray2Int(null, ref v));
        // The failed reads leave v at its last value, 258.
        Assert.Equal(258, v);
    }
}
