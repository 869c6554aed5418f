/*
 * Copies each frame that the browser engine paints into an unmanaged buffer, then draws it into a
 * WriteableBitmap shown by a WPF Image on that image's dispatcher. OnPaint picks one of two
 * FrameBuffer instances, one for popups and one for the main view. It copies the frame and merges
 * the dirty region under a shared lock, then posts a render. The posted render takes the same
 * lock, resizes the bitmap if needed and writes the region. Dispose frees both buffers under that
 * lock, and later paints are ignored.
 */
using CefSharp;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace TORREBEX.WPF.WebBrowser.CefSharp100.Rendering;

/// <summary>
/// 将内核提供的像素缓冲复制到非托管内存，再写入 WriteableBitmap 的渲染器
/// </summary>
public class AllocHGlobalWritableBitmapRenderHandler : IRenderHandler, IDisposable
{
    /// <summary>
    /// 支持子区域更新
    /// </summary>
    private class FrameBuffer
    {
        private int _width;
        private int _height;
        private CefSharp.Structs.Rect _region;
        private IntPtr _buffer;
        /// <summary>
        /// _bufferLen is the allocated capacity in bytes and only grows; _bufferBytesCount is the
        /// size of the current frame, which may be smaller after a resize.
        /// </summary>
        private int _bufferLen;
        private int _bufferBytesCount;
        private Image _webImage;
        private readonly double _dpiX;
        private readonly double _dpiY;
        private readonly bool _invalidateDirtyRect;
        /// <summary>
        /// Set by CopyFrame and cleared by the posted render; while it is set, new dirty rects are
        /// merged into _region instead of replacing it.
        /// </summary>
        private bool _pendingUpdate;

        internal bool IsPendingUpdate() => _pendingUpdate;

        internal void SetPendingUpdate(bool value) => _pendingUpdate = value;

        internal DispatcherPriority Priority { get; set; } = DispatcherPriority.Render;

        public FrameBuffer(double dpiX, double dpiY, bool invalidateDirtyRect)
        {
            _dpiX = dpiX;
            _dpiY = dpiY;
            _invalidateDirtyRect = invalidateDirtyRect;
        }

        /// <summary>
        /// Called under the handler's lock from Dispose. Clearing _webImage makes any render still
        /// queued skip its work, and zeroing _buffer stops a second free.
        /// </summary>
        public void Release()
        {
            _webImage = null;
            if (_buffer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_buffer);
                _buffer = IntPtr.Zero;
            }
        }

        /// <summary>
        /// The caller must hold the same lock the posted render takes, because this overwrites the
        /// shared buffer, region and size.
        /// </summary>
        public void CopyFrame(CefSharp.Structs.Rect dirtyRect, IntPtr buffer, int width, int height, Image webImage)
        {
            _bufferBytesCount = width * height * AbstractRenderHandler.BytesPerPixel;
            // Reallocates only when the new frame needs more bytes than are held, so a smaller
            // frame reuses the larger block.
            if (_bufferLen < _bufferBytesCount)
            {
                Marshal.FreeHGlobal(_buffer);
                _buffer = Marshal.AllocHGlobal(_bufferBytesCount);
                _bufferLen = _bufferBytesCount;
            }
            // A frame not yet drawn at the same size is merged, and the region becomes the
            // bounding box of both rects. For example, pending (10,10,20,20) and new (25,5,10,10)
            // give (10,5,25,25). A size change, or no pending frame, starts from the new rect
            // alone.
            if (IsPendingUpdate() && _width == width && _height == height)
            {
                int x = Math.Min(_region.X, dirtyRect.X);
                int y = Math.Min(_region.Y, dirtyRect.Y);
                int right = Math.Max(_region.X + _region.Width, dirtyRect.X + dirtyRect.Width);
                int bottom = Math.Max(_region.Y + _region.Height, dirtyRect.Y + dirtyRect.Height);
                _region = new CefSharp.Structs.Rect(x, y, right - x, bottom - y);
            }
            else
            {
                _region = dirtyRect;
            }
            _width = width;
            _height = height;
            // The whole frame is copied, not only the dirty rect, because any later region is read
            // from this buffer.
            CefSharp.NativeMethodWrapper.MemoryCopy(_buffer, buffer, _bufferBytesCount);
            _webImage = webImage;
            SetPendingUpdate(true);
        }

