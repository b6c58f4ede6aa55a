// Stand-in for CefSharp.OffScreen and the CefSharp.Common types it uses (a Chromium renderer that
// is not here): only the members Torrimex Print calls. The browser has no page engine: a load
// finishes at once and scripts answer with Success = false, except a page's saveAs, whose download
// arrives as a blank PNG placeholder; no screenshot arrives.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading.Tasks;

namespace CefSharp
{
    /// <summary>A tri-state browser setting.</summary>
    public enum CefState
    {
        Default,
        Enabled,
        Disabled
    }

    /// <summary>Browser settings.</summary>
    public class BrowserSettings : IDisposable
    {
        public BrowserSettings(bool autoDispose = false)
        {
        }

        public CefState FileAccessFromFileUrls { get; set; }
        public CefState UniversalAccessFromFileUrls { get; set; }
        public CefState TextAreaResize { get; set; }
        public int WindowlessFrameRate { get; set; }

        public void Dispose()
        {
        }
    }

    /// <summary>A request context (cache/cookie scope).</summary>
    public interface IRequestContext : IDisposable
    {
    }

    /// <summary>The default request context.</summary>
    public class RequestContext : IRequestContext
    {
        public void Dispose()
        {
        }
    }

    /// <summary>The native browser behind a web browser control.</summary>
    public interface IBrowser
    {
    }

    /// <summary>The result of a script evaluation.</summary>
    public class JavascriptResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public object Result { get; set; }
    }

    /// <summary>A frame of a page.</summary>
    public interface IFrame
    {
        Task<JavascriptResponse> EvaluateScriptAsync(string script);
    }

    /// <summary>Arguments of LoadingStateChanged.</summary>
    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(IBrowser browser, bool canGoBack, bool canGoForward, bool isLoading)
        {
            Browser = browser;
            IsLoading = isLoading;
        }

        public IBrowser Browser { get; }
        public bool IsLoading { get; }
    }

    /// <summary>A web browser control.</summary>
    public interface IWebBrowser : IDisposable
    {
        event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;

        IDownloadHandler DownloadHandler { get; set; }

        void Load(string url);
    }

    /// <summary>A download the page started.</summary>
    public class DownloadItem
    {
        public bool IsComplete { get; set; }
        public string FullPath { get; set; }
        public string SuggestedFileName { get; set; }
    }

    /// <summary>Lets a handler continue a download.</summary>
    public interface IBeforeDownloadCallback : IDisposable
    {
        bool IsDisposed { get; }

        void Continue(string downloadPath, bool showDialog);
    }

    /// <summary>Lets a handler cancel, pause or resume a download.</summary>
    public interface IDownloadItemCallback : IDisposable
    {
    }

    /// <summary>Receives download events.</summary>
    public interface IDownloadHandler
    {
        void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback);

        void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback);
    }
}

namespace CefSharp.Internals
{
    /// <summary>Task helpers.</summary>
    public static class TaskExtensions
    {
        /// <summary>Sets the result on a pool thread, so continuations never run inline.</summary>
        public static void TrySetResultAsync<T>(this System.Threading.Tasks.TaskCompletionSource<T> taskCompletionSource, T result)
        {
            Task.Run(() => taskCompletionSource.TrySetResult(result));
        }
    }
}

namespace CefSharp.OffScreen
{
    /// <summary>Which popup to blend into a screenshot.</summary>
    public enum PopupBlending
    {
        Main,
        Popup,
        Blend
    }

    /// <summary>Arguments of Paint.</summary>
    public class OnPaintEventArgs : EventArgs
    {
    }

    /// <summary>
    /// An off-screen browser without a page engine. A load completes at once: a LoadingStateChanged
    /// handler added after that is told so (IsLoading false) on a pool thread.
    /// </summary>
    public class ChromiumWebBrowser : IWebBrowser
    {
        private readonly object _sync = new object();
        private readonly Frame _mainFrame;
        private EventHandler<LoadingStateChangedEventArgs> _loadingStateChanged;
        private bool _isLoading = true;

        public ChromiumWebBrowser(string address = "", BrowserSettings browserSettings = null, IRequestContext requestContext = null, bool automaticallyCreateBrowser = true)
        {
            Address = address;
            _mainFrame = new Frame(this);
            if (automaticallyCreateBrowser)
                Load(address);
        }

        public string Address { get; private set; }

        public IDownloadHandler DownloadHandler { get; set; }

        public event EventHandler<OnPaintEventArgs> Paint;

        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged
        {
            add
            {
                bool loaded;
                lock (_sync)
                {
                    _loadingStateChanged += value;
                    loaded = !_isLoading;
                }
                if (loaded)
                    Task.Run(() => value(this, new LoadingStateChangedEventArgs(null, false, false, false)));
            }
            remove
            {
                lock (_sync)
                    _loadingStateChanged -= value;
            }
        }

        public void Load(string url)
        {
            Address = url;
            EventHandler<LoadingStateChangedEventArgs> handlers;
            lock (_sync)
            {
                _isLoading = false;
                handlers = _loadingStateChanged;
            }
            handlers?.Invoke(this, new LoadingStateChangedEventArgs(null, false, false, false));
        }

        public IFrame GetMainFrame()
        {
            return _mainFrame;
        }

        /// <summary>No page is painted here, so there is never a screenshot.</summary>
        public Bitmap ScreenshotOrNull(PopupBlending blend = PopupBlending.Main)
        {
            return null;
        }

        public void Dispose()
        {
            Paint = null;
        }

        private class Frame : IFrame
        {
            private readonly ChromiumWebBrowser _browser;

            public Frame(ChromiumWebBrowser browser)
            {
                _browser = browser;
            }

            /// <summary>
            /// A script that calls saveAs starts a download (after this returns, as a page's blob
            /// save does): the handler is asked where to put it, a blank PNG is written there and
            /// the handler is told it is complete. Any other script fails.
            /// </summary>
            public Task<JavascriptResponse> EvaluateScriptAsync(string script)
            {
                var handler = _browser.DownloadHandler;
                if (!script.Contains("saveAs(") || handler == null)
                    return Task.FromResult(new JavascriptResponse { Success = false, Message = "No script engine in this stand-in." });

                Task.Run(() =>
                {
                    var item = new DownloadItem { SuggestedFileName = "label.png" };
                    var callback = new BeforeDownloadCallback();
                    handler.OnBeforeDownload(_browser, null, item, callback);
                    if (callback.DownloadPath == null)
                        return;
                    using (var image = new Bitmap(1, 1))
                        image.Save(callback.DownloadPath, ImageFormat.Png);
                    item.FullPath = callback.DownloadPath;
                    item.IsComplete = true;
                    handler.OnDownloadUpdated(_browser, null, item, null);
                });
                return Task.FromResult(new JavascriptResponse { Success = true });
            }
        }

        private class BeforeDownloadCallback : IBeforeDownloadCallback
        {
            public string DownloadPath { get; private set; }

            public bool IsDisposed { get; private set; }

            public void Continue(string downloadPath, bool showDialog)
            {
                DownloadPath = downloadPath;
            }

            public void Dispose()
            {
                IsDisposed = true;
            }
        }
    }
}
