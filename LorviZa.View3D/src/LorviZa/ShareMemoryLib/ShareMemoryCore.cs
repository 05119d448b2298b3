/*
 * Runs a two-way channel between two processes over named Windows shared memory. Each direction
 * has one slotted region for serialized messages and one 50 MB region that holds a single raw byte
 * block. The initiator makes eight GUID names with SendSharingMemoryLinkMessage, and the peer
 * adopts them via ReceiveSharingMemoryLinkMessage with read and write swapped, so each side reads
 * what the other writes. Initialize must follow to map the four regions and open one named
 * semaphore per region. ReadTask then starts a task that polls for messages into MessageQueue, and
 * Release stops polling and unmaps and closes the regions.
 */
using System;
using System.Buffers.Text;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Reflection.Emit;
using System.Threading;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reflection;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;

namespace LorviZa.ShareMemoryLib
{
    #region 双向共享内存实现
    /// <summary>
    /// P/Invoke declarations for the Kernel32 file-mapping and handle functions that
    /// ShareMemoryCore calls; it holds no logic of its own.
    /// </summary>
    public class ShareMemoryCoreLib
    {
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr CreateFileMapping(int hFile, IntPtr lpAttributes, uint flProtect, uint dwMaxSizeHi, uint dwMaxSizeLow, string lpName);

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr OpenFileMapping(int dwDesiredAccess, [MarshalAs(UnmanagedType.Bool)] bool bInheritHandle, string lpName);

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr MapViewOfFile(IntPtr hFileMapping, uint dwDesiredAccess, uint dwFileOffsetHigh, uint dwFileOffsetLow, uint dwNumberOfBytesToMap);

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        public static extern bool UnmapViewOfFile(IntPtr pvBaseAddress);

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        public static extern bool CloseHandle(IntPtr handle);

