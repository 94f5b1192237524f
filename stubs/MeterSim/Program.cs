// Stand-in for the ultrasonic flow meter (or, with --calbox, the Zero Cal Box) that the program
// talks to over a serial port. It opens a pseudo-terminal, links it at PATH (a name holding
// "COM", e.g. ./COM7) and answers Modbus RTU with 4-byte registers read from meter.txt or
// calbox.txt ("address;value" lines; a value that is no number is text, 4 characters a
// register). Linux only.
//
//   dotnet run --project stubs/MeterSim -- PATH [--calbox] [--badcrc]
//
// Meter: function 3 reads, 16 writes (8-byte echo), 06 echoed; a frame with a bad CRC or for
// another slave is ignored. The slave id is bits 8-15 of 5060. A write to 10103/20103 streams a
// signal (48 chirp, 12 CW, 768 correlation with a histogram header) ending "-20\t-20"; 3034 := 23
// streams the configuration ("address\tvalue" lines), 24 the update history; both set 3034 back
// to 0. Any other 3034 value prints a UART line "NN\t..." every second. A firmware page
// (function 0x46) of a known software type gets the 9-byte reply: the request's first 7 bytes
// (slave, 0x46, page, length, software type) and their CRC; an unknown type gets none. After the
// last page (0xFFFF) the "Version:" number in the image becomes 3003 (DSP 0x14), 5097 (IO 0x17)
// or 4097 (PT 0x19). A write to 3001/3002 (the serial number) is copied into 1000/1001, as the
// meter keeps it there too.
// Zero Cal Box: slave 1; a test number written to 7025 (iTest_Num) returns to 0 after 3 s.
// --badcrc spoils the CRC of every reply.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

static class Program
{
    [StructLayout(LayoutKind.Sequential)]
    struct PollFd
    {
        public int fd;
        public short events;
        public short revents;
    }

    [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
    [DllImport("libc", SetLastError = true)] static extern int grantpt(int fd);
    [DllImport("libc", SetLastError = true)] static extern int unlockpt(int fd);
    [DllImport("libc")] static extern IntPtr ptsname(int fd);
    [DllImport("libc", SetLastError = true)] static extern int open(string path, int flags);
    [DllImport("libc", SetLastError = true)] static extern int tcgetattr(int fd, byte[] termios);
    [DllImport("libc")] static extern void cfmakeraw(byte[] termios);
    [DllImport("libc", SetLastError = true)] static extern int tcsetattr(int fd, int action, byte[] termios);
    [DllImport("libc", SetLastError = true)] static extern int poll([In, Out] PollFd[] fds, uint count, int timeout);
    [DllImport("libc", SetLastError = true)] static extern IntPtr read(int fd, byte[] buffer, UIntPtr count);
    [DllImport("libc", SetLastError = true)] static extern IntPtr write(int fd, byte[] buffer, UIntPtr count);

    const int O_RDWR = 2, O_NOCTTY = 0x100, POLLIN = 1, POLLOUT = 4;

    static readonly Dictionary<int, byte[]> registers = new Dictionary<int, byte[]>();
    static readonly List<byte> image = new List<byte>();
    static int master;
    static bool calbox, badCrc;

    static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: MeterSim PATH [--calbox] [--badcrc]");
            return 1;
        }
        string link = args[0];
        calbox = args.Contains("--calbox");
        badCrc = args.Contains("--badcrc");
        Load(Path.Combine(AppContext.BaseDirectory, calbox ? "calbox.txt" : "meter.txt"));

