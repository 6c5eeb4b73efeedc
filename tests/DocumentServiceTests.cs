using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalsaLor.inputObjects;
using ZalsaLor.outputObjects;
using ZalsaLor.services;

namespace Tests
{
    /// <summary>ZalsaLor's REST client against the stand-in document server.</summary>
    public class DocumentServiceTests
    {
        /// <summary>
        /// The last argument is a certificate that this client trusts as well; the test near the
        /// end shows that other clients in the process do not trust it.
        /// </summary>
        private readonly RenraLinNucleusServices services =
            new RenraLinNucleusServices(Servers.DocServerUrl, Servers.DocUser, Servers.DocPassword, false, Servers.DocServerCertificate);

        /// <summary>
        /// Shorthand for a condition that a marker field equals a value, the building block of the
        /// filters below.
        /// </summary>
        private static Condition Marker(string field, string value)
        {
            return new Condition { Field = field, ConditionOperator = ConditionOperator.Equal, Value = value };
        }

        [Fact]
        public void ListsAllTemplates()
        {
            // Passing true asks for thumbnails: with false, every template's Thumbnails list is
            // empty, as checked below.
            List<Template> templates = services.GetAllTemplates(true);
            Assert.Equal(new[] { "Invoice.xta", "Letter.xta", "Reminder.xta" }, templates.Select(t => t.Name));
            Template invoice = templates[0];
            Assert.Equal("Invoice.xsd", invoice.DataSetName);
            Assert.Equal("/DataSets/Invoice.xsd", invoice.DataSetPath);
            // Assert.Same checks identity, so parsing must map the server's text onto the shared
            // TemplateItemType and TemplateType instances rather than build new ones.
            Assert.Same(TemplateItemType.TEMPLATE_ITEM_V4, invoice.TemplateItemType);
            Assert.Same(TemplateType.BODY, invoice.TemplateType);
            Assert.True(invoice.IsActive);
            Assert.False(templates[2].IsActive);
            Assert.Equal(new[] { "B2B", "B2C" }, invoice.Markers.Single().MarkerValueNames);
            Assert.Equal("nl_BE", invoice.Thumbnails.Single().Language);
            Assert.Equal("Preview of Invoice", Encoding.UTF8.GetString(Convert.FromBase64String(invoice.Thumbnails[0].Base64)));
            Assert.Empty(services.GetAllTemplates(false)[0].Thumbnails);

            // In JSON the full path is under FullDataSetName, not under the DataSetPath property
            // name, so key names differ between the forms.
            JArray json = JArray.Parse(services.GetAllTemplatesAsJSON(false));
            Assert.Equal(3, json.Count);
            Assert.Equal("Customer.xsd", (string)json[1]["DataSetName"]);
            Assert.Equal("/DataSets/Customer.xsd", (string)json[1]["FullDataSetName"]);
            Assert.Contains("<DataSetName>Invoice.xsd</DataSetName>", services.GetAllTemplatesAsXML(false));
        }

        [Fact]
        public void ListsTemplatesByMarkerFilter()
        {
            // (Finance = B2C and Region = EU) or Finance = B2B: Letter and Invoice, not Reminder.
            Filter filter = new Filter
            {
                FilterOperator = FilterOperator.Or,
                FilterList = new List<Filter> { new Filter { FilterOperator = FilterOperator.And,
                    ConditionList = new List<Condition> { Marker("Finance", "B2C"), Marker("Region", "EU") } } },
                ConditionList = new List<Condition> { Marker("Finance", "B2B") }
            };
            Assert.Equal(new[] { "Invoice.xta", "Letter.xta" }, services.GetTemplatesByMarkerQuery(filter, false).Select(t => t.Name));
            Assert.Equal(2, JArray.Parse(services.GetTemplatesByMarkerQueryAsJSON(filter, false)).Count);

            // A single match comes back as one object; the client still gives a list.
            Filter onlyReminder = new Filter { FilterOperator = FilterOperator.And, ConditionList = new List<Condition> { Marker("Region", "EU"),
                new Condition { Field = "Finance", ConditionOperator = ConditionOperator.NotEqual, Value = "B2C" } } };
            // In JSON the template's name sits under TemplateName, unlike the Name property of the
            // object form.
            Assert.Equal("Reminder.xta", (string)JArray.Parse(services.GetTemplatesByMarkerQueryAsJSON(onlyReminder, false)).Single()["TemplateName"]);
            Assert.DoesNotContain("Letter.xta", services.GetTemplatesByMarkerQueryAsXML(onlyReminder, false));
            // A null filter is refused with ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => services.GetTemplatesByMarkerQuery(null, false));
        }

