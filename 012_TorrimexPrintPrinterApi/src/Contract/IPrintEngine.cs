/*
 * A disposable engine that opens and closes template documents and renders a template's image to a
 * file; TemplateServiceBase disposes it in ReleaseEngine.
 */
using System;

namespace Torrimex.Print.PrinterApi.Contract
{
	public interface IPrintEngine : IDisposable
	{
		void StartEngine();
		void StopEngine();
		void CloseTemplateDocument(Object document);
		object OpenTemplateDocument(string templatePath);
	    object OpenTemplateDocument(string templatePath, string printer);
        void SavePrintImageToFile(string templatePath, string filePath);
    }
}
