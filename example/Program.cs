// The library's start: the flow of src/zkfingervein.cs from version to Terminate, printing each
// result code. The sensor is the folder named by ZKFV_SENSOR_DIR (see README.md).
using System;
using System.Linq;
using caldevo;

static class Program
{
    /// <summary>
    /// Prints the call name with its result code and hands the code back unchanged, so a result can
    /// be logged and tested in one expression, as the device count check below does.
    /// </summary>
    static int Show(string call, int result)
    {
        Console.WriteLine($"{call}: {result}");
        return result;
    }

    static int Main()
    {
        var version = new byte[64];
        // The buffer's size goes in through length. After the call, length is read as the number
        // of text bytes, and Math.Max keeps a negative value from making GetString throw.
        int length = version.Length;
        Show("GetSDKVersion", zkfingervein.GetSDKVersion(version, ref length));
        Console.WriteLine($"  version {System.Text.Encoding.ASCII.GetString(version, 0, Math.Max(length, 0))}");
        Show("Init", zkfingervein.Init());
        // A count of zero or a negative result code both stop the run. Terminate is called first
        // so the Init above is undone.
        if (Show("GetDeviceCount", zkfingervein.GetDeviceCount()) <= 0)
        {
            Console.WriteLine("No device: set ZKFV_SENSOR_DIR to a sensor folder.");
            zkfingervein.Terminate();
            return 1;
        }
        IntPtr dev = zkfingervein.OpenDevice(0);
        Console.WriteLine($"OpenDevice: {(dev == IntPtr.Zero ? "failed" : "opened")}");
        // A zero handle means the open failed, and Terminate runs before the early return, as in
        // the no-device case.
        if (dev == IntPtr.Zero) { zkfingervein.Terminate(); return 1; }

        // Int2ByteArray and ByteArray2Int are instance methods, so one instance is kept only for
        // converting between an int and four bytes.
        var utils = new zkfingervein();
        var param = new byte[4];
        utils.Int2ByteArray(1, param);
        Show("SetParameters", zkfingervein.SetParameters(dev, 1, param, param.Length));
        // cbParam carries the buffer's capacity in, and param is reused so the value set above is
        // read back into the same four bytes.
        int cbParam = param.Length, paramValue = 0;
        Show("GetParameters", zkfingervein.GetParameters(dev, 1, param, ref cbParam));
        utils.ByteArray2Int(param, ref paramValue);
        Console.WriteLine($"  parameter 1 = {paramValue}");

        IntPtr db = zkfingervein.DBInit(dev);
        Console.WriteLine($"DBInit: {(db == IntPtr.Zero ? "failed" : "store ready")}");
        int threshold = 0;
        // Threshold code 2 is set to 75 and read back; the same number 2 is passed later to
        // DBHybridIdentify.
        Show("SetThreshold", zkfingervein.SetThreshold(db, 2, 75));
        Show("GetThreshold", zkfingervein.GetThreshold(db, 2, ref threshold));
        Console.WriteLine($"  hybrid threshold = {threshold}");

        // Enrol two fingers: three captures each, merged per type and added to the store.
        var ids = new int[2];
        byte[] lastFP = null;
        for (int finger = 0; finger < 2; finger++)
        {
            // Each finger gets three captures. The fingerprint and vein templates are split into
            // two lists, and each list of three goes through Merge, which reads exactly three
            // entries.
            var captures = Enumerable.Range(0, 3).Select(_ => Capture(dev)).ToArray();
            byte[] fp = Merge(dev, captures.Select(c => c.fp).ToArray()), fv = Merge(dev, captures.Select(c => c.fv).ToArray());
            var fpid = new byte[4];
            var fvid = new byte[4];
            // One template goes in per add, so the second and third slots are null and the count
            // is 1. The store writes the number it gives into the four-byte id array.
            Show("DBAddEx fingerprint", zkfingervein.DBAddEx(db, 0, fpid, fp, null, null, 1));
            Show("DBAddEx vein", zkfingervein.DBAddEx(db, 1, fvid, fv, null, null, 1));
            // Only fingerprint numbers are kept in ids, for deleting the first finger further
            // down.
            utils.ByteArray2Int(fpid, ref ids[finger]);
            int veinId = 0;
            utils.ByteArray2Int(fvid, ref veinId);
            Console.WriteLine($"  finger {finger + 1}: fingerprint number {ids[finger]}, vein number {veinId}");
            // After the loop this holds the second finger's merged fingerprint, used as the stored
            // side of Verify.
            lastFP = fp;
        }
        Show("DBCount fingerprint", zkfingervein.DBCount(db, 0));
        Show("DBCount vein", zkfingervein.DBCount(db, 1));

        // A fresh capture, searched by each kind of identify and checked 1:1.
        var probe = Capture(dev);
        var id = new byte[4];
        int score = 0, number = 0;
        foreach (var type in new[] { 0, 1 })
        {
            var template = type == 0 ? probe.fp : probe.fv;
            // id and score are reused by both types and by the hybrid search, so each printed
            // number comes from the call just before it.
            Show($"DBIdentify type {type}", zkfingervein.DBIdentify(db, type, template, template.Length, id, ref score));
            utils.ByteArray2Int(id, ref number);
            Console.WriteLine($"  number {number}, score {score}");
        }
        Show("DBHybridIdentify", zkfingervein.DBHybridIdentify(db, 2, probe.fp, probe.fp.Length, probe.fv, probe.fv.Length, id, ref score));
        utils.ByteArray2Int(id, ref number);
        Console.WriteLine($"  number {number}, score {score}");
        Show("Verify", zkfingervein.Verify(dev, 0, lastFP, lastFP.Length, probe.fp, probe.fp.Length));

        var first = new byte[4];
        // DBDel takes the number as four bytes, so the int kept from enrolment is converted back.
        utils.Int2ByteArray(ids[0], first);
        Show("DBDel", zkfingervein.DBDel(db, 0, first));
        // Teardown runs in the reverse order of setup: store contents, store, device, library.
        Show("DBClear fingerprint", zkfingervein.DBClear(db, 0));
        Show("DBClear vein", zkfingervein.DBClear(db, 1));
        Show("DBFree", zkfingervein.DBFree(db));
        Show("CloseDevice", zkfingervein.CloseDevice(dev));
        Show("Terminate", zkfingervein.Terminate());
        return 0;
    }

    static (byte[] fp, byte[] fv) Capture(IntPtr dev)
    {
        // Each size starts as its buffer's capacity and comes back as the length written. The two
        // image buffers are discarded after the call.
        int cbFPImage = 65536, cbFVImage = 65536, cbFP = 2048, cbFV = 2048;
        byte[] fp = new byte[cbFP], fv = new byte[cbFV];
        Show("CaptureFingerVeinImageAndTemplate", zkfingervein.CaptureFingerVeinImageAndTemplate(dev,
            new byte[cbFPImage], ref cbFPImage, new byte[cbFVImage], ref cbFVImage, fp, ref cbFP, fv, ref cbFV));
        // Templates are cut to their returned lengths so later calls receive exact sizes.
        return (fp.Take(cbFP).ToArray(), fv.Take(cbFV).ToArray());
    }

    static byte[] Merge(IntPtr dev, byte[][] t)
    {
        // Merge needs at least three templates in t and always asks for a merge of three. The
        // result is trimmed to the length written back into cb.
        int cb = 2048;
        var reg = new byte[cb];
        Show("MergeFPEx", zkfingervein.MergeFPEx(dev, t[0], t[1], t[2], 3, reg, ref cb));
        return reg.Take(cb).ToArray();
    }
}
