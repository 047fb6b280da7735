/*
 * An Image control that plays a GIF by pre-rendering it. LoadFrames decodes the file and builds a
 * full-canvas bitmap and a delay for each frame. A DispatcherTimer then steps through the frames,
 * using each frame's own delay as its interval. StartAnimate rewinds to frame 0 and starts the
 * timer only when there are at least two frames. During composition, a background bitmap is
 * carried from one frame to the next according to each frame's disposal code.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace GALVAFEN.Utils
{
    /// <summary>
    /// 显示gif动画的控件：构造时把各帧合成为完整画面，StartAnimate从第一帧开始循环播放，StopAnimate停在当前帧
    /// </summary>
    public class GifImage : Image
    {
        /// <summary>
        /// These are parallel lists: m_Delays[i] is how long m_Frames[i] stays visible.
        /// </summary>
        private readonly List<BitmapSource> m_Frames = new List<BitmapSource>();
        private readonly List<TimeSpan> m_Delays = new List<TimeSpan>();
        /// <summary>
        /// A DispatcherTimer ticks on the UI thread, so the tick handler can set Source directly.
        /// </summary>
        private readonly DispatcherTimer m_Timer = new DispatcherTimer();
        private int m_FrameIndex;

        /// <param name="absolutePath">gif文件的绝对路径；文件不存在或无法解码时控件为空白</param>
        public GifImage(string absolutePath)
        {
            try
            {
                LoadFrames(absolutePath);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("GifImage load " + absolutePath, ex);
            }
            // A load failure that adds no frames leaves the image blank and makes StartAnimate do
            // nothing.
            if (m_Frames.Count > 0)
            {
                Source = m_Frames[0];
            }
            m_Timer.Tick += OnTimerTick;
        }

        public void StartAnimate()
        {
            if (m_Frames.Count == 0)
            {
                return;
            }
            m_FrameIndex = 0;
            Source = m_Frames[0];
            if (m_Frames.Count > 1)
            {
                m_Timer.Interval = m_Delays[0];
                m_Timer.Start();
            }
        }

        public void StopAnimate()
        {
            m_Timer.Stop();
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            // The index wraps around; with 3 frames it goes 0, 1, 2, 0.
            m_FrameIndex = (m_FrameIndex + 1) % m_Frames.Count;
            Source = m_Frames[m_FrameIndex];
            // The interval is set after the frame is shown, so each frame stays up for its own
            // delay.
            m_Timer.Interval = m_Delays[m_FrameIndex];
        }

        /// <summary>
        /// gif的帧只含变化的区域：按帧的位置画到逻辑屏幕上，并按处置方式(Disposal)决定下一帧的底图
        /// </summary>
        private void LoadFrames(string path)
        {
            GifBitmapDecoder decoder = new GifBitmapDecoder(new Uri(path), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            int width = decoder.Frames[0].PixelWidth;
            int height = decoder.Frames[0].PixelHeight;
            try
            {
                // When readable, the logical screen size from the GIF header replaces the first
                // frame's size; otherwise the first frame's size is kept.
                width = Convert.ToInt32(decoder.Metadata.GetQuery("/logscrdesc/Width"));
                height = Convert.ToInt32(decoder.Metadata.GetQuery("/logscrdesc/Height"));
            }
            catch (Exception)
            {
            }

            Rect screen = new Rect(0, 0, width, height);
            BitmapSource background = null;
            foreach (BitmapFrame frame in decoder.Frames)
            {
                BitmapMetadata metadata = frame.Metadata as BitmapMetadata;
                Rect area = new Rect(QueryInt(metadata, "/imgdesc/Left", 0), QueryInt(metadata, "/imgdesc/Top", 0), frame.PixelWidth, frame.PixelHeight);
                // 延时单位为1/100秒，0或1按浏览器的做法当作100毫秒
                int delay = QueryInt(metadata, "/grctlext/Delay", 10);
                // For example, delay 5 gives 50 ms, delay 0 or 1 gives 100 ms, and a missing value
                // defaults to 10, which is also 100 ms.
                m_Delays.Add(TimeSpan.FromMilliseconds((delay < 2 ? 10 : delay) * 10));

                // Each composed frame is the current background with this frame's pixels drawn at
                // its offset on a full-size canvas.
                BitmapSource composed = Render(dc =>
                {
                    if (background != null)
                    {
                        dc.DrawImage(background, screen);
                    }
                    dc.DrawImage(frame, area);
                }, width, height);
                m_Frames.Add(composed);

                int disposal = QueryInt(metadata, "/grctlext/Disposal", 0);
                if (disposal == 2)
                {
                    // 恢复为背景：清掉本帧区域
                    background = Render(dc =>
                    {
                        // Drawing the composed frame through a clip that excludes this frame's
                        // rectangle leaves that area transparent in the next background.
                        dc.PushClip(new CombinedGeometry(GeometryCombineMode.Exclude, new RectangleGeometry(screen), new RectangleGeometry(area)));
                        dc.DrawImage(composed, screen);
                        dc.Pop();
                    }, width, height);
                }
                else if (disposal != 3)
                {
                    // 3为恢复到上一画面：底图不变；其余保留本帧
                    background = composed;
                }
            }
        }

        private static BitmapSource Render(Action<DrawingContext> draw, int width, int height)
        {
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                draw(dc);
            }
            // At 96 DPI one device-independent unit equals one pixel, so the pixel-based
            // rectangles map directly. Freeze makes the bitmap read-only and usable from other
            // threads.
            RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            bitmap.Freeze();
            return bitmap;
        }

        private static int QueryInt(BitmapMetadata metadata, string query, int defaultValue)
        {
            try
            {
                object value = metadata?.GetQuery(query);
                // A missing metadata object, a missing key or a value that cannot be converted
                // yields the default.
                return value == null ? defaultValue : Convert.ToInt32(value);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
