/*
 * Tests that mailing a scanner configuration or an SMS or staging package leaves exactly one
 * message folder in a per-test outbox, holding a text file with the header and body plus the
 * attached file. The constructor points the "preference/email/outbox" setting at a fresh folder,
 * and Dispose sets it back to "Outbox". Message splits the text file into subject and body, and
 * each success test reopens the attachment through the manager to check that it round-trips. The
 * failure tests check that the call returns false and that the outbox stays empty.
 */
using System;
using System.IO;
using NGSolutionGlobals;
using Xunit;

namespace NGApplicationManager.Tests
{
    /// <summary>
    /// E-mail of configurations, SMS and staging packages (statistics and programming barcodes need WPF): each test
    /// points the mail stand-in at an outbox of its own and reads back what was sent. A package that cannot be saved
    /// is not mailed, and the call answers false.
    /// </summary>
    public class EmailTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own GUID folder.
        /// Without it, Assert.Single in Message would also count mail sent by other tests.
        /// </summary>
        private readonly string _outbox = Path.Combine(TestEnvironment.Root, "Outbox", Guid.NewGuid().ToString("N"));

        public EmailTests()
        {
            // Checking the result stops a test from running against the shared outbox if the
            // setting was not accepted.
            Assert.True(Manager.Resources.SetSettingNode("preference/email/outbox", _outbox));
        }

        public void Dispose()
        {
            // The result is not checked, so a failed reset does not fail a test that otherwise
            // passed.
            Manager.Resources.SetSettingNode("preference/email/outbox", "Outbox");
        }

        private static ApplicationManager Manager
        {
            get { return TestEnvironment.Manager; }
        }

