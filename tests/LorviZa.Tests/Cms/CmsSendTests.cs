/*
 * Three xUnit facts drive the media library, the schedule packager and the FMP controller through
 * temporary files and folders, each removed in a finally block. The packager runs in the
 * background: CreateCmsManager returns a handle that the tests poll with GetStatusCmsManager every
 * 50 ms and free with ReleaseCmsManager before reading its output. The send test reuses a packager
 * output folder as the package it sends, so the size of its schedule.json is the progress it
 * expects.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using IIAService.Service;
using LorviZa.Controller;
using LorviZa.Service;
using Xunit;

namespace LorviZa.Tests.Cms
{
    /// <summary>
    /// The CMS jobs below the screens: media read into the library, the package built from a
    /// schedule's days, and a playlist package sent to a media processor.
    /// </summary>
    public class CmsSendTests
    {
        [Fact]
        public void MediaFileIsReadWithItsKindAndSize()
        {
            string png = Path.Combine(Path.GetTempPath(), "cms-" + System.Guid.NewGuid() + ".png");
            // A PNG header: the signature, then the IHDR chunk holding 320 x 180.
            File.WriteAllBytes(png, new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 1, 64, 0, 0, 0, 180, 8, 6, 0, 0, 0 });
            try
            {
                var media = TimelineService.Instance.CreateMediaContent(png);

                Assert.Equal(MediaContentTypes.MediaContent_Image, media.MediaContentInfo.ContentType);
                // A still image's size is read from MediaVideoInfo's video format, the same place
                // a video's resolution is read.
                Assert.Equal((320, 180), (media.MediaVideoInfo.videoFormat.Resolution.Width, media.MediaVideoInfo.videoFormat.Resolution.Height));
            }
            finally
            {
                // The file is deleted even when an assertion above fails.
                File.Delete(png);
            }
        }

        [Fact]
        public void SchedulePackageHoldsTheDaysPlaylistsAndContents()
        {
            // One day with a blank slot from 00:00:00 to 01:00:00 and a list slot from 01:00:00 to
            // 01:30:00 holding one video. The package must keep both slots, in that order.
            var day = new IIACmsMiddleDayInfo { MiddleDayInfo = new CmsMiddleDayInfo { dayInfoId = "tt", dayTime = "20300102", name = "day", duration = 1 }, MiddlePlayInfoList = new List<IIACmsMiddlePlayInfo>() };
            day.MiddlePlayInfoList.Add(new IIACmsMiddlePlayInfo { MiddlePlayInfo = new CmsMiddlePlayInfo { name = "", itemType = "blank", startTime = "00:00:00", endTime = "01:00:00" }, MiddleContentInfoList = new List<CmsMiddleContentInfo>() });
            day.MiddlePlayInfoList.Add(new IIACmsMiddlePlayInfo
            {
                MiddlePlayInfo = new CmsMiddlePlayInfo { name = "Morning", itemType = "list", startTime = "01:00:00", endTime = "01:30:00" },
                MiddleContentInfoList = new List<CmsMiddleContentInfo> { new CmsMiddleContentInfo { contentId = "clip", filePath = "C:/media/clip.mp4", ContentType = "video", duration = 30 } },
            });
            // A new GUID folder per run keeps parallel runs and reruns from reading each other's
            // schedule.json.
            string dir = Path.Combine(Path.GetTempPath(), "cms-" + System.Guid.NewGuid());
            var service = new ContentCreateService();
            try
            {
                // outDir is where the packager writes schedule.json. dayChangeTime is given as
                // midnight.
                var manager = service.CreateCmsManager(new IIACmsMiddleSchedule { MiddleDayInfoList = new List<IIACmsMiddleDayInfo> { day } }, new CmsManagerConfig { dayChangeTime = "00:00:00", outDir = dir });
                // As the export waits: status 2 is done, 1 failed.
                int status;
                // The loop stops only on status 2 or 1. Any other status keeps it polling.
                while ((status = service.GetStatusCmsManager(manager)) != 2 && status != 1)
                {
                    Thread.Sleep(50);
                }
                // The handle is released before the status is asserted, so it is freed when the
                // packager reports failure too.
                service.ReleaseCmsManager(manager);

                Assert.Equal(2, status);
                // dayInfos, playInfos and contents are the JSON names the package uses. The
                // schedule holds one day, so index 0 is that day.
                var written = JsonDocument.Parse(File.ReadAllText(Path.Combine(dir, "schedule.json"))).RootElement.GetProperty("dayInfos")[0];
                Assert.Equal("20300102", written.GetProperty("dayTime").GetString());
                var plays = written.GetProperty("playInfos").EnumerateArray().ToList();
                // The blank slot is written too, not dropped, and it keeps its place ahead of the
                // list slot.
                Assert.Equal(new[] { "blank", "list" }, plays.Select(p => p.GetProperty("itemType").GetString()));
                Assert.Equal("C:/media/clip.mp4", plays[1].GetProperty("contents")[0].GetProperty("filePath").GetString());
            }
            finally
            {
                // The folder may not exist if the packager failed before writing anything.
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
            }
        }

        [Fact]
        public void PlaylistIsSentToTheMediaProcessorThroughItsController()
        {
            // The package as the program builds it before a send: the CMS manager's output folder.
            string dir = Path.Combine(Path.GetTempPath(), "cms-" + System.Guid.NewGuid());
            var service = new ContentCreateService();
            // Even an empty schedule gives a folder with schedule.json, and that folder is what
            // SendPlaylist sends.
            var manager = service.CreateCmsManager(new IIACmsMiddleSchedule { MiddleDayInfoList = new List<IIACmsMiddleDayInfo>() }, new CmsManagerConfig { dayChangeTime = "00:00:00", outDir = dir });
            // Unlike the test above, this loop waits only while the status is 0.
            while (service.GetStatusCmsManager(manager) == 0)
            {
                Thread.Sleep(50);
            }
            service.ReleaseCmsManager(manager);
            var controller = new FmpController();
            // One device, at the loopback address on port 1024.
            controller.SetupDevice(1, new[] { new VisualDeviceInfo { szIpAddress = "127.0.0.1", portNo = 1024 } }, "user", "password", "");
            var result = new ResResult();
            try
            {
                // SendPlaylist reports its outcome through the ref result, not through a return
                // value.
                controller.SendPlaylist(dir, Path.GetTempPath(), ref result);
                // The progress is read after the send has finished, so it is the final count.
                controller.GetCmsUserData(out string progress);
                controller.Cms_SetEndSendFlag(1);

                Assert.True(result.Result);
                // As the send dialogs read it: "total&sent" bytes.
                long size = new FileInfo(Path.Combine(dir, "schedule.json")).Length;
                // For example, a schedule.json of 120 bytes gives "120&120": the package is that
                // one file, and all of it was sent.
                Assert.Equal(size + "&" + size, progress);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
