using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using IIAService.Service;
using LorviZa.Service;
using Xunit;

namespace LorviZa.Tests.Cms
{
    /// <summary>
    /// A video read into the media library as the media check (IntegratedImageAdjust's MediaFileHelper.GetMediaError, WPF) reads it,
    /// and the program's link to the routing server.
    /// </summary>
    public class MediaAndRoutingTests
    {
        // Kept for the process: the client goes on reconnecting to the port after the test.
        private static readonly BlockingCollection<int> statuses = new BlockingCollection<int>();
        private static readonly DRConnectStatusCallBack callBack = (ref int status) => statuses.Add(status);

        private static byte[] Box(string type, params byte[][] parts)
        {
            var body = parts.SelectMany(p => p).ToArray();
            int size = body.Length + 8;
            return new[] { (byte)(size >> 24), (byte)(size >> 16), (byte)(size >> 8), (byte)size }.Concat(Encoding.ASCII.GetBytes(type)).Concat(body).ToArray();
        }

        private static byte[] U32(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        private static byte[] Zeros(int n) => new byte[n];

        [Fact]
        public void VideoIsReadWithTheLengthCodecAndFrameRateTheMediaCheckReads()
        {
            // An MP4 of 2.5 s (2500 at 1000 a second), one H.264 High track of 1280 x 720, 512 of 15360 a frame (30 fps).
            var avc1 = Box("avc1", Zeros(6), new byte[] { 0, 1 }, Zeros(16), new byte[] { 5, 0, 2, 208 }, U32(0x00480000), U32(0x00480000), Zeros(4),
                new byte[] { 0, 1 }, Zeros(32), new byte[] { 0, 24, 255, 255 }, Box("avcC", new byte[] { 1, 100, 0, 40, 255, 224, 0 }));
            var stbl = Box("stbl", Box("stsd", Zeros(4), U32(1), avc1), Box("stts", Zeros(4), U32(1), U32(75), U32(512)));
            var mdia = Box("mdia", Box("mdhd", Zeros(12), U32(15360), U32(38400), Zeros(4)), Box("hdlr", Zeros(8), Encoding.ASCII.GetBytes("vide"), Zeros(13)), Box("minf", stbl));
            var trak = Box("trak", Box("tkhd", Zeros(20), U32(2500), Zeros(52), U32(1280 << 16), U32(720 << 16)), mdia);
            var mp4 = Box("ftyp", Encoding.ASCII.GetBytes("isom"), U32(512), Encoding.ASCII.GetBytes("isom"))
                .Concat(Box("moov", Box("mvhd", Zeros(12), U32(1000), U32(2500), Zeros(80)), trak)).ToArray();
            string path = Path.Combine(Path.GetTempPath(), "cms-" + Guid.NewGuid() + ".mp4");
            File.WriteAllBytes(path, mp4);
            try
            {
                var media = TimelineService.Instance.CreateMediaContent(path);

                Assert.Equal(MediaContentTypes.MediaContent_Video, media.MediaContentInfo.ContentType);
                // The check refuses a length under 10,000,000 (1 s) and reads it at that scale.
                Assert.Equal((25000000L, 10000000L), (media.MediaContentInfo.Duration.llDuration, media.MediaContentInfo.Duration.llTimeScale));
                var video = media.MediaVideoInfo;
                Assert.Equal((0x48323634u, 100), (video.dwCodecType, video.ffCodecProfileID)); // "H264", High
                Assert.Equal((1280, 720), (video.videoFormat.Resolution.Width, video.videoFormat.Resolution.Height));
                Assert.Equal(video.videoFormat.FrameRate.Scale * 30000, video.videoFormat.FrameRate.Frame * 1000);
                Assert.Equal((0u, 0u), (media.MediaAudioInfo.dwCodecType, media.MediaAudioInfo.audioFormat.dwSamplingRate)); // no sound track
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void RoutingClientReportsLostWithNoServerAndConnectsWhenOneListens()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            // As CmsDataManager.ConnectToDRServer (which holds WPF images, so is not built here) hands the link on.
            new CMSDeviceService().ConnectToDRServer(new FmpDRInfo { szIpAddress = "127.0.0.1", wPortNo = (ushort)port, szUserName = "user", szPassword = "password" }, null, null, null, null, callBack);

            Assert.True(statuses.TryTake(out int first, 5000));
            Assert.NotEqual(2, first);
            // A server started on the port (as App restarts it) is connected to, and its end is reported.
            var server = new TcpListener(IPAddress.Loopback, port);
            server.Start();
            try
            {
                Assert.True(statuses.TryTake(out int up, 10000));
                Assert.Equal(2, up);
                server.AcceptTcpClient().Close();
                Assert.True(statuses.TryTake(out int lost, 10000));
                Assert.NotEqual(2, lost);
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