        [DllImport("kernel32")]
        public static extern int GetLastError();
    }
    /// <summary>
    /// Each message region is laid out as a 4-byte read offset at byte 0, a 4-byte write offset at
    /// byte 4, then fixed slots of dataHeadLength + dateUnitLength bytes, each slot being a 4-byte
    /// payload length followed by the payload. The offsets are byte positions in the slot area and
    /// are stored unwrapped; reader and writer both wrap them with the same bounds check.
    /// </summary>
    public class ShareMemoryCore
    {
        /// <summary>
        /// Win32 error code reported when CreateFileMapping finds a mapping of that name already
        /// present.
        /// </summary>
        private const int ERROR_ALREADY_EXISTS = 183;
        /// <summary>
        /// Combines the write (0x0002) and read (0x0004) view access bits; used both to reopen
        /// existing mappings and to map views.
        /// </summary>
        private const int FILE_MAP_ALL_ACCESS = 0x0002 | 0x0004;
        private const int PAGE_READWRITE = 0x04;
        private const int INVALID_HANDLE_VALUE = -1;
        /// <summary>
        /// Size of each message region including its two 4-byte offsets; the constructor replaces
        /// this default.
        /// </summary>
        private uint sharedMemoryLength = 2048;               //共享内存总长度
        /// <summary>
        /// Fixed size of each large-file region, 50 * 1024 * 1024 bytes; a block plus its 4-byte
        /// length header must fit inside it.
        /// </summary>
        private uint largeFileSharedMemoryLength = 52428800;//最大50MB
        private IntPtr readSharedMemoryFile = IntPtr.Zero;  //映射共享内存文件句柄
        private IntPtr writeSharedMemoryFile = IntPtr.Zero;  //映射共享内存文件句柄
        /// <summary>
        /// Base addresses of the mapped message views; every offset used by Read and Write is
        /// relative to these.
        /// </summary>
        private IntPtr readpwData = IntPtr.Zero;            //共享内存指针
        private IntPtr writepwData = IntPtr.Zero;           //共享内存指针
        private IntPtr readLargeFileSharedMemoryFile = IntPtr.Zero;  //映射共享内存文件句柄
        private IntPtr writeLargeFileSharedMemoryFile = IntPtr.Zero;  //映射共享内存文件句柄
        /// <summary>
        /// Each large-file view holds a 4-byte length followed by that many data bytes.
        /// </summary>
        private IntPtr readLargeFilepwData = IntPtr.Zero;            //共享内存指针
        private IntPtr writeLargeFilepwData = IntPtr.Zero;           //共享内存指针
        private string writeShareMemorySemaphoreName = string.Empty; //信号量名称
        private string readShareMemorySemaphoreName = string.Empty;  //信号量名称
        private string writeSharedMemoryFileName = string.Empty;     //共享内存区域名
        private string readSharedMemoryFileName = string.Empty;      //共享内存区域名
        private string writeLargeFileShareMemorySemaphoreName = string.Empty; //LargeFile信号量名称
        private string readLargeFileShareMemorySemaphoreName = string.Empty;  //LargeFile信号量名称
        private string writeLargeFileSharedMemoryFileName = string.Empty;     //LargeFile共享内存区域名
        private string readLargeFileSharedMemoryFileName = string.Empty;      //LargeFile共享内存区域名
        /// <summary>
        /// The semaphores are named, so each is the same kernel object as the peer's: this side's
        /// read semaphore carries the peer's write semaphore name, making it a cross-process lock
        /// on one region.
        /// </summary>
        private Semaphore semRead;                                      //信号量成员变量,用来保证Read线程安全
        private Semaphore semWrite;                                     //信号量成员变量,用来保证Write线程安全
        private Semaphore semLargeFileRead;                             //LargeFile信号量成员变量,用来保证Read线程安全
        private Semaphore semLargeFileWrite;                            //LargeFile信号量成员变量,用来保证Write线程安全
        /// <summary>
        /// Created by Initialize and cancelled by Release to end the polling loop in ReadMessaeg.
        /// </summary>
        private CancellationTokenSource source;                       //读消息超时解除取消对象
        private Task workThread;
        private bool m_bInit;                       //初始化标志
        private const int memoryHeadLength = 4;    //缓存信令区域头长度 int(4)，表示读或写第几个dataUnit位置
        private const int dataHeadLength = 4;      //数据区信令头长度   int(4)，表示单个数据二进制即byte[]长度
        private const char linkMessageSpt = '|';  // 连接消息分隔符
        private const string linkMessageHead = "LinkMessage";  // 连接消息头标志
        private const char linkMessageHeadSpt = ':';  // 连接消息头分隔符
        private byte[] w_writeIndex;               //写缓存头及读缓存尾索引
        private byte[] w_readIndex;                //写缓存头及读缓存尾索引
        private byte[] r_writeIndex;               //读缓存头及写缓存尾索引
        private byte[] r_readIndex;                //读缓存头及写缓存尾索引
        private byte[] r_readIndex_largefile;      //largefile读缓存
        private byte[] writeLargeFileHeader;       //largefile写缓存
        private byte[] readBytes;          //读信令区
        private byte[] readHeader;         //读信令头
        private byte[] readData;           //读数据
        private byte[] writeBytes;         //写信令区
        private byte[] writeHeader;        //写信令头
        private byte[] writeData;          //写数据
        private byte[] writeReviseIndex;   //写时间戳
        private byte[] readReviseIndex;    //读时间戳
        /// <summary>
        /// Payload capacity of one slot; a slot occupies this plus dataHeadLength bytes.
        /// </summary>
        private int dateUnitLength = 20;   //数据分区单元大小

        /// <summary>
        /// Filled by the polling task and drained by ShareMemoryManager on its update loop;
        /// ConcurrentQueue lets the two threads share it without a lock.
        /// </summary>
        public ConcurrentQueue<ShareMemoryMessage> MessageQueue = new ConcurrentQueue<ShareMemoryMessage>();
        byte[] intToBytesSrc = new byte[4];            //int转byte[]