        master = posix_openpt(O_RDWR | O_NOCTTY);
        if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
        {
            Console.Error.WriteLine("no pseudo-terminal: errno " + Marshal.GetLastWin32Error());
            return 1;
        }
        string device = Marshal.PtrToStringAnsi(ptsname(master));
        // The stand-in keeps the device side open itself, so the program may close and reopen it.
        int keep = open(device, O_RDWR | O_NOCTTY);
        byte[] termios = new byte[256];
        tcgetattr(keep, termios);
        cfmakeraw(termios);
        tcsetattr(keep, 0, termios);
        File.Delete(link);
        File.CreateSymbolicLink(link, device);
        using var onTerm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => File.Delete(link));
        using var onInt = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => File.Delete(link));
        Console.WriteLine(link + " -> " + device + (calbox ? " (Zero Cal Box)" : " (meter)"));

        var buffer = new List<byte>();
        var chunk = new byte[512];
        DateTime lastByte = DateTime.Now, lastPrint = DateTime.Now, testEnd = DateTime.MaxValue;
        int printCount = 0;
        while (true)
        {
            var fds = new[] { new PollFd { fd = master, events = POLLIN } };
            if (poll(fds, 1, 20) > 0 && (fds[0].revents & POLLIN) != 0)
            {
                int n = (int)read(master, chunk, (UIntPtr)chunk.Length);
                if (n > 0)
                {
                    buffer.AddRange(chunk.Take(n));
                    lastByte = DateTime.Now;
                }
            }
            byte[] frame;
            while ((frame = NextFrame(buffer)) != null)
            {
                if (Crc(frame, frame.Length - 2).SequenceEqual(frame.Skip(frame.Length - 2)) && frame[0] == SlaveId())
                {
                    Handle(frame);
                    if (calbox && Value(7025) != 0 && testEnd == DateTime.MaxValue)
                        testEnd = DateTime.Now.AddSeconds(3);
                }
            }
            // A frame that stays incomplete is dropped, so the next request starts clean.
            if (buffer.Count > 0 && (DateTime.Now - lastByte).TotalMilliseconds > 200)
                buffer.Clear();
            if (DateTime.Now > testEnd)
            {
                Set(7025, 0);
                testEnd = DateTime.MaxValue;
            }
            float printout = calbox ? 0 : Value(3034);
            if (printout != 0 && buffer.Count == 0 && (DateTime.Now - lastPrint).TotalSeconds >= 1)
            {
                lastPrint = DateTime.Now;
                string line = string.Format(CultureInfo.InvariantCulture, "{0:00}\t{1}\t{2}\t{3}\n\r", printout, ++printCount, Value(1110), Value(1111));
                var room = new[] { new PollFd { fd = master, events = POLLOUT } };
                // Nobody may be reading the printout; it is dropped rather than blocking the meter.
                if (poll(room, 1, 0) > 0 && (room[0].revents & POLLOUT) != 0)
                    Write(Encoding.ASCII.GetBytes(line));
            }
        }
    }

    /// <summary>
    /// Takes the first whole request off the buffer, or gives null while it is incomplete.
    /// </summary>
    static byte[] NextFrame(List<byte> buffer)
    {
        if (buffer.Count < 2)
            return null;
        int length;
        switch (buffer[1])
        {
            case 3:
            case 6:
                length = 8;
                break;
            case 0x10:
                length = buffer.Count < 7 ? int.MaxValue : 9 + buffer[6];
                break;
            case 0x46:
                length = buffer.Count < 6 ? int.MaxValue : 9 + (buffer[4] << 8 | buffer[5]);
                break;
            default:
                buffer.Clear();
                return null;
        }
        if (buffer.Count < length)
            return null;
        byte[] frame = buffer.Take(length).ToArray();
        buffer.RemoveRange(0, length);
        return frame;
    }

    static void Handle(byte[] f)
    {
        int address = f[2] << 8 | f[3], count = f[4] << 8 | f[5];
        switch (f[1])
        {
            case 3:
                if (count < 1 || count > 62)
                    return;
                Reply(new[] { f[0], (byte)3, (byte)(4 * count) }.Concat(Enumerable.Range(address, count).SelectMany(Get)));
                break;
            case 6:
                Reply(f.Take(6));
                break;
            case 0x10:
                for (int i = 0; i < count; i++)
                    registers[address + i] = f.Skip(7 + 4 * i).Take(4).ToArray();
                Reply(f.Take(6));
                if (!calbox)
                    AfterWrite(address, count);
                break;
            case 0x46:
                int page = address, type = f[6];
                image.AddRange(f.Skip(7).Take(count));
                if (type != 0x14 && type != 0x17 && type != 0x19)
                    return;
                if (page == 0xFFFF)
                {
                    string text = Encoding.ASCII.GetString(image.ToArray());
                    int start = text.IndexOf("Version:") + 8, end = start < 8 ? -1 : text.IndexOf('\0', start);
                    if (end > start && float.TryParse(text.Substring(start, end - start), NumberStyles.Float, CultureInfo.InvariantCulture, out float version))
                        Set(type == 0x14 ? 3003 : type == 0x17 ? 5097 : 4097, version);
                    image.Clear();
                }
                Reply(f.Take(7));
                break;
        }
    }

    /// <summary>
    /// The text downloads and the UART printout that a write starts, and the serial number copy.
    /// </summary>
    static void AfterWrite(int address, int count)
    {
        foreach (int serialRegister in new[] { 3001, 3002 })
        {
            if (serialRegister >= address && serialRegister < address + count)
                registers[serialRegister - 2001] = Get(serialRegister);
        }
        foreach (int signalRegister in new[] { 10103, 20103 })
        {
            if (signalRegister >= address && signalRegister < address + count)
                Write(Encoding.ASCII.GetBytes(Signal(Value(signalRegister))));
        }
        if (3034 >= address && 3034 < address + count && (Value(3034) == 23 || Value(3034) == 24))
        {
            Write(Encoding.ASCII.GetBytes(Value(3034) == 23 ? Configuration() : History()));
            Set(3034, 0);
        }
    }

    static string Signal(float kind)
    {
        var text = new StringBuilder();
        if (kind == 768)
            text.Append("Hist up\tHist down\tTop up\tTop down\n\r<DIAGNOSTICS>\n\rBIN_MAX_NUMBER\t256\n\r<END_OF_DIAGNOSTICS>\n\r");
        for (int i = 0; i < 256; i++)
        {
            double envelope = Math.Exp(-Math.Pow((i - 128) / 24.0, 2));
            double wave = kind == 768 ? 1 : Math.Cos(i * (kind == 12 ? 0.8 : 0.3 + i * 0.002));
            text.AppendFormat("{0}\t{1}\t{2}\t{3}\n\r", (int)(2000 * envelope * wave), (int)(1900 * envelope * wave), 128, 131);
        }
        return text.Append("-20\t-20\n\r").ToString();
    }

    static string Configuration()
    {
        var text = new StringBuilder();
        int[,] blocks = { { 1000, 1123 }, { 1150, 1155 }, { 2000, 2030 }, { 3000, 3061 }, { 4000, 4127 }, { 5000, 5122 }, { 10000, 10212 }, { 20000, 20212 } };
        for (int b = 0; b < blocks.GetLength(0); b++)
        {
            for (int a = blocks[b, 0]; a <= blocks[b, 1]; a++)
                text.Append(a + "\t" + Value(a).ToString(CultureInfo.InvariantCulture) + "\n\r");
        }
        return text.ToString();
    }

    static string History()
    {
        return "2024-05-02 10:14:07\t3001\t0 -> 2019\n\r2024-05-02 10:14:09\t3002\t0 -> 123\n\r*** End of Update Records ***\n\r";
    }

    static int SlaveId()
    {
        int id = ((int)Value(5060) >> 8) & 0xFF;
        return calbox || id == 0 ? 1 : id;
    }

    static byte[] Get(int address)
    {
        return registers.TryGetValue(address, out byte[] value) ? value : new byte[4];
    }

    static float Value(int address)
    {
        return BitConverter.ToSingle(Get(address), 0);
    }

    static void Set(int address, float value)
    {
        registers[address] = BitConverter.GetBytes(value);
    }

    static void Load(string path)
    {
        foreach (string line in File.ReadAllLines(path))
        {
            string[] parts = line.Split(';', 2);
            if (parts.Length < 2 || !int.TryParse(parts[0], out int address))
                continue;
            if (float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
            {
                Set(address, value);
                continue;
            }
            byte[] text = Encoding.ASCII.GetBytes(parts[1]);
            for (int i = 0; i < text.Length; i += 4)
                registers[address + i / 4] = text.Skip(i).Concat(new byte[4]).Take(4).ToArray();
        }
    }

    static void Reply(IEnumerable<byte> body)
    {
        byte[] frame = body.ToArray();
        byte[] crc = Crc(frame, frame.Length);
        if (badCrc)
            crc[0] ^= 0xFF;
        Write(frame.Concat(crc).ToArray());
    }

    static byte[] Crc(byte[] data, int length)
    {
        ushort crc = 0xFFFF;
        for (int i = 0; i < length; i++)
        {
            crc ^= data[i];
            for (int bit = 0; bit < 8; bit++)
                crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
        }
        return new[] { (byte)crc, (byte)(crc >> 8) };
    }

    static void Write(byte[] data)
    {
        for (int done = 0; done < data.Length;)
        {
            byte[] rest = data.Skip(done).ToArray();
            int n = (int)write(master, rest, (UIntPtr)rest.Length);
            if (n <= 0)
                Thread.Sleep(5);
            else
                done += n;
        }
    }
}
