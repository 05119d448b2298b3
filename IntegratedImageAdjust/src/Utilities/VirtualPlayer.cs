/*
 * Simulates a playback clock without decoding any media: the current frame is derived from
 * wall-clock time elapsed since an anchor (a start time and a start frame) rather than counted
 * tick by tick. A System.Threading.Timer created by Play calls Ticker every period milliseconds.
 * Play, SeekFrame and SeekTime all reset the anchor, so time spent paused is not counted. Stop
 * disposes the timer and rewinds to frame 0, while Pause only halts frame updates.
 */
using System;
using System.Threading;
namespace LorviZa.Utilities
{
    public class VirtualPlayer
    {
        private long fps = 30;
        private Timer _timer;
        private long period;
        private double frame;
        private double durationFrame;
        private bool running;

        private double _playStartFrame = 0;
        private DateTime _playStartDT = DateTime.Now;

        public VirtualPlayer()
        {
            running = false;
            var fi = MediaFileHelper.GetFps();
            fps = (long)fi;
            // Frame period in whole milliseconds: 30 fps gives 33 ms and 25 fps gives 40 ms; fps
            // itself is the media rate truncated to a whole number.
            period = (long)(1.0 / fps * 1000);
        }

        private void Ticker(object state)
        {
            if (running)
            {
                var tp = DateTime.Now - _playStartDT;
                // For example, anchored at frame 60, 500 ms later at 30 fps gives 60 + 15 = 75,
                // capped at durationFrame.
                var newFrame = _playStartFrame + (tp.TotalMilliseconds * fps) / 1000.0;
                frame = Math.Min(newFrame, durationFrame);
            }
        }

        public void SetDurationTime(double time)
        {
            // Seconds times fps, for example 10 s at 30 fps is 300 frames.
            durationFrame = time * fps;
        }

        public void SetDurationFrame(long durationFrame)
        {
            this.durationFrame = durationFrame;
        }

        public long GetDurationFrame()
        {
            return (long)durationFrame;
        }

        public long GetCurrentFrame()
        {
            return (long)frame;
        }

        public double GetDurationTime()
        {
            return durationFrame / fps;
        }

        public double GetCurrentTime()
        {
            return frame / fps;
        }

        public long GetFps()
        {
            return fps;
        }

        /// <summary>
        /// Unlike SeekTime, this sets the frame without clamping. Seeking while playing re-anchors
        /// the clock, so the tick continues from the new frame.
        /// </summary>
        public void SeekFrame(long frame)
        {
            this.frame = frame;
            _playStartDT = DateTime.Now;
            _playStartFrame = frame;
        }

        public void SeekTime(double time)
        {
            // Clamped to 0..durationFrame; at 30 fps with 300 frames, a 12 s seek (360) becomes
            // 300.
            this.frame = Math.Max(0, Math.Min(durationFrame, time * fps));
            _playStartDT = DateTime.Now;
            _playStartFrame = this.frame;
        }

        public void Play()
        {
            running = true;

            _playStartDT = DateTime.Now;
            _playStartFrame = frame;

            if (_timer == null)
            {
                // The timer is created once and kept across Pause, so ticks keep firing but leave
                // frame unchanged until Play sets running again.
                _timer = new Timer(Ticker, null, 0, period);
            }
        }

        public void Stop()
        {
            running = false;
            frame = 0;

            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }

        public void Pause()
        {
            running = false;
        }

        public void Reset()
        {
            frame = 0;
        }

        public bool IsRunning()
        {
            return running;
        }
    }
}