        /// <summary>
        /// Reused as the ref target of Read by the polling loop, which is its only user.
        /// </summary>
        private object readValue = new object();


        /// <summary>
        /// memoryLength sizes each message region and dataUnitLength each slot's payload, and all
        /// scratch buffers are sized from them here. For example, 2048 and 20 give 24-byte slots in
        /// a 2040-byte slot area.
        /// </summary>
        public ShareMemoryCore(uint memoryLength, int dataUnitLength)
        {
            this.sharedMemoryLength = memoryLength;
            this.dateUnitLength = dataUnitLength;
            this.w_writeIndex = new byte[memoryHeadLength];              //写缓存头及读缓存尾索引
            this.w_readIndex = new byte[memoryHeadLength];               //写缓存头及读缓存尾索引
            this.r_writeIndex = new byte[memoryHeadLength];              //读缓存头及写缓存尾索引
            this.r_readIndex = new byte[memoryHeadLength];               //读缓存头及写缓存尾索引
            this.r_readIndex_largefile = new byte[memoryHeadLength];     //largefile读缓存
            this.writeLargeFileHeader = new byte[memoryHeadLength];      //largefile写缓存
            this.readBytes = new byte[dateUnitLength + dataHeadLength];  //读信令区
            this.readHeader = new byte[dataHeadLength];                 //读信令头
            this.readData = new byte[dateUnitLength];                   //读数据
            this.writeBytes = new byte[dateUnitLength + dataHeadLength];//写信令区
            this.writeHeader = new byte[dataHeadLength];                //写信令头
            this.writeData = new byte[dateUnitLength];                  //写数据
            this.writeReviseIndex = new byte[memoryHeadLength];         //写时间戳
            this.readReviseIndex = new byte[memoryHeadLength];          //读时间戳
        }

        /// <summary>
        /// 发送连接消息（注意：只有主动连接方需要发送，被连接方需接收）
        /// </summary>
        /// <returns>连接消息</returns>
        public string SendSharingMemoryLinkMessage()
        {
            // 写内存和读内存交换
            writeShareMemorySemaphoreName = Guid.NewGuid().ToString("N");
            writeSharedMemoryFileName = Guid.NewGuid().ToString("N");
            readShareMemorySemaphoreName = Guid.NewGuid().ToString("N");
            readSharedMemoryFileName = Guid.NewGuid().ToString("N");
            writeLargeFileShareMemorySemaphoreName = Guid.NewGuid().ToString("N");
            writeLargeFileSharedMemoryFileName = Guid.NewGuid().ToString("N");
            readLargeFileShareMemorySemaphoreName = Guid.NewGuid().ToString("N");
            readLargeFileSharedMemoryFileName = Guid.NewGuid().ToString("N");
            //拼装信号量名称和共享内存区域名称 
            List<string> list = new List<string>() { writeShareMemorySemaphoreName, writeSharedMemoryFileName, readShareMemorySemaphoreName, readSharedMemoryFileName, writeLargeFileShareMemorySemaphoreName, writeLargeFileSharedMemoryFileName, readLargeFileShareMemorySemaphoreName, readLargeFileSharedMemoryFileName };
            // Produces "LinkMessage:" followed by the eight names joined by '|', in the fixed
            // order that ReceiveSharingMemoryLinkMessage reads. "N" GUIDs contain only hex digits,
            // so neither separator can occur inside a name.
            string adrr = string.Join(linkMessageSpt.ToString(), list);
            return string.Join(linkMessageHeadSpt.ToString(), linkMessageHead, adrr);

        }

