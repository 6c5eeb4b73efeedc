/*
 * Uploads a product image to a local shop web service over HTTP, and drops documents into a folder
 * endpoint through DepService, checking the stored files on disk. Each test instance creates its
 * own folders in its constructor, so tests share nothing. DepService reports its results as a bool
 * with an error string, not as exceptions.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NorlaLio;
using NorlaLio.PrestaShopClass;
using Xunit;

namespace Tests
{
    /// <summary>ExecuteImage against the stand-in shop web service, which stores images under $TEST_WORK/shop.</summary>
    public class ShopImageTests
    {
        private readonly string image = Path.Combine(Servers.NewFolder(), "product.jpg");
        private readonly string url = "http://127.0.0.1:" + Servers.ShopPort + "/api/images/products/12";

        public ShopImageTests()
        {
            // 3000 bytes of a repeating pattern: the byte cast keeps the low 8 bits, so i = 37
            // gives 259 and stores 3. Binary data shows the upload does not alter any bytes.
            File.WriteAllBytes(image, Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray());
        }

        [Fact]
        public void UploadsAProductImage()
        {
            // The answer is the service's XML text, and its image element gives the stored size
            // and the new image's id.
            XElement answer = XElement.Parse(new PrestaShopToolsClass().ExecuteImage(url, Servers.ShopKey, "POST", image)).Element("image");
            Assert.Equal("3000", (string)answer.Element("size"));
            // The service keeps each image as <id>.jpg under products and the product number, here
            // 12.
            string stored = Path.Combine(Servers.Work, "shop", "products", "12", (string)answer.Element("id") + ".jpg");
            Assert.Equal(File.ReadAllBytes(image), File.ReadAllBytes(stored));
        }

        [Fact]
        public void AWrongKeyGivesNothing()
        {
            // A refused key gives an empty string rather than an error.
            Assert.Equal("", new PrestaShopToolsClass().ExecuteImage(url, "wrong-key", "PUT", image));
        }
    }

    /// <summary>DepService on the DataExchange replacement, whose endpoint is a local folder.</summary>
    public class DepServiceTests
    {
        private readonly string documents = Servers.NewFolder();
        private readonly string endpoint = Servers.NewFolder();
        private readonly DepService dep = new DepService();

        public DepServiceTests()
        {
            foreach (string name in new[] { "a.pdf", "a.xml", "b.txt", "c.txt" })
                File.WriteAllText(Path.Combine(documents, name), "content of " + name);
        }

        private bool Upload(string login, string directory, string customType, out string error)
        {
            int number;
            // "a;b" names the documents by base name, so every file of a and of b is sent whatever
            // its extension. The upload number is not checked.
            return dep.UploadDocument("licence", login, "password", "Inbox", directory, "a;b", "BE0403170701", customType, out error, out number);
        }

        [Fact]
        public void UploadsTheNamedDocumentsIntoTheEndpoint()
        {
            // The endpoint is a plain folder path here and a file URI in the next test; both forms
            // are accepted.
            dep.ChangeEndpointService(endpoint);
            string error;
            Assert.True(Upload("alice", documents, "ScanDoc", out error), error);

            string[] uploaded = Directory.GetFiles(Path.Combine(endpoint, "Inbox"), "*", SearchOption.AllDirectories);
            // Each document with its VAT number and custom type beside it; c.txt is not named.
            Assert.Equal(new[] { "a.pdf", "a.pdf.txt", "a.xml", "a.xml.txt", "b.txt", "b.txt.txt" }, uploaded.Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal("content of a.pdf", File.ReadAllText(uploaded.Single(f => f.EndsWith("a.pdf"))));
            Assert.Contains("CustomType=ScanDoc", File.ReadAllLines(uploaded.Single(f => f.EndsWith("b.txt.txt"))));
            Assert.Contains("VatNumber=BE0403170701", File.ReadAllLines(uploaded.Single(f => f.EndsWith("b.txt.txt"))));
            // A batch id is set once the upload has run.
            Assert.NotEqual("", dep.batchId);
        }

        [Fact]
        public void AnUnknownCustomTypeIsUbl()
        {
            dep.ChangeEndpointService(new Uri(endpoint).AbsoluteUri);
            string error;
            Assert.True(Upload("alice", documents, "Other", out error), error);
            // A custom type the service does not know, here "Other", is written as UBL.
            Assert.Contains("CustomType=UBL", File.ReadAllLines(Directory.GetFiles(endpoint, "a.pdf.txt", SearchOption.AllDirectories).Single()));
        }

        [Fact]
        public void FailsForAMissingFolderAnUnreachableEndpointOrNoLogin()
        {
            string error;
            dep.ChangeEndpointService(endpoint);
            // The folder is checked before anything is sent.
            Assert.False(Upload("alice", Path.Combine(documents, "missing"), "ScanDoc", out error));
            Assert.Equal("Folder doesn't exist", error);
            // An empty login is refused as a connection error.
            Assert.False(Upload("", documents, "ScanDoc", out error));
            Assert.StartsWith("Connexion error : ", error);

            DepService remote = new DepService();
            int number;
            // Without ChangeEndpointService the default endpoint is not reached, which also ends
            // in a connection error.
            Assert.False(remote.UploadDocument("licence", "alice", "password", "Inbox", documents, "a", "", "", out error, out number));
            Assert.StartsWith("Connexion error : ", error);
            // With no batch started, deleting the current batch reports false.
            Assert.False(remote.DeleteCurrentBatch(""));
        }
    }
}