        /// <summary>
        /// Each call posts a delegate, but only the first one to run after CopyFrame draws. It
        /// clears the pending flag, so the rest do nothing. Holding the handler's lock keeps the
        /// draw from reading a frame while it is half copied.
        /// </summary>
        public void QueueRender(object lockObject)
        {
            _webImage?.Dispatcher.BeginInvoke(() =>
            {
                lock (lockObject)
                {
                    if (IsPendingUpdate() && _webImage != null)
                    {
                        //Update writeable bitmap with the correct size
                        var writeableBitmap = _webImage.Source as WriteableBitmap;
                        // A missing bitmap, or one whose pixel size differs from the frame, is
                        // replaced by a new one at the configured DPI.
                        if (writeableBitmap is null || writeableBitmap.PixelWidth != _width || writeableBitmap.PixelHeight != _height)
                        {
                            if (_webImage.Source != null)
                            {
                                _webImage.Source = null;
                                //https://learn.microsoft.com/en-us/dotnet/runtime/garbage-collection-fundamentals
                                //我们需要立即释放内存，使用：GC.Collect(1) 触发一个第一代的gc 第0代的代码运行速度是非常快的
                                GC.Collect(1);
                            }
                            _webImage.Source = writeableBitmap = new WriteableBitmap(_width, _height, _dpiX, _dpiY, AbstractRenderHandler.PixelFormat, null);
                        }

                        if (writeableBitmap != null)
                        {
                            if (_invalidateDirtyRect)
                            {
                                //仅更新变化区域
                                Int32Rect r = new Int32Rect(_region.X, _region.Y, _region.Width, _region.Height);
                                writeableBitmap.Lock();
                                // Reads the region from the full-frame source using the frame's
                                // row stride, and writes it to the same position in the bitmap.
                                writeableBitmap.WritePixels(r, _buffer, _bufferBytesCount, _width * AbstractRenderHandler.BytesPerPixel, r.X, r.Y);
                                writeableBitmap.Unlock();

                            }
                            else
                            {
                                Int32Rect r = new Int32Rect(0, 0, _width, _height);
                                writeableBitmap.Lock();
                                writeableBitmap.WritePixels(r, _buffer, _bufferBytesCount, _width * AbstractRenderHandler.BytesPerPixel, r.X, r.Y);
                                writeableBitmap.Unlock();

                            }
                        }
                        SetPendingUpdate(false);
                    }
                }
            }, Priority);
        }
    }

    private readonly double _dpiX;
    private readonly double _dpiY;
    private readonly FrameBuffer _openChildRegionBitmap;
    private readonly FrameBuffer _openChildRegionPopuBitmap;
    private readonly System.Windows.Threading.DispatcherPriority _dispatcherPriority;

    /// <summary>
    /// Shared by OnPaint, every posted render and Dispose.
    /// </summary>
    private readonly object _lockObject = new();
    private int _isDisposed;

    public AllocHGlobalWritableBitmapRenderHandler(double dpiX, double dpiY, bool invalidateDirtyRect = true,
        System.Windows.Threading.DispatcherPriority dispatcherPriority = DispatcherPriority.Render)
    {
        _dpiX = dpiX;
        _dpiY = dpiY;
        _dispatcherPriority = dispatcherPriority;
        _openChildRegionBitmap = new FrameBuffer(dpiX, dpiY, invalidateDirtyRect) { Priority = dispatcherPriority };
        _openChildRegionPopuBitmap = new FrameBuffer(dpiX, dpiY, invalidateDirtyRect) { Priority = dispatcherPriority };
    }

    /// <summary>
    /// A compare-exchange of 1 with 1 never changes the field, so it works as an atomic read.
    /// </summary>
    public bool IsDisposed => Interlocked.CompareExchange(ref _isDisposed, 1, 1) == 1;

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // Moves the flag from 0 to 1 atomically, so only the first call goes on.
        if (Interlocked.CompareExchange(ref _isDisposed, 1, 0) != 0)
            return;

        if (!disposing)
            return;

        // The lock keeps a frame copy or render from using the buffers while they are freed.
        lock (_lockObject)
        {
            _openChildRegionBitmap?.Release();
            _openChildRegionPopuBitmap?.Release();
        }
    }

    /// <summary>
    /// Left empty, so only the CPU buffer path in OnPaint draws.
    /// </summary>
    void IRenderHandler.OnAcceleratedPaint(bool isPopup, CefSharp.Structs.Rect dirtyRect, IntPtr sharedHandle)
    {
    }

    void IRenderHandler.OnPaint(bool isPopup, CefSharp.Structs.Rect dirtyRect, IntPtr buffer, int width, int height, Image image)
    {
        lock (_lockObject)
        {
            // Once disposed, or once the image's dispatcher has begun shutting down, the frame is
            // dropped.
            if (IsDisposed || image.Dispatcher.HasShutdownStarted)
            {
                return;
            }

            // Popup and main-view frames keep separate buffers and regions, so neither overwrites
            // the other's pending frame.
            var handler = isPopup ? _openChildRegionPopuBitmap : _openChildRegionBitmap;
            handler?.CopyFrame(dirtyRect, buffer, width, height, image);
            handler?.QueueRender(_lockObject);

        }
    }
}