        /// <summary>
        /// 收到连接消息后进行处理
        /// </summary>
        /// <param name="stringline">连接消息</param>
        public bool ReceiveSharingMemoryLinkMessage(string stringline)
        {
            // Only a string whose first ':' field is exactly "LinkMessage" is accepted; anything
            // else returns false and leaves the names untouched.
            string[] line = stringline.Split(linkMessageHeadSpt);
            //检查收到的消息类型
            if (line[0] == linkMessageHead)
            {
                string[] messageArray = line[1].Split(linkMessageSpt);
                // Each read/write pair is swapped relative to the sender's order, so the sender's
                // write names become this side's read names and both ends use the same regions and
                // semaphores in opposite roles. Fewer than eight '|' fields throws
                // IndexOutOfRangeException.
                readShareMemorySemaphoreName = messageArray[0];
                readSharedMemoryFileName = messageArray[1];
                writeShareMemorySemaphoreName = messageArray[2];
                writeSharedMemoryFileName = messageArray[3];
                readLargeFileShareMemorySemaphoreName = messageArray[4];
                readLargeFileSharedMemoryFileName = messageArray[5];
                writeLargeFileShareMemorySemaphoreName = messageArray[6];
                writeLargeFileSharedMemoryFileName = messageArray[7];
                return true;
            }
            return false;
        }
        /// <summary>
        /// 获取Write的true index
        /// </summary>
        /// <returns></returns>
        private int CalculateWriteIndex(byte[] header)
        {
            // Turns a stored offset into the slot to use, wrapping to 0 when a full slot starting
            // there would run past the region end. With 2048 bytes and 24-byte slots, offset 2016
            // passes (24 + 2016 + 8 = 2048) but 2040 fails (2072 > 2048) and becomes 0.
            int writeBytesIndex = bytesToInt(header);
            if (dateUnitLength + dataHeadLength + writeBytesIndex + w_writeIndex.Length + w_readIndex.Length > sharedMemoryLength)
            {
                return 0;
            }
            return writeBytesIndex;
        }

        /// <summary>
        /// 获取Read的true index
        /// </summary>
        /// <returns></returns>
        private int CalculateReadIndex(byte[] header)
        {
            // Same wrap rule as CalculateWriteIndex, applied to the reader's stored offset so both
            // sides land on the same slot after passing the region end.
            int readBytesIndex = bytesToInt(header);
            if (dateUnitLength + dataHeadLength + readBytesIndex + r_writeIndex.Length + r_readIndex.Length > sharedMemoryLength)
            {
                return 0;
            }
            return readBytesIndex;
        }
        /// <summary>
        /// int转4位字节
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private byte[] intToBytes(int value)
        {
            // Packs little-endian, which matches BitConverter.ToInt32 in bytesToInt on
            // little-endian hardware. A fresh array is returned on each call, so callers may keep
            // the result.
            byte[] intToBytesSrc = new byte[4];
            intToBytesSrc[3] = (byte)((value >> 24) & 0xFF);
            intToBytesSrc[2] = (byte)((value >> 16) & 0xFF);
            intToBytesSrc[1] = (byte)((value >> 8) & 0xFF);
            intToBytesSrc[0] = (byte)(value & 0xFF);
            return intToBytesSrc;
        }
        /// <summary>
        /// 4位字节转int
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        private int bytesToInt(byte[] bytes)
        {
            // Reads the first 4 bytes in the machine's byte order; the array must hold at least 4
            // bytes.
            return BitConverter.ToInt32(bytes,0);
        }
        /// <summary>
        /// 创建共享内存区域
        /// </summary>
        /// <param name="memoryName">名称</param>
        /// <param name="memorySize">大小</param>
        /// <returns></returns>
        private IntPtr CreateSharedMemoryFile(string memoryName, uint memorySize)
        {
            // hFile -1 asks for a mapping backed by the paging file rather than a disk file. If
            // the peer already created a mapping of this name, it is reopened by name, so the side
            // that initializes second attaches to the first side's memory.
            IntPtr result = ShareMemoryCoreLib.CreateFileMapping(-1, IntPtr.Zero, PAGE_READWRITE, 0, memorySize, memoryName);
            // 判断文件是否已经存在
            if (ShareMemoryCoreLib.GetLastError() == ERROR_ALREADY_EXISTS)
            {
                // 如果已经存在则只需要打开
                result = ShareMemoryCoreLib.OpenFileMapping(FILE_MAP_ALL_ACCESS, false, memoryName);
            }
            if (result == IntPtr.Zero)
            {
                return IntPtr.Zero;
            }
            return result;
        }

