// Stand-in for Seagull.BarTender.Print (BarTender SDK), which is not here: Engine, Documents,
// LabelFormatDocument and SubStrings, with only the members Torrimex Print calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Seagull.BarTender.Print
{
    /// <summary>What Close/Stop do with unsaved changes.</summary>
    public enum SaveOptions
    {
        DoNotSaveChanges,
        SaveChanges,
        PromptSave
    }

    /// <summary>Outcome of a print call.</summary>
    public enum Result
    {
        Success,
        Timeout,
        Failure
    }

    /// <summary>Image formats for ExportImageToFile.</summary>
    public enum ImageType
    {
        PNG,
        BMP,
        JPEG
    }

    /// <summary>Colour depths for ExportImageToFile.</summary>
    public enum ColorDepth
    {
        Mono,
        ColorDepth4bit,
        ColorDepth8bit,
        ColorDepth16bit,
        ColorDepth24bit
    }

    /// <summary>Whether ExportImageToFile may replace a file.</summary>
    public enum OverwriteOptions
    {
        DoNotOverwrite,
        Overwrite
    }

    /// <summary>Image resolution in dots per inch.</summary>
    public class Resolution
    {
        public Resolution(int dpi)
        {
            Dpi = dpi;
        }

        public int Dpi { get; }
    }

    /// <summary>Arguments of the document's job events.</summary>
    public class PrintJobEventArgs : EventArgs
    {
        public string Status { get; set; }
    }

    /// <summary>Arguments of JobMonitorErrorOccurred.</summary>
    public class MonitorErrorEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    /// <summary>
    /// The print engine. Start/Stop toggle IsAlive; printed labels go to SpoolFolder
    /// (default: the temp folder's BarTenderSpool).
    /// </summary>
    public class Engine : IDisposable
    {
        public Engine()
        {
            Documents = new Documents(this);
        }

        /// <summary>Where printed labels are written, one text file per print.</summary>
        public static string SpoolFolder { get; set; } = Path.Combine(Path.GetTempPath(), "BarTenderSpool");

        public bool IsAlive { get; private set; }

        public Documents Documents { get; }

        public void Start()
        {
            IsAlive = true;
        }

        public void Stop(SaveOptions saveOptions, int timeoutMs)
        {
            Documents.CloseAll(saveOptions);
            IsAlive = false;
        }

        public void Dispose()
        {
            IsAlive = false;
        }
    }

    /// <summary>The engine's open label documents, by file name.</summary>
    public class Documents
    {
        private readonly Engine _engine;
        private readonly Dictionary<string, LabelFormatDocument> _open = new Dictionary<string, LabelFormatDocument>(StringComparer.OrdinalIgnoreCase);

        internal Documents(Engine engine)
        {
            _engine = engine;
        }

        public LabelFormatDocument Open(string fileName)
        {
            return Open(fileName, null);
        }

        /// <summary>
        /// Opens a label file. Its substrings are its non-empty lines, each "Name" or "Name=Value".
        /// </summary>
        public LabelFormatDocument Open(string fileName, string printerName)
        {
            if (!_engine.IsAlive)
                throw new InvalidOperationException("The engine is not started.");
            if (!File.Exists(fileName))
                throw new FileNotFoundException("Label format not found.", fileName);
            var document = new LabelFormatDocument(fileName, printerName);
            lock (_open)
                _open[fileName] = document;
            return document;
        }

        public void Close(string fileName, SaveOptions saveOptions)
        {
            lock (_open)
                _open.Remove(fileName);
        }

        internal void CloseAll(SaveOptions saveOptions)
        {
            lock (_open)
                _open.Clear();
        }
    }

    /// <summary>One opened label format.</summary>
    public class LabelFormatDocument
    {
        internal LabelFormatDocument(string fileName, string printerName)
        {
            FileName = fileName;
            PrinterName = printerName;
            SubStrings = new SubStrings(File.ReadAllLines(fileName)
                .Where(l => !string.IsNullOrWhiteSpace(l))
                .Select(l => l.Split(new[] { '=' }, 2))
                .Select(p => new SubString(p[0].Trim(), p.Length > 1 ? p[1] : string.Empty)));
        }

        public string FileName { get; }

        public string PrinterName { get; }

        public SubStrings SubStrings { get; }

        public event EventHandler<PrintJobEventArgs> JobCancelled;
        public event EventHandler<PrintJobEventArgs> JobErrorOccurred;
        public event EventHandler<MonitorErrorEventArgs> JobMonitorErrorOccurred;
        public event EventHandler<PrintJobEventArgs> JobPaused;
        public event EventHandler<PrintJobEventArgs> JobRestarted;
        public event EventHandler<PrintJobEventArgs> JobResumed;

        /// <summary>Writes "Name=Value" lines to SpoolFolder/&lt;jobName&gt;.txt.</summary>
        public Result Print(string printJobName, int waitForCompletionTimeout)
        {
            try
            {
                Directory.CreateDirectory(Engine.SpoolFolder);
                var text = string.Join(Environment.NewLine, SubStrings.Select(s => s.Name + "=" + s.Value));
                File.WriteAllText(Path.Combine(Engine.SpoolFolder, printJobName + ".txt"), text);
                return Result.Success;
            }
            catch (Exception ex)
            {
                JobErrorOccurred?.Invoke(this, new PrintJobEventArgs { Status = ex.Message });
                return Result.Failure;
            }
        }

        /// <summary>Writes a text rendering (the substrings) to fileName.</summary>
        public void ExportImageToFile(string fileName, ImageType imageType, ColorDepth colorDepth, Resolution resolution, OverwriteOptions overwriteOptions)
        {
            if (File.Exists(fileName) && overwriteOptions != OverwriteOptions.Overwrite)
                throw new IOException("File exists: " + fileName);
            File.WriteAllText(fileName, string.Join(Environment.NewLine, SubStrings.Select(s => s.Name + "=" + s.Value)), Encoding.UTF8);
        }

        public void Close(SaveOptions saveOptions)
        {
        }
    }

    /// <summary>A named data field of a label.</summary>
    public class SubString
    {
        internal SubString(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Value { get; set; }
    }

    /// <summary>The substrings of a label document.</summary>
    public class SubStrings : IEnumerable<SubString>
    {
        private readonly List<SubString> _items;

        internal SubStrings(IEnumerable<SubString> items)
        {
            _items = items.ToList();
        }

        /// <summary>Sets a named substring; an unknown name throws, as the SDK does.</summary>
        public void SetSubString(string name, string value)
        {
            var item = _items.FirstOrDefault(s => s.Name == name)
                ?? throw new ArgumentException("No substring named " + name, nameof(name));
            item.Value = value;
        }

        public IEnumerator<SubString> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
