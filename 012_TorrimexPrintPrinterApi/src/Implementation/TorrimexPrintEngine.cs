/*
 * Implements the print engine for JSON label templates. It opens a template file as a
 * TorrimexPrintLabelTemplate and renders a preview image by loading the template designer page
 * from the executing directory in an off-screen Chromium browser. The page is fed the template
 * JSON, draws it to its canvas and saves a PNG, which a download handler redirects to the
 * requested path. Start, stop and close do nothing, so apart from the disposal flag the engine
 * keeps no state between calls.
 */
using CefSharp;
using CefSharp.Internals;
using CefSharp.OffScreen;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Extensions;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.PrinterApi.Printers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Melvetor.Squid.Lite.Extensions;
using SixLabors.Fonts;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using SixLabors.Primitives;
using System;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class TorrimexPrintEngine : IPrintEngine, IDisposable
    {
        private bool disposedValue;

        public TorrimexPrintEngine()
        {
        }

        public void CloseTemplateDocument(object document)
        {
        }

        /// <summary>
        /// Reads the whole file and deserializes it as a TorrimexPrintLabelTemplate, so callers
        /// must cast the result. A missing file throws, and a file holding only JSON null yields
        /// null.
        /// </summary>
        public object OpenTemplateDocument(string templatePath)
        {
            TorrimexPrintLabelTemplate template = null;
            using (StreamReader file = File.OpenText(templatePath))
            {
                var json = file.ReadToEnd();
                template = JsonConvert.DeserializeObject<TorrimexPrintLabelTemplate>(json);
            }
            return template;
        }

        /// <summary>
        /// The printer argument is ignored; both overloads read the template the same way.
        /// </summary>
        public object OpenTemplateDocument(string templatePath, string printer)
        {
            return OpenTemplateDocument(templatePath);
        }

        public void SavePrintImageToFile(string templatePath, string filePath)
        {
            // The render runs on the thread pool while the caller waits on the event. The finally
            // sets the event even when rendering throws, so the wait also ends on failure.
            var complete = new ManualResetEvent(false);
            Task.Run(async () =>
            {
                try
                {
                    await CreateTemplateImageCef(templatePath, filePath);
                }
                finally
                {
                    complete.Set();
                }
            });
            complete.WaitOne();
            complete.Dispose();
        }

        public void StartEngine()
        {
        }

        public void StopEngine()
        {
        }

        /// <summary>
        /// Draws the template file's name, centred, on a white canvas the size of the template;
        /// none of the template's content is drawn. Width and height are truncated to whole pixels.
        /// </summary>
        private void CreateTemplateImage(string templatePath, string filePath)
        {
            var fileName = Path.GetFileName(templatePath);

            var template = (TorrimexPrintLabelTemplate)this.OpenTemplateDocument(templatePath);
            var width = (int)template.Width;
            var height = (int)template.Height;

            using (var image = new Image<Rgba32>(width, height))
            {
                // Font size scales with width over name length. A 400-wide template named
                // shelf.label (11 characters) gets 400 * 0.9 / 11 * 1.5 ≈ 49.1.
                float fontSize = ((width * 0.9f) / fileName.Length) * 1.5f;
                var font = SixLabors.Fonts.SystemFonts.CreateFont("Arial", fontSize);
                var textGraphicsOptions = new TextGraphicsOptions()
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    WrapTextWidth = width * .9f
                };

                // Text starts 5% in from the left at half height and wraps at 90% of the width, so
                // it sits inside equal 5% margins.
                SixLabors.Primitives.PointF startPosition = new SixLabors.Primitives.PointF((width * .05f), (float)height / 2);
                image.Mutate(ctx =>
                {
                    ctx.Fill(Rgba32.White).DrawText(textGraphicsOptions, fileName, font, Rgba32.Black, startPosition);
                });
                image.Save(filePath);
            }
        }

        /// <summary>
        /// Loads the designer page, passes in the template JSON, asks the page to save its canvas
        /// as a PNG, then waits for that download before the browser and request context are
        /// disposed. File access from file URLs is enabled because the page is loaded from a local
        /// path, and a frame rate of 1 keeps off-screen painting minimal.
        /// </summary>
        private async Task CreateTemplateImageCef(string templatePath, string filePath)
        {
            // Using CefSharp.OffScreen(Headless Browser implementation of CefSharp)
            var browserSettings = new BrowserSettings(false)
            {
                FileAccessFromFileUrls = CefState.Enabled,
                UniversalAccessFromFileUrls = CefState.Enabled,
                TextAreaResize = CefState.Enabled,
                WindowlessFrameRate = 1,
            };

            // The page's local file path is passed straight to the browser as its start URL.
            var designerIndexPath = Path.Combine(DirectoryHelpers.GetExecutingDirectoryPath(), @"TemplateDesigner\index.html");
            var url = designerIndexPath;
            using (var requestContext = new CefSharp.RequestContext())
            {
                using (var browser = new CefSharp.OffScreen.ChromiumWebBrowser(url, browserSettings, requestContext: requestContext, automaticallyCreateBrowser: true))
                {
                    var downloadComplete = new ManualResetEvent(false);

                    var handler = new OffscreenDownloadHandler();
                    // Every download this browser starts is redirected to filePath, so the PNG
                    // lands there rather than in a default download folder.
                    handler.OnBeforeDownloadFired += (sender, e) =>
                    {
                        e.FullPath = filePath;
                        e.SuggestedFileName = filePath;
                    };

                    // Sets the event only on completion; the final await in this method waits on
                    // it.
                    handler.OnDownloadUpdatedFired += (sender, e) =>
                    {
                        if (e.IsComplete)
                        {
                            downloadComplete.Set();
                        }
                    };

                    browser.DownloadHandler = handler;

                    // No address is given, so this only waits for the load that creating the
                    // browser with the page URL already started.
                    await LoadPageAsync(browser);

                    // Read a *.label from FileRoot/Templates
                    using (StreamReader file = File.OpenText(templatePath))
                    {
                        
                        // The template must hold a JSON object, because the parsed result is cast
                        // to JObject.
                        var json = file.ReadToEnd();

                        // Need to remove these, as they get subsequently parsed out of the label 
                        var jObject = JsonConvert.DeserializeObject(json);
                        ((JObject)jObject).Remove("FormatString");
                        ((JObject)jObject).Remove("FormatProperties");

                        // The JSON is serialized twice. The first pass turns the trimmed object
                        // into JSON text, and the second turns that text into a quoted, escaped
                        // JavaScript string literal. So {"Width":400} becomes "{\"Width\":400}",
                        // and loadFromJson receives a string.
                        string loadTemplateScript = "designer.loadFromJson(" + JsonConvert.SerializeObject(JsonConvert.SerializeObject(jObject)) + ");";

                        var loadTemplateResponse = await browser.GetMainFrame().EvaluateScriptAsync(loadTemplateScript);

                        // The canvas is exported as a blob and handed to saveAs, which starts the
                        // download caught by the handler above; the name label.png is replaced
                        // there by filePath.
                        string script = @"designer.canvas.toBlob(function(blob) {
                                        window.saveAs(blob, 'label.png');
                                    }); ";

                        var saveToBlobResponse = await browser.GetMainFrame().EvaluateScriptAsync(script);

                        // Wait for the image download to complete.
                        await downloadComplete.AsTask(15000);
                    }
                }
            }
        }


        /// <summary>
        /// Resolves with the browser's current screenshot. When there is none, or a fresh one is
        /// requested, it resolves with the screenshot taken on the next Paint event, and the
        /// handler removes itself so it runs only once.
        /// </summary>
        public Task<Bitmap> MyScreenshotAsync(ChromiumWebBrowser browser, bool ignoreExistingScreenshot = false, PopupBlending blend = PopupBlending.Popup)
        {
            var bitmap = browser.ScreenshotOrNull(blend);

            var tcs = new TaskCompletionSource<Bitmap>();

            //New screenshot is always taken if existing one is null
            if (bitmap == null || ignoreExistingScreenshot)
            {
                EventHandler<OnPaintEventArgs> paint = null;
                paint = (sender, e) =>
                {
                    browser.Paint -= paint;

                    tcs.TrySetResultAsync(browser.ScreenshotOrNull(blend));
                };

                browser.Paint += paint;
            }
            else
            {
                tcs.TrySetResultAsync(bitmap);
            }

            return tcs.Task;
        }

        public Task LoadPageAsync(IWebBrowser browser, string address = null)
        {
            // RunContinuationsAsynchronously keeps code awaiting this task from running inside the
            // browser's LoadingStateChanged callback.
            var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

            EventHandler<LoadingStateChangedEventArgs> handler = null;
            handler = (sender, args) =>
            {
                //Wait for while page to finish loading not just the first frame
                if (!args.IsLoading)
                {
                    // Unsubscribing before completing means later loads on the same browser do not
                    // reach this handler.
                    browser.LoadingStateChanged -= handler;
                    tcs.TrySetResult(true);
                }
            };

            browser.LoadingStateChanged += handler;

            // With no address, the task waits for whatever load is already in progress and stays
            // pending until the browser next reports that loading has stopped.
            if (!string.IsNullOrEmpty(address))
            {
                browser.Load(address);
            }

            return tcs.Task;
        }

        /// <summary>
        /// Blocks on task.Result until the screenshot task finishes. The tick count in the file
        /// name keeps each saved file distinct.
        /// </summary>
        private void DisplayBitmap(Task<Bitmap> task)
        {
            //Make a file on the desktop to save it to
            var screenshotPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "CefSharp screenshot" + DateTime.Now.Ticks + ".png");

            Console.WriteLine();
            Console.WriteLine("Screenshot ready. Saving to {0}", screenshotPath);

            var bitmap = task.Result;

            //Save the Bitmap to the path.
            //The image type is auto-detected via the ".png" extension.
            bitmap.Save(screenshotPath);

            //We no longer need the Bitmap.
            //Dispose it to avoid keeping the memory alive.  Especially important in 32-bit applications.
            bitmap.Dispose();

            Console.WriteLine("Screenshot saved.  Launching your default image viewer...");

            Console.WriteLine("Image viewer launched.  Press any key to exit.");
        }

        /// <summary>
        /// Both the finalizer and Dispose end here. The flag makes any later call do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                StopEngine();

                disposedValue = true;
            }
        }

        ~TorrimexPrintEngine()
        {
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            // Suppressing finalization after an explicit Dispose keeps the finalizer from running
            // Dispose(false) again.
            GC.SuppressFinalize(this);
        }
    }
}