        /// <summary>
        /// 打开已有的信号量,不存在则创建
        /// </summary>
        /// <param name="semaphoreName"></param>
        /// <returns></returns>
        private Semaphore CreateSemaphore(string semaphoreName)
        {
            // Opening first lets both processes share one kernel object. Any failure to open falls
            // through to creating it with count 1 of max 1, so the semaphore acts as a lock held
            // by one side at a time.
            Semaphore sem = null;
            try
            {
                sem = Semaphore.OpenExisting(semaphoreName);
            }
            catch (Exception)
            {
                sem = new Semaphore(1, 1, semaphoreName);
            }
            return sem;
        }
        /// <summary>
        /// 读消息
        /// </summary>
        /// <param name="targetValue">读到的消息</param>
        /// <returns>是否读到消息</returns>
        public bool Read(ref object targetValue)
        {
            // Returns false until Initialize has succeeded.
            if (m_bInit)
            {
                //申请信号量
                semRead.WaitOne();
                //共享内存中取出数据
                Marshal.Copy(readpwData, r_readIndex, 0, r_readIndex.Length);
                // r_readIndex came from byte 0 and r_writeIndex from byte 4. Equal raw values mean
                // the reader has caught up, so the method releases the lock and returns false.
                Marshal.Copy(readpwData + memoryHeadLength, r_writeIndex, 0, r_writeIndex.Length);
                //当发现索引不相等，说明仍有新数据未被客户端读取，则返回当前读取到的数据
                if (bytesToInt(r_readIndex) != bytesToInt(r_writeIndex))
                {
                    //检查当前并更新下标索引
                    int readBytesIndex = CalculateReadIndex(r_readIndex);
                    //读取readBytes
                    Marshal.Copy(readpwData + r_writeIndex.Length + r_readIndex.Length + readBytesIndex, readBytes, 0, readBytes.Length);
                    //读取readData
                    Marshal.Copy(readpwData + r_writeIndex.Length + r_readIndex.Length + readBytesIndex + dataHeadLength, readData, 0, dateUnitLength);
                    
                    // The position past this slot is stored without wrapping, and the next call
                    // wraps it through CalculateReadIndex, the same way Write does. With 24-byte
                    // slots in 2048 bytes, reading slot 2016 stores 2040, and the next read wraps
                    // 2040 to slot 0.
                    readBytesIndex += readBytes.Length;
                    readReviseIndex = intToBytes(readBytesIndex);
                    //将新的下标及当前客户端的标志写入内存块的头部
                    Marshal.Copy(readReviseIndex, 0, readpwData, memoryHeadLength);
                    semRead.Release();

                    // The semaphore is released before deserializing so the writer is not held up.
                    // The slot's length header is not consulted: the whole dateUnitLength buffer,
                    // padding zeros included, goes to bytesTodata, and a null result still returns
                    // true.
                    targetValue = bytesTodata(readData);
                    return true;
                }
                semRead.Release();
            }

            return false;
        }

        /// <summary>
        /// Read content of Large File
        /// </summary>
        /// <param name="targetBytes"></param>
        /// <returns></returns>
        public bool ReadLargeFile(ref byte[] targetBytes)
        {
            if (m_bInit)
            {
                // Held only while the length and data are copied out, so the peer cannot overwrite
                // the block halfway through.
                semLargeFileRead.WaitOne();
                Marshal.Copy(readLargeFilepwData, r_readIndex_largefile, 0, r_readIndex_largefile.Length);
                // The first 4 bytes are the length written by WriteLargeFile; a fresh paging-file
                // mapping is zero-filled, so 0 means nothing has been written yet.
                var targetLength = BitConverter.ToInt32(r_readIndex_largefile, 0);
                if (targetLength > 0)
                {
                    // The header is left in place, so later calls return the same block again
                    // until the peer writes a new one.
                    targetBytes = new byte[targetLength];
                    Marshal.Copy(readLargeFilepwData + r_readIndex_largefile.Length, targetBytes, 0, targetLength);
                    semLargeFileRead.Release();
                    return true;
                }
                semLargeFileRead.Release();
            }
            return false;
        }

