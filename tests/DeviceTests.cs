using System;
using System.IO;
using NorlaLio;
using Xunit;

namespace Tests
{
    /// <summary>EidClass reading a card that stands in as a SoftHSM2 token, filled by tests/run.sh.</summary>
    public class EidTests
    {
        private const string SoftHsmModule = "/usr/lib/softhsm/libsofthsm2.so";
        private readonly EidClass eid = new EidClass();

        [Fact]
        public void ReadsTheHoldersFields()
        {
            eid.Init(SoftHsmModule);
            // ReadInfo gives an empty string on a good read and fills the public fields checked
            // below.
            Assert.Equal("", eid.ReadInfo());
            Assert.Equal(new[] { "Peeters", "Alice Marie J", "592123456789", "85073003328", "30.07.1985", "Gent", "F", "Belg",
                "01.01.2024", "01.01.2034", "Kerkstraat 1", "Gent", "9000" },
                new[] { eid.Name, eid.FirstName, eid.CardNumber, eid.NationalNumber, eid.BirthDate, eid.BirthPlace, eid.Gender,
                    eid.Nationality, eid.BeginValidityDate, eid.EndValidityDate, eid.Street, eid.Municipality, eid.ZIPCode });
            Assert.Equal(File.ReadAllBytes(Servers.EidPhoto), eid.Picture);
        }

        [Fact]
        public void WritesThePhotoAndGivesNothingForAnUnknownLabel()
        {
            eid.Init(SoftHsmModule);
            string photo = Path.Combine(Servers.NewFolder(), "photo.jpg");
            eid.GetPicture(photo);
            Assert.Equal(File.ReadAllBytes(Servers.EidPhoto), File.ReadAllBytes(photo));
            // An unknown label gives an empty string, not null.
            Assert.Equal("", eid.GetData("no_such_label"));
            eid.Dispose();
        }

        [Fact]
        public void AFailedReadDoesNotSpoilTheNextOne()
        {
            eid.Init(SoftHsmModule);
            // A null label fails inside GetData, which returns an empty string and keeps the error
            // in LastException; the next read still works.
            Assert.Equal("", eid.GetData(null));
            Assert.NotNull(eid.LastException);
            Assert.Equal("Peeters", eid.GetData("surname"));
            eid.Dispose();
        }

        [Fact]
        public void AModuleWithoutACardLeavesTheFieldsEmpty()
        {
            // This module has no card present, so ReadInfo leaves the text fields empty and
            // Picture null.
            eid.Init(Servers.EidModuleWithoutCard);
            eid.ReadInfo();
            Assert.Equal("", eid.Name);
            Assert.Equal("", eid.FirstName);
            Assert.Null(eid.Picture);

            // With no photo to write, no file is made.
            string photo = Path.Combine(Servers.NewFolder(), "photo.jpg");
            eid.GetPicture(photo);
            Assert.False(File.Exists(photo));
        }

        [Fact]
        public void AMissingModuleFailsInInit()
        {
            Assert.ThrowsAny<Exception>(() => eid.Init("/nonexistent/pkcs11.so"));
        }
    }

    /// <summary>ScaleClass on a pty pair whose other end is the stand-in scale (stubs/scale.py), started by tests/run.sh.</summary>
    public class ScaleTests
    {
        [Fact]
        public void ReadsWeightsFromTheScale()
        {
            ScaleClass scale = new ScaleClass { Com_Port = Servers.ScalePort };
            string weight;
            // Before Com_Init no port is open: GetWeight returns false and sets the weight to "0".
            Assert.False(scale.GetWeight(out weight));
            Assert.Equal("0", weight);

            // Com_Init returns 0 on success and -1 on failure, and reports in Status either way.
            Assert.Equal(0, scale.Com_Init());
            Assert.Equal("Port com connected", scale.Status);
            try
            {
                Assert.True(scale.GetWeight(out weight));
                Assert.Equal("12.50", weight);
                Assert.True(scale.GetWeight(out weight));
                Assert.Equal("0.75", weight);
            }
            finally
            {
                // The port is closed even when an assertion fails, which frees the pty again.
                scale.sp.Close();
            }
        }

        [Fact]
        public void APortThatDoesNotExistFails()
        {
            ScaleClass scale = new ScaleClass { Com_Port = Path.Combine(Servers.Work, "no-such-port") };
            Assert.Equal(-1, scale.Com_Init());
            Assert.Contains("no-such-port", scale.Status);
            // A second call tries the port again, and fails again.
            Assert.Equal(-1, scale.Com_Init());
        }
    }
}
