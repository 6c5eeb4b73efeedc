// What a host application does with NorlaLio.Fentatra: log in, list the templates, pick one, create a document from
// an XML file and print where it was saved. App.config points the server settings at the document server.
using System;
using System.IO;
using NorlaLio;

internal static class Program
{
    private static int Main(string[] args)
    {
        Fentatra fentatra = new Fentatra();
        fentatra.Login(args.Length > 0 ? args[0] : "demo", args.Length > 1 ? args[1] : "demo");
        Console.WriteLine("Templates: " + fentatra.GetAllTemplatesString());

        string error = fentatra.SetTemplateByName("Invoice.xta");
        if (error != "")
        {
            Console.Error.WriteLine(error);
            return 1;
        }
        string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "invoice.xml");
        Console.WriteLine("Saved: " + fentatra.CreateDocumentByFile(data, Path.GetFullPath("invoice"), "pdf"));
        return 0;
    }
}