        [Fact]
        public void ListsDataSetsPrintersAndLanguages()
        {
            // Data sets come back Customer before Invoice, so index 1 in the JSON form is Invoice.
            Assert.Equal(new[] { "Customer.xsd", "Invoice.xsd" }, services.GetAllDataSets().Select(d => d.Name));
            Assert.Equal("/DataSets/Invoice.xsd", (string)JArray.Parse(services.GetAllDataSetsAsJSON())[1]["FullDataSetName"]);
            Assert.Contains("<DataSet>", services.GetAllDataSetsAsXML());

            // Printers are plain names: a string list, a JSON array of strings, and Printer
            // elements in XML.
            Assert.Equal(new[] { "Office", "Warehouse" }, services.GetPrinters());
            Assert.Equal(new[] { "Office", "Warehouse" }, JArray.Parse(services.GetPrintersAsJSON()).Select(p => (string)p));
            Assert.Contains("<Printer>Warehouse</Printer>", services.GetPrintersAsXML());

            // fr_BE has an empty description, which the server writes as an empty element.
            List<Language> languages = services.GetLanguages();
            Assert.Equal(new[] { "nl_BE", "fr_BE", "en_US" }, languages.Select(l => l.Code));
            // Only nl_BE is the default language; in JSON the flag is a real boolean, not text.
            Assert.Equal(new[] { true, false, false }, languages.Select(l => l.Default));
            Assert.Equal("", languages[1].Description);
            Assert.Equal(new[] { true, false, false }, JArray.Parse(services.GetLanguagesAsJSON()).Select(l => (bool)l["Default"]));
            Assert.Contains("<Default>true</Default>", services.GetLanguagesAsXML());
        }

        [Fact]
        public void ListsATemplatesDynamicFields()
        {
            List<DynamicField> fields = services.GetTemplateDynamicFields("Invoice.xta");
            // The fields keep the server's order, one of each of these four types.
            Assert.Equal(new[] { DynamicFieldType.SingleLineText, DynamicFieldType.Number, DynamicFieldType.Date, DynamicFieldType.Options },
                fields.Select(f => f.Type).ToArray());
            Assert.Equal("REF-1", fields[0].Default);
            Assert.True(fields[0].Required);
            // Maximum is set on the Number field; the Options field has both its chosen defaults
            // and the full list of allowed values.
            Assert.Equal(9, fields[1].Maximum);
            Assert.Equal(new[] { "Mail", "Print" }, fields[3].Defaults);
            Assert.Equal(new[] { "Mail", "Print", "Fax" }, fields[3].Values);
            Assert.Equal("Due date", (string)JArray.Parse(services.GetTemplateDynamicFieldsAsJSON("Invoice.xta"))[2]["PublicName"]);
            Assert.Contains("<Name>Copies</Name>", services.GetTemplateDynamicFieldsAsXML("Invoice.xta"));
            // A template the server does not know gives the WebException of the failed request,
            // not an empty list.
            Assert.Throws<WebException>(() => services.GetTemplateDynamicFields("Unknown.xta"));
        }