        /// <summary>
        /// 绘制读取消息的线程
        /// </summary>
        private void ReadMessaeg()
        {
            // Polls every 5 ms until Release clears m_bInit or cancels source. Each pass moves at
            // most one message into MessageQueue, and a null from failed deserialization is queued
            // as is.
            while (!source.IsCancellationRequested && m_bInit)
            {
                if (Read(ref readValue))
                {
                    MessageQueue.Enqueue((ShareMemoryMessage)readValue);
                }
                Thread.Sleep(5);
            }

        }

        /// <summary>
        /// 向共享内存中写入数据
        /// </summary>
        /// <param name="datas">待写入的字节数据</param>
        private bool Write(byte[] datas)
        {
            if (m_bInit)
            {
                //申请信号量
                semWrite.WaitOne();
                //读取当前写下标索引值至w_writeIndex
                Marshal.Copy(writepwData + memoryHeadLength, w_writeIndex, 0, w_writeIndex.Length);
                // writeHeader becomes the payload length. The next check rejects any payload
                // longer than dateUnitLength: with 20-byte slots, 20 bytes fits (24 ≤ 24) and 21
                // does not.
                writeData = datas;
                writeHeader = intToBytes(writeData.Length);
                //wirte至writeBytes
                if (writeData.Length + writeHeader.Length > dateUnitLength + dataHeadLength)
                {
                    semWrite.Release();
                    return false;
                }
                // Slot for this message after wrapping the writer's stored offset.
                int writeBytesIndex = CalculateWriteIndex(w_writeIndex);
                Marshal.Copy(writepwData, w_readIndex, 0, w_readIndex.Length);
                // Full check: if the slot after this one is the reader's current slot, the write
                // is refused, so one slot always stays empty to tell a full region from an empty
                // one (equal offsets). With 85 slots of 24 bytes in 2048 bytes, at most 84
                // messages can be pending.
                if (CalculateWriteIndex(intToBytes(writeBytesIndex + writeBytes.Length)) == CalculateWriteIndex(w_readIndex))
                {
                    semWrite.Release();
                    return false;
                }
                // Zeroing removes leftovers of a longer earlier message, so the slot holds only
                // this length and payload followed by zeros.
                Array.Clear(writeBytes, 0, writeBytes.Length);
                Array.Copy(writeHeader, writeBytes, dataHeadLength);
                Array.Copy(writeData, 0, writeBytes, dataHeadLength, writeData.Length);
                //将writeBytes中的数据Copy至内存区中
                Marshal.Copy(writeBytes, 0, writepwData + w_writeIndex.Length + w_readIndex.Length + writeBytesIndex, writeBytes.Length);
                writeBytesIndex += writeBytes.Length;
                // The unwrapped end offset goes to byte 4, where the reader and the next Write
                // both wrap it with the same rule.
                writeReviseIndex = intToBytes(writeBytesIndex);
                Marshal.Copy(writeReviseIndex, 0, writepwData + memoryHeadLength, memoryHeadLength);
                semWrite.Release();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Write bytes of Large File
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public bool WriteLargeFile(byte[] bytes)
        {
            if (m_bInit)
            {
                //put data length first then data
                writeLargeFileHeader = BitConverter.GetBytes(bytes.Length);
                // The size check comes before taking the semaphore, so an oversized block returns
                // false without touching the region; at most 52428796 bytes fit after the 4-byte
                // header.
                if ((bytes.Length + writeLargeFileHeader.Length) > largeFileSharedMemoryLength)
                {
                    return false;
                }
                semLargeFileWrite.WaitOne();
                // Length first, then data. Each call overwrites the previous block whether or not
                // the peer has read it.
                Marshal.Copy(writeLargeFileHeader, 0, writeLargeFilepwData, writeLargeFileHeader.Length);

                Marshal.Copy(bytes, 0, writeLargeFilepwData + writeLargeFileHeader.Length, bytes.Length);
                semLargeFileWrite.Release();
                return true;
            }
            return false;
        }

        /// <summary>
        /// obj对象转为byte[]
        /// </summary>
        /// <param name="objdata"></param>
        /// <returns></returns>
        private byte[] dataToBytes(object objdata)
        {
            // Serializes the whole object graph with BinaryFormatter, so every type in it must be
            // marked [Serializable] or Serialize throws.
            using (MemoryStream stream = new MemoryStream())
            {
                IFormatter iFormatter = new BinaryFormatter();//序列化一个对象
                iFormatter.Binder = new ISerializationBinder();
                iFormatter.Serialize(stream, objdata);
                return stream.ToArray();
            }
        }

        private object bytesTodata(byte[] arr)
        {
            try
            {
                // Any exception while deserializing is logged through Unity and turned into null
                // rather than propagated to the polling loop.
                using (MemoryStream stream = new MemoryStream(arr))
                {
                    IFormatter iFormatter = new BinaryFormatter();
                    iFormatter.Binder = new ISerializationBinder();//反序列化一个对象
                    return iFormatter.Deserialize(stream);
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e.Message);
                return null;
            }

        }

        /// <summary>
        /// 序列化这构造这个类发送出去的数据
        /// </summary>
        /// <param name="objdata"></param>
        /// <returns></returns>
        public bool Write(object objdata)
        {
            // Serializes objdata into one slot. Returns false when not initialized, when the
            // serialized bytes exceed dateUnitLength, or when the region is full.
            return Write(dataToBytes(objdata));
        }


        /// <summary>
        /// 初始化数据结构(为结构体分配空间等)
        /// </summary>
        /// <returns>0为初始化正常,-1为初始化失败</returns>
        public int Initialize()
        {
            // Requires the eight names to be set first by SendSharingMemoryLinkMessage or
            // ReceiveSharingMemoryLinkMessage. It returns -1 at the first mapping or view that
            // fails, with m_bInit still false so Read and Write keep returning false.
            m_bInit = false; //初始化标志
            //读取存放文件
            readSharedMemoryFile = CreateSharedMemoryFile(readSharedMemoryFileName, sharedMemoryLength);
            if (readSharedMemoryFile == IntPtr.Zero)
            {
                ShareMemoryCoreLib.CloseHandle(readSharedMemoryFile);
                return -1;
            }

            //写存内存文件
            writeSharedMemoryFile = CreateSharedMemoryFile(writeSharedMemoryFileName, sharedMemoryLength);
            if (writeSharedMemoryFile == IntPtr.Zero)
            {
                ShareMemoryCoreLib.CloseHandle(writeSharedMemoryFile);
                return -1;
            }

            //读存内存视图
            readpwData = ShareMemoryCoreLib.MapViewOfFile(readSharedMemoryFile, FILE_MAP_ALL_ACCESS, 0, 0, sharedMemoryLength);
            if (readpwData == IntPtr.Zero)
            {
                ShareMemoryCoreLib.CloseHandle(readSharedMemoryFile);
                return -1;
            }

            //写存内存视图
            writepwData = ShareMemoryCoreLib.MapViewOfFile(writeSharedMemoryFile, FILE_MAP_ALL_ACCESS, 0, 0, sharedMemoryLength);
            if (writepwData == IntPtr.Zero)
            {
                ShareMemoryCoreLib.CloseHandle(writeSharedMemoryFile);
                return -1;
            }
            //读取LargeFile存放文件
            readLargeFileSharedMemoryFile = CreateSharedMemoryFile(readLargeFileSharedMemoryFileName, largeFileSharedMemoryLength);
            if (readLargeFileSharedMemoryFile == IntPtr.Zero)
            {
                ShareMemoryCoreLib.CloseHandle(readLargeFileSharedMemoryFile);
                return -1;
            }

            //写LargeFile存内存文件
            writeLargeFileSharedMemoryFile = CreateSharedMemoryFile(writeLargeFileSharedMemoryFileName, largeFileSharedMemoryLength);
            if (writeLargeFileSharedMemoryFile == IntPtr.Zero)
            {
                ShareMemoryCoreLib.CloseHandle(writeLargeFileSharedMemoryFile);
                return -1;
            }

            //读存LargeFile内存视图
            readLargeFilepwData = ShareMemoryCoreLib.MapViewOfFile(readLargeFileSharedMemoryFile, FILE_MAP_ALL_ACCESS, 0, 0, largeFileSharedMemoryLength);
            if (readLargeFilepwData == IntPtr.Zero)
            {
                ShareMemoryCoreLib.CloseHandle(readLargeFileSharedMemoryFile);
                return -1;
            }

            //写存LargeFile内存视图
            writeLargeFilepwData = ShareMemoryCoreLib.MapViewOfFile(writeLargeFileSharedMemoryFile, FILE_MAP_ALL_ACCESS, 0, 0, largeFileSharedMemoryLength);
            if (writeLargeFilepwData == IntPtr.Zero)
            {
                ShareMemoryCoreLib.CloseHandle(writeLargeFileSharedMemoryFile);
                return -1;
            }
            //创建信号量
            semRead = this.CreateSemaphore(readShareMemorySemaphoreName);
            semWrite = this.CreateSemaphore(writeShareMemorySemaphoreName);
            //创建LargeFile信号量
            semLargeFileRead = this.CreateSemaphore(readLargeFileShareMemorySemaphoreName);
            semLargeFileWrite = this.CreateSemaphore(writeLargeFileShareMemorySemaphoreName);

            // Set only after all four views and four semaphores exist, because Read, Write and the
            // polling loop check this flag before touching them.
            m_bInit = true;
            //解除取消时间对象超时创建线程（这之后读线程）
            if (source != null)
            {
                // A token source left from an earlier Initialize is disposed and replaced, giving
                // the next ReadTask loop an uncancelled token.
                source.Dispose();
                source = null;
            }
            source = new CancellationTokenSource();
            return 0;
        }

        /// <summary>
        /// 释放内部数据
        /// </summary>
        public void Release()
        {
            if (m_bInit)
            {
                // Clearing the flag first stops new reads and writes. The 100 ms sleep gives the
                // polling loop, which sleeps 5 ms per pass, time to see the cancellation before
                // the views it reads are unmapped.
                m_bInit = false;
                source.Cancel();
                Thread.Sleep(100);
                if (workThread != null)
                {
                    workThread.Dispose();
                    workThread = null;
                    source.Dispose();
                    source = null;
                }
                //释放视图
                ShareMemoryCoreLib.UnmapViewOfFile(readpwData);
                ShareMemoryCoreLib.UnmapViewOfFile(writepwData);
                //释放存储文件
                ShareMemoryCoreLib.CloseHandle(writeSharedMemoryFile);
                ShareMemoryCoreLib.CloseHandle(readSharedMemoryFile);
                //释放视图
                ShareMemoryCoreLib.UnmapViewOfFile(readLargeFilepwData);
                ShareMemoryCoreLib.UnmapViewOfFile(writeLargeFilepwData);
                //释放存储文件
                ShareMemoryCoreLib.CloseHandle(writeLargeFileSharedMemoryFile);
                ShareMemoryCoreLib.CloseHandle(readLargeFileSharedMemoryFile);
            }

        }
        /// <summary>
        /// 绘制读取消息的线程
        /// </summary>
        public void ReadTask()
        {
            // Call only after Initialize, since the loop reads source and m_bInit, which
            // Initialize sets up. The task runs on the thread pool, so MessageQueue is filled off
            // the caller's thread.
            workThread = new Task(ReadMessaeg);
            workThread.Start();
        }


    }
    #endregion
}