        private static string NewFile(string name)
        {
            // All helper files share one Email folder under the test root. CreateDirectory does
            // nothing if the folder already exists, so repeated calls are harmless.
            string folder = Path.Combine(TestEnvironment.Root, "Email");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, name);
        }

        /// <summary>The only message in the outbox: its folder (with the attachments), subject and body.</summary>
        private string Message(out string subject, out string body)
        {
            // This fails when there are no message folders or more than one, which is why every
            // test needs its own outbox.
            string folder = Assert.Single(Directory.GetDirectories(_outbox));
            // The text is split only at the first blank line (CRLF CRLF), with at most two parts,
            // so blank lines inside the body stay in message[1]. For example, "To: \r\nSubject:
            // X\r\n\r\nA\r\n\r\nB" gives the header "To: \r\nSubject: X" and the body
            // "A\r\n\r\nB".
            string[] message = File.ReadAllText(Path.Combine(folder, "message.txt")).Split(new[] { "\r\n\r\n" }, 2, StringSplitOptions.None);
            // The To line is expected to be empty. The subject is whatever follows this fixed
            // prefix in the header.
            Assert.StartsWith("To: \r\nSubject: ", message[0]);
            subject = message[0].Substring("To: \r\nSubject: ".Length);
            body = message[1];
            return folder;
        }

        private void AssertNothingSent()
        {
            // This passes when the outbox folder was never created or exists but is empty.
            Assert.False(Directory.Exists(_outbox) && Directory.GetFileSystemEntries(_outbox).Length > 0);
        }

        /// <summary>A new configuration "Till" of DS4308, saved.</summary>
        private static string SavedConfiguration(string fileName)
        {
            Scanner scanner = Manager.GetScanner(TestEnvironment.ImportPlugin("DS4308-1.scnplg"));
            scanner.ConfigName = "Till";
            scanner.ConfigFileVersion = "2";
            scanner.Notes = "Front desk";
            string path = NewFile(fileName);
            // The save must succeed, because callers reopen this path and compare its fields with
            // the mailed copy.
            Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, Manager.SaveScannerConfiguration(scanner, path));
            return path;
        }

        /// <summary>The saved configuration opened again, then renamed without saving.</summary>
        private static Scanner OpenedConfiguration(string fileName, out string path)
        {
            path = SavedConfiguration(fileName);
            // Reopening from disk sets ConfigFileName to the saved path. Renaming the
            // configuration afterwards leaves the object differing from its file, and the mail
            // test expects that unsaved change to travel in the attachment.
            Scanner scanner = Manager.GetScanner(path);
            scanner.ConfigName = "Till 2";
            return scanner;
        }

        /// <summary>A new, unsaved SMS or staging package "Line" whose one rule loads the given configuration into DS4308 scanners.</summary>
        private static SMSPackage NewPackage(bool staging, string configuration)
        {
            // A staging package comes from GetSFDPackage and an SMS package from GetSMSPackage.
            // Rule 0 is the single rule a new package starts with.
            SMSPackage package = staging ? Manager.GetSFDPackage() : Manager.GetSMSPackage();
            package.Name = "Line";
            package.Notes = "Night shift";
            package.Rules[0].Plugin = TestEnvironment.ImportPlugin("DS4308-1.scnplg");
            package.Rules[0].EnableConfigureScanner = true;
            package.Rules[0].ConfigFileSource = configuration;
            return package;
        }

        [Fact]
        public void ConfigurationIsMailedWithItsChangesAsAFileThatOpens()
        {
            string path;
            Scanner scanner = OpenedConfiguration("email-till.scncfg", out path);
            string subject, body;

            // The configuration being mailed still has an unsaved name, so success here means its
            // current state was written out for the attachment.
            Assert.True(Manager.EmailScannerConfiguration(scanner));

            string folder = Message(out subject, out body);
            // The attachment keeps the original file name, and it must open with OK state and
            // carry the renamed "Till 2" together with the saved version and notes.
            Scanner mailed = Manager.GetScanner(Path.Combine(folder, "email-till.scncfg"));
            Assert.Equal(GlobalEnumerations.ScannerObjectStates.OK, mailed.State);
            Assert.Equal(new[] { "Till 2", "2", "Front desk" }, new[] { mailed.ConfigName, mailed.ConfigFileVersion, mailed.Notes });
            // Mailing does not point the open configuration at another file; it keeps the path it
            // was opened from.
            Assert.Equal(path, scanner.ConfigFileName);
            Assert.Equal(scanner.Family + " - email-till configuration options", subject);
            // Body lines are joined with "\n". "Modified" is the last write time of the file on
            // disk, not a time taken at mailing.
            Assert.Equal("Scanner family: " + scanner.Family + "\nConfiguration file: email-till.scncfg\nConfiguration name: Till 2\nVersion: 2\nModified: "
                + File.GetLastWriteTime(path) + "\nPlug-in: " + scanner.Plugin.FullNameEx + "\nNotes: Front desk", body);
        }

        [Fact]
        public void ConfigurationThatCannotBeSavedIsNotMailed()
        {
            string path;
            Scanner scanner = OpenedConfiguration("email-blocked.scncfg", out path);
            // The test expects a directory with the attachment's name under Paths.Temp to stop the
            // configuration from being written, so the mail call returns false.
            Directory.CreateDirectory(Path.Combine(Paths.Temp, "email-blocked.scncfg"));

            Assert.False(Manager.EmailScannerConfiguration(scanner));

            AssertNothingSent();
        }

        /// <summary>
        /// The data columns are: staging flag, default-name prefix, file extension, subject ending
        /// and body label. The two package kinds differ in each of these, including the case of
        /// "options".
        /// </summary>
        [Theory]
        [InlineData(false, "SMS Package_", ".smspkg", "SMS Package Options", "SMS package")]
        [InlineData(true, "Staging Package_", ".sfdpkg", "staging package options", "Staging package")]
        public void UnsavedPackageIsMailedUnderItsDefaultNameAsAFileThatOpens(bool staging, string prefix, string extension, string subjectEnd, string bodyStart)
        {
            // The extension is part of the configuration's file name, so the SMS case and the
            // staging case each save their own file.
            SMSPackage package = NewPackage(staging, SavedConfiguration("email" + extension + ".scncfg"));
            // The default name is the prefix, the package name, an underscore and today's date as
            // year.month.day. For the SMS case that is "SMS Package_Line_" followed by the date.
            string name = prefix + "Line_" + DateTime.Now.ToString("yyyy.MM.dd");
            string subject, body;

            Assert.True(staging ? Manager.EmailStagingPackage(package) : Manager.EmailSMSPackage(package));

            string file = Path.Combine(Message(out subject, out body), name + extension);
            SMSPackage mailed = staging ? Manager.GetSFDPackage(file, false) : Manager.GetSMSPackage(file, false);
            // The two package kinds report a good load through different status values.
            Assert.Equal(staging ? GlobalEnumerations.SMSPackageStates.NO_ERROR : GlobalEnumerations.SMSPackageStates.PackageStatusOK, mailed.Status);
            // The rule's configuration in the mailed package must still open, and show the "Till"
            // name it was saved with.
            Assert.Equal(new[] { "Line", "Night shift", "Till" }, new[] { mailed.Name, mailed.Notes, Manager.GetScanner(mailed.Rules[0].ConfigFileSource).ConfigName });
            // The package is mailed under a default name, but it is not given a file name of its
            // own.
            Assert.Null(package.Filename);
            Assert.Equal("Line - " + name + " " + subjectEnd, subject);
            Assert.Equal(bodyStart + ": " + name + "\nNotes: Night shift", body);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PackageThatCannotBeSavedIsNotMailed(bool staging)
        {
            // NewFile only builds a path and does not create the file, so the rule points at a
            // missing configuration and the package cannot be saved.
            SMSPackage package = NewPackage(staging, NewFile("email-missing.scncfg"));

            Assert.False(staging ? Manager.EmailStagingPackage(package) : Manager.EmailSMSPackage(package));

            AssertNothingSent();
        }
    }
}
