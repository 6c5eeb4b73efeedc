/*
 * Drives the document client through the calls a host makes: log in, list and pick templates,
 * create a document from XML text or from a file, then run numbered services through Action. The
 * static constructor fills the application settings for server address, port and certificate
 * before any test builds a client. Each test reads the saved file, so the tests also fix how the
 * output path, the extension and the format name are derived from the arguments.
 */
using System.IO;
using System.Reflection;
using NorlaLio;
using Xunit;

namespace Tests
{
    /// <summary>NorlaLio.Fentatra as the host calls it, against the stand-in document server.</summary>
    public class FentatraTests
    {
        private const string InvoiceXml = "<Invoice><Customer>Alice</Customer><Total>12.50</Total></Invoice>";
        private readonly Fentatra fentatra = new Fentatra();
        /// <summary>
        /// Each test gets its own folder, because xUnit builds a fresh instance for every test
        /// method, so tests never share output files.
        /// </summary>
        private readonly string folder = Servers.NewFolder();

        /// <summary>
        /// A static constructor runs before the first instance is created, so these values are in
        /// place before the field initializer builds the Fentatra.
        /// </summary>
        static FentatraTests()
        {
            // The settings are read once, when Fentatra first uses its server parameters.
            NorlaLio.Properties.Settings.Default["RenraLinServerAlias"] = "localhost";
            NorlaLio.Properties.Settings.Default["RenraLinHttpsPort"] = Servers.DocServerPort;
            NorlaLio.Properties.Settings.Default["RenraLinAdditionalCertificatePath"] = Servers.DocServerCertificate;
        }

        [Fact]
        public void LogsInPicksATemplateAndSavesADocument()
        {
            fentatra.Login(Servers.DocUser, Servers.DocPassword);
            // Template names come back joined by semicolons, without the .xta suffix and with no
            // trailing separator.
            Assert.Equal("Invoice;Letter;Reminder", fentatra.GetAllTemplatesString());
            // An empty string means success, and TemplateIndex is the template's position in the
            // list above, 0 for Invoice.
            Assert.Equal("", fentatra.SetTemplateByName("Invoice.xta"));
            Assert.Equal(0, fentatra.TemplateIndex);

            // The given extension is dropped and replaced by the format: "invoice.txt" with "DOCX
            // " (padded, upper case) gives invoice.docx, and the missing "out" subfolder is
            // created when the document is saved.
            string saved = fentatra.CreateDocumentByString(InvoiceXml, Path.Combine(folder, "out", "invoice.txt"), "DOCX ");
            Assert.Equal(Path.Combine(folder, "out", "invoice.docx"), saved);
            string document = File.ReadAllText(saved);
            Assert.Contains("Document from template Invoice.xta", document);
            Assert.Contains("saveFormat = Docx", document);
            // Each data value is keyed by the template's data set name followed by its XML path,
            // here Invoice and then Invoice/Customer.
            Assert.Contains("Invoice/Invoice/Customer = Alice", document);
            // The requester written into the document is the login user name.
            Assert.Contains("Requester = " + Servers.DocUser, document);

            // Action runs a service by its number: fetching the stream saves the document again.
            File.Delete(saved);
            // Action returns 0 on success, and this service saves the fetched stream to the path
            // of the last created document.
            Assert.Equal(0, fentatra.Action(fentatra.RetrieveDocumentAsStream));
            Assert.Equal(document, File.ReadAllText(saved));

            // Action keeps what the service gave: the printers service gives the printers.
            Assert.Equal(0, fentatra.Action(fentatra.GetPrinters));
            // Reads the private field response by reflection, so renaming that field breaks this
            // test without any compile error.
            object response = typeof(Fentatra).GetField("response", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(fentatra);
            Assert.Contains("<Printer>Office</Printer>", Assert.IsType<string>(response));
        }

        [Fact]
        public void CreatesFromAFileWithPdfForAnUnknownType()
        {
            // Init logs in here just as Login does in the other tests.
            fentatra.Init(Servers.DocUser, Servers.DocPassword);
            string xmlFile = Path.Combine(folder, "data.xml");
            File.WriteAllText(xmlFile, InvoiceXml);

            // Position 1 is Letter, whose data set is Customer.xsd; it replaces a template picked by name.
            fentatra.SetTemplateByName("Reminder.xta");
            // Picking by position replaces the earlier pick by name, and position 1 is the second
            // name in the template list.
            fentatra.SetTemplateByPosition(1);
            Assert.Equal(1, fentatra.TemplateIndex);
            // An output path with no extension and the unknown format "odt" both lead to a .pdf
            // file.
            string saved = fentatra.CreateDocumentByFile(xmlFile, Path.Combine(folder, "letter"), "odt");
            Assert.Equal(Path.Combine(folder, "letter.pdf"), saved);
            string document = File.ReadAllText(saved);
            Assert.Contains("Document from template Letter.xta", document);
            // The key starts with the Letter template's data set even though the XML root is
            // Invoice, so the prefix comes from the template and not from the data.
            Assert.Contains("Customer/Invoice/Total = 12.50", document);
        }

        [Fact]
        public void KeepsTheTemplateForAnUnknownNameAndReportsAWrongPassword()
        {
            fentatra.Login(Servers.DocUser, Servers.DocPassword);
            fentatra.SetTemplateByName("Reminder.xta");
            // An unknown name still returns the empty string, and the index stays at 2 from the
            // Reminder pick.
            Assert.Equal("", fentatra.SetTemplateByName("Unknown.xta"));
            Assert.Equal(2, fentatra.TemplateIndex);

            Fentatra other = new Fentatra();
            // Login with a wrong password reports nothing by itself; the HTTP 401 shows up in the
            // next call that reaches the server.
            other.Login(Servers.DocUser, "wrong");
            Assert.Contains("401", other.SetTemplateByName("Invoice.xta"));
            // Nothing is created, and no path is given for it.
            string refused = Path.Combine(folder, "refused.pdf");
            // The failure text is returned where a saved path would be.
            Assert.Equal("Is there a problem", other.CreateDocumentByString(InvoiceXml, refused, "pdf"));
            Assert.False(File.Exists(refused));
            // A client that never logged in answers with this text.
            Assert.Equal("Error initialisation", new Fentatra().SetTemplateByName("Invoice.xta"));
        }

        [Fact]
        public void ListsExtensionsAndCutsTextBetweenMarkers()
        {
            // Extensions are listed without any login, and unlike the template list every name
            // ends with a semicolon.
            string extensions = fentatra.GetExtensionString();
            Assert.StartsWith("Bmp;Doc;", extensions);
            Assert.EndsWith("Xps;Tiff;", extensions);
            // Between returns the text after the first marker up to the second one.
            Assert.Equal("12", fentatra.Between("<a><b>12</b></a>", "<b>", "</b>"));
        }
    }
}
