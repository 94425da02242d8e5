/*
 * Checks how LicenseHandler reacts to its file: a missing file reads as false without an
 * exception, while content it cannot parse makes ReadLicense throw FormatException. In both cases
 * IsValid stays false afterwards.
 */
using System;
using System.IO;
using Xunit;

namespace Telviro.Tests
{
    public class LicenseHandlerTests
    {
        [Fact]
        public void NoFileReadsAsNoLicence()
        {
            LicenseHandler license = new LicenseHandler();
            // A fresh random name in the temp folder makes sure no file exists at the path.
            license.SetPath(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dat"));
            Assert.False(license.ReadLicense());
            Assert.False(license.IsValid());
        }

        [Fact]
        public void AnyFileIsRefused()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "bm90IGEgbGljZW5jZQ==");
            LicenseHandler license = new LicenseHandler();
            license.SetPath(path);
            Assert.Throws<FormatException>(() => license.ReadLicense());
            Assert.False(license.IsValid());
            // The file is deleted only after the asserts pass.
            File.Delete(path);
        }
    }
}