        [Fact]
        public void CreatesADocumentFromADataSetQueryAndRetrievesIt()
        {
            // The file location comes out as /out plus letter plus the Docx extension, with no
            // suffix; the last argument is the copy count that the server reports as printCopies.
            QueryParameter[] query = QueryParameter.GetQueryParameterArrayForCreateDocumentByDataSetQuery("Letter.xta",
                TemplateItemType.TEMPLATE_ITEM_V3, "", "Id=7", "en_US", "", "/out", "letter", FileNameSuffix.none, FileExtension.Docx,
                "", "", "", "2");
            DocumentInfo info = services.CreateDocumentByDataSetQuery(query);
            Assert.True(info.IsFinished);
            Assert.Equal("/out/letter.docx", info.FileLocation);
            // FileExtension holds the MIME type of the made file, not a dot extension.
            Assert.Equal("application/vnd.openxmlformats-officedocument.wordprocessingml.document", info.FileExtension);
            // Each check gives its connection back, so a third one in a row still gets through.
            for (int check = 0; check < 3; check++)
                Assert.True(services.IsDocumentFinished(info.RequestId));

            using (StreamReader reader = new StreamReader(services.RetrieveDocumentAsStream(info.RequestId)))
            {
                string document = reader.ReadToEnd();
                Assert.Contains("Document from template Letter.xta", document);
                Assert.Contains("query = all", document);
                Assert.Contains("key = Id=7", document);
                Assert.Contains("printCopies = 2", document);
            }
            // The JSON form gives the request ID as a 32-character string.
            Assert.Equal(32, ((string)JObject.Parse(services.CreateDocumentByDataSetQueryAsJSON(query))["RequestId"]).Length);
            Assert.Contains("<IsFinished>true</IsFinished>", services.CreateDocumentByDataSetQueryAsXML(query));
        }

        [Fact]
        public void CreatesADocumentFromXmlData()
        {
            // The name given to CreateDocumentData reaches the server as the Requester, and the
            // dynamic field's FinalValue is sent as its value.
            CreateDocumentData data = new CreateDocumentData("alice");
            // The data is XML, so the escaped &amp; comes out in the document as a plain
            // ampersand.
            data.setInputData("Invoice.xsd", "<Invoice><Customer>Alice &amp; Co</Customer><Total>12.50</Total></Invoice>");
            data.setDynamicFieldData(new List<DynamicField> { new DynamicField { Name = "Reference", FinalValue = "R-9" } });
            QueryParameter[] query = QueryParameter.GetQueryParameterArrayForCreateDocumentByXMLData("Invoice.xta", null, "nl_BE", "",
                "/out", "invoice", FileNameSuffix.timestamp_date_time, FileExtension.Pdf, "", "", "", "1");

            DocumentInfo info = services.CreateDocumentByXMLData(query, data);
            Assert.Equal("application/pdf", info.FileExtension);
            // RetrieveDocumentAsBase64String gives the document as Base64 text, which is decoded
            // here so its lines can be read.
            string document = Encoding.UTF8.GetString(Convert.FromBase64String(services.RetrieveDocumentAsBase64String(info.RequestId)));
            Assert.Contains("Document from template Invoice.xta", document);
            Assert.Contains("Requester = alice", document);
            Assert.Contains("Reference = R-9", document);
            Assert.Contains("Invoice/Invoice/Customer = Alice & Co", document);
            Assert.Contains("Invoice/Invoice/Total = 12.50", document);

            Assert.True((bool)JObject.Parse(services.CreateDocumentByXMLDataAsJSON(query, data))["IsFinished"]);
            Assert.Contains("<FileLocation>/out/invoice.pdf</FileLocation>", services.CreateDocumentByXMLDataAsXML(query, data));
        }

        [Fact]
        public void TrustsTheAdditionalCertificateForItsOwnRequestsOnly()
        {
            Assert.Contains("Office", services.GetPrinters());
            // A plain WebClient with the same credentials fails on the same URL, so the client
            // must trust the certificate only for its own requests, not through a setting for the
            // whole process.
            using (WebClient other = new WebClient { Credentials = new NetworkCredential(Servers.DocUser, Servers.DocPassword) })
                Assert.Throws<WebException>(() => other.DownloadString(Servers.DocServerUrl + "getPrinterNames"));
        }

        [Fact]
        public void FailsForAWrongPasswordOrAnUnknownDocument()
        {
            RenraLinNucleusServices wrong = new RenraLinNucleusServices(Servers.DocServerUrl, Servers.DocUser, "wrong", false, Servers.DocServerCertificate);
            // A wrong password is refused with HTTP 401, which reaches the caller as a
            // WebException whose message carries the status.
            Assert.Contains("401", Assert.Throws<WebException>(() => wrong.GetPrinters()).Message);
            // An unknown request ID also ends in a WebException.
            Assert.Throws<WebException>(() => services.RetrieveDocumentAsStream("unknown"));
        }
    }
}
