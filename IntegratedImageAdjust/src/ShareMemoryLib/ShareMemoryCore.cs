using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Threading.Tasks;
using LorviZa.Utilities;

namespace LorviZa.ShareMemoryLib
{
    /// <summary>
    /// The program's end of the two-way shared memory with the 3D viewer. The layout is the
    /// viewer's (LorviZa.View3D ShareMemoryCore): each direction is a file mapping that starts with the read
    /// index and the write index (4 bytes each), followed by slots of a 4-byte length and a data
    /// unit; a writer that would pass the end starts again at slot 0. A named semaphore guards each
    /// mapping. Messages are BinaryFormatter-serialized ShareMemoryMessage objects. The program
    /// is the side that opens the link: it makes the names and passes them to the viewer in the
    /// link message.
    /// </summary>
    public class ShareMemoryCore
    {
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr CreateFileMapping(int hFile, IntPtr lpAttributes, uint flProtect, uint dwMaxSizeHi, uint dwMaxSizeLow, string lpName);

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr OpenFileMapping(int dwDesiredAccess, [MarshalAs(UnmanagedType.Bool)] bool bInheritHandle, string lpName);

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr MapViewOfFile(IntPtr hFileMapping, uint dwDesiredAccess, uint dwFileOffsetHigh, uint dwFileOffsetLow, uint dwNumberOfBytesToMap);

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        private static extern bool UnmapViewOfFile(IntPtr pvBaseAddress);

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        private static extern bool CloseHandle(IntPtr handle);

        private const int ERROR_ALREADY_EXISTS = 183;
        private const int FILE_MAP_ALL_ACCESS = 0x0002 | 0x0004;
        private const int PAGE_READWRITE = 0x04;
        private const int memoryHeadLength = 4;
        private const int dataHeadLength = 4;
        private const char linkMessageSpt = '|';
        private const string linkMessageHead = "LinkMessage";
        private const char linkMessageHeadSpt = ':';

        private readonly uint sharedMemoryLength;
        private readonly int dataUnitLength;
        private string readSemaphoreName;
        private string readFileName;
        private string writeSemaphoreName;
        private string writeFileName;
        private IntPtr readFile = IntPtr.Zero;
        private IntPtr writeFile = IntPtr.Zero;
        private IntPtr readData = IntPtr.Zero;
        private IntPtr writeData = IntPtr.Zero;
        private Semaphore semRead;
        private Semaphore semWrite;
        private CancellationTokenSource source;
        private bool isInit;

        public ConcurrentQueue<ShareMemoryMessage> MessageQueue { get; } = new ConcurrentQueue<ShareMemoryMessage>();

        public ShareMemoryCore(uint memoryLength, int dataUnitLength)
        {
            this.sharedMemoryLength = memoryLength;
            this.dataUnitLength = dataUnitLength;
        }

        /// <summary>
        /// Makes the names of the mappings and semaphores and returns the link message that the
        /// viewer takes on its command line. The viewer reads the first pair as its read side and
        /// the second as its write side; the last four names are the large-file mappings, which
        /// the viewer opens itself.
        /// </summary>
        public string SendSharingMemoryLinkMessage()
        {
            writeSemaphoreName = Guid.NewGuid().ToString("N");
            writeFileName = Guid.NewGuid().ToString("N");
            readSemaphoreName = Guid.NewGuid().ToString("N");
            readFileName = Guid.NewGuid().ToString("N");
            var names = new[] { writeSemaphoreName, writeFileName, readSemaphoreName, readFileName }
                .Concat(Enumerable.Range(0, 4).Select(_ => Guid.NewGuid().ToString("N")));
            return string.Join(linkMessageHeadSpt.ToString(), linkMessageHead, string.Join(linkMessageSpt.ToString(), names));
        }

        private IntPtr CreateSharedMemoryFile(string name)
        {
            IntPtr result = CreateFileMapping(-1, IntPtr.Zero, PAGE_READWRITE, 0, sharedMemoryLength, name);
            if (Marshal.GetLastWin32Error() == ERROR_ALREADY_EXISTS)
            {
                result = OpenFileMapping(FILE_MAP_ALL_ACCESS, false, name);
            }
            return result;
        }

        private static Semaphore CreateSemaphore(string name)
        {
            try
            {
                return Semaphore.OpenExisting(name);
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                return new Semaphore(1, 1, name);
            }
        }

