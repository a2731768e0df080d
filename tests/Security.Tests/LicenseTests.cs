/*
 * Drives the trial and free licence paths against the real trial file and Perfect.key. Later calls
 * in a test read the files that earlier calls wrote, so their order matters.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Perfect.ERP;
using Perfect.Utils.Lib;
using Xunit;

namespace Security.Tests
{
    // Each test starts on a clean machine: no trial file, no Perfect.key.
    public class LicenseTests
    {
        /// <summary>
        /// The trial file's name carries MyLib.SignSoft(), so it follows the running program's
        /// title.
        /// </summary>
        private static readonly string m_TrialFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles)
            + "\\Perfect Shared\\Perfect." + MyLib.SignSoft() + ".Shared.dll";
        private static readonly string m_KeyFile = Application.StartupPath + "\\Perfect.key";

        public LicenseTests()
        {
            File.Delete(m_TrialFile);
            File.Delete(m_KeyFile);
        }

        [Fact]
        public void CheckLicense_MakesA30DayTrialThenReadsIt()
        {
            Assert.True(new CODE().CheckLicense());
            Assert.Equal("Trial Edition", CODE.SoftInfo);
            // A freshly made 30-day trial is accepted with either 29 or 30 days left.
            Assert.InRange(CODE.DayEnd, 29, 30);
            Assert.True(File.Exists(m_TrialFile));

            Assert.True(new CODE().CheckLicense());
            Assert.Equal("Trial Edition", CODE.SoftInfo);
            Assert.StartsWith("Mua phiên bản thu phí", CODE.Message);
        }

        [Fact]
        public void CheckLicense_FallsBackToFreeWhenTheTrialHasEnded()
        {
            // A zero-day trial is already over when CheckLicense reads it, so that call falls back
            // to Free and writes Perfect.key.
            Assert.True(new CODE().CheckTrial(0));

            Assert.True(new CODE().CheckLicense());
            Assert.Equal("Free Edition", CODE.SoftInfo);
            Assert.True(File.Exists(m_KeyFile));
        }

        [Fact]
        public void CheckTrial_MakesTheTrialThenReadsIt()
        {
            Assert.True(new CODE().CheckTrial(5));
            Assert.InRange(CODE.DayEnd, 4, 5);

            // The existing five-day trial is read back, not replaced by a 30-day one.
            Assert.True(new CODE().CheckTrial(30));
            Assert.InRange(CODE.DayEnd, 4, 5);
        }

        [Fact]
        public void CheckFree_WritesThenReadsTheFreeLicence()
        {
            Assert.True(new CODE().CheckFree());
            Assert.Equal("Free Edition", CODE.SoftInfo);
            Assert.True(File.Exists(m_KeyFile));

            // Clearing TypeSoft makes the second CheckFree take the edition from the file it
            // wrote, not from the static left by the first call.
            CODE.TypeSoft = 0;
            Assert.True(new CODE().CheckFree());
            Assert.Equal("Free Edition", CODE.SoftInfo);
        }

        [Fact]
        public void ReadFile_DeletesADamagedLicenceOrOneOfAnotherMachine()
        {
            File.WriteAllBytes(m_KeyFile, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20 });

            Assert.False(new CODE().ReadFile("Perfect.Lic", CODE.GetComputerCode()));
            Assert.False(File.Exists(m_KeyFile));

            Assert.True(new CODE().CheckFree());
            // A valid file read with another machine's code is refused and deleted, just like a
            // damaged one.
            Assert.False(new CODE().ReadFile("Perfect.Lic", "00000000-0000-0000-0000-000000000000"));
            Assert.False(File.Exists(m_KeyFile));
        }
    }
}