        /// <summary>Creates and maps both directions; 0 when done, -1 when a mapping fails.</summary>
        public int Initialize()
        {
            isInit = false;
            readFile = CreateSharedMemoryFile(readFileName);
            writeFile = CreateSharedMemoryFile(writeFileName);
            if (readFile == IntPtr.Zero || writeFile == IntPtr.Zero)
            {
                return -1;
            }
            readData = MapViewOfFile(readFile, FILE_MAP_ALL_ACCESS, 0, 0, sharedMemoryLength);
            writeData = MapViewOfFile(writeFile, FILE_MAP_ALL_ACCESS, 0, 0, sharedMemoryLength);
            if (readData == IntPtr.Zero || writeData == IntPtr.Zero)
            {
                return -1;
            }
            semRead = CreateSemaphore(readSemaphoreName);
            semWrite = CreateSemaphore(writeSemaphoreName);
            source = new CancellationTokenSource();
            isInit = true;
            return 0;
        }

        /// <summary>Slot offset of an index, or 0 when a slot there would pass the end.</summary>
        private int SlotIndex(int index)
        {
            return dataUnitLength + dataHeadLength + index + 2 * memoryHeadLength > sharedMemoryLength ? 0 : index;
        }

        /// <summary>Writes one message; false when the link is not open, the message is too big or the viewer has not yet read the slot ahead.</summary>
        public bool Write(object message)
        {
            if (!isInit)
            {
                return false;
            }
            byte[] data;
            using (var stream = new MemoryStream())
            {
                var formatter = new BinaryFormatter { Binder = new ShareMemorySerializationBinder() };
                formatter.Serialize(stream, message);
                data = stream.ToArray();
            }
            if (data.Length > dataUnitLength)
            {
                return false;
            }
            semWrite.WaitOne();
            try
            {
                int index = SlotIndex(Marshal.ReadInt32(writeData + memoryHeadLength));
                if (SlotIndex(index + dataHeadLength + dataUnitLength) == SlotIndex(Marshal.ReadInt32(writeData)))
                {
                    return false;
                }
                IntPtr slot = writeData + 2 * memoryHeadLength + index;
                Marshal.WriteInt32(slot, data.Length);
                Marshal.Copy(data, 0, slot + dataHeadLength, data.Length);
                Marshal.WriteInt32(writeData + memoryHeadLength, index + dataHeadLength + dataUnitLength);
            }
            finally
            {
                semWrite.Release();
            }
            return true;
        }

        /// <summary>Reads the next message, if the viewer wrote one.</summary>
        private bool Read(out ShareMemoryMessage message)
        {
            message = null;
            byte[] data = null;
            semRead.WaitOne();
            try
            {
                int readIndex = Marshal.ReadInt32(readData);
                int writeIndex = Marshal.ReadInt32(readData + memoryHeadLength);
                if (readIndex == writeIndex)
                {
                    return false;
                }
                int index = SlotIndex(readIndex);
                data = new byte[dataUnitLength];
                Marshal.Copy(readData + 2 * memoryHeadLength + index + dataHeadLength, data, 0, dataUnitLength);
                Marshal.WriteInt32(readData, index + dataHeadLength + dataUnitLength);
            }
            finally
            {
                semRead.Release();
            }
            try
            {
                using (var stream = new MemoryStream(data))
                {
                    var formatter = new BinaryFormatter { Binder = new ShareMemorySerializationBinder() };
                    message = formatter.Deserialize(stream) as ShareMemoryMessage;
                }
            }
            catch (SerializationException ex)
            {
                LogUtils.Error(ex.Message, ex);
            }
            return message != null;
        }

        /// <summary>Starts the thread that moves the viewer's messages into MessageQueue.</summary>
        public void ReadTask()
        {
            CancellationToken token = source.Token;
            Task.Run(() =>
            {
                while (!token.IsCancellationRequested && isInit)
                {
                    if (Read(out ShareMemoryMessage message))
                    {
                        MessageQueue.Enqueue(message);
                    }
                    Thread.Sleep(5);
                }
            }, token);
        }

        public void Release()
        {
            if (!isInit)
            {
                return;
            }
            isInit = false;
            source.Cancel();
            UnmapViewOfFile(readData);
            UnmapViewOfFile(writeData);
            CloseHandle(readFile);
            CloseHandle(writeFile);
        }
    }

    /// <summary>
    /// Finds a serialized type by its full name among the program's assemblies, since the viewer
    /// writes its own assembly's name.
    /// </summary>
    public class ShareMemorySerializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .Select(assembly => assembly.GetType(typeName))
                .FirstOrDefault(type => type != null);
        }
    }
}
