/*
 * Tests that CleanUp removes downloaded PDFs older than the chosen clean-up option, keeps younger
 * ones and takes away folders left empty. Each case saves a download folder into the settings file
 * and reloads the configuration so that CleanUp sees it. It then fills the folder with files whose
 * creation times are set back by the given days.
 */
using TordaBex.Functions;
using TordaBex.Models.Settings;

namespace TordaBex.Tests
{
    public class CleanUpTests
    {
        /// <summary>
        /// Each row gives an age just past the option's span and one just inside it. With "1 Week",
        /// even a 400-day-old file is expected to stay.
        /// </summary>
        [Theory]
        [InlineData("2 Days", -2.1, -1.9, true)]
        [InlineData("1 Month", -32, -27, true)]
        [InlineData("1 Week", -400, -400, false)]
        public void CleanUpDeletesPdfsOlderThanTheOption(string option, double oldDays, double youngDays, bool oldDeleted)
        {
            using var shell = new ShellServices();
            var downloadFolder = Path.Combine(shell.Folder, "Signature");
            Global.SaveShelSettings(new ShellSettings { PDFDownloadFolder = downloadFolder }, false);
            shell.Configuration.Reload();
            string Pdf(string attachment, string name, double days)
            {
                var path = Path.Combine(Directory.CreateDirectory(Path.Combine(downloadFolder, attachment)).FullName, name);
                File.WriteAllText(path, "%PDF");
                File.SetCreationTime(path, DateTime.Now.AddDays(days));
                return path;
            }
            var old = Pdf("att-1", "old.pdf", oldDays);
            var young = Pdf("att-1", "young.pdf", youngDays);
            var onlyOld = Pdf("att-2", "old.pdf", oldDays);
            // A folder that holds only a subfolder.
            var nested = Pdf(Path.Combine("att-0", "sub"), "old.pdf", oldDays);

            ((CleanUp)shell.Get<ICleanUp>()).CleanUpDownloadedFiles(option, CancellationToken.None);

            Assert.Equal(!oldDeleted, File.Exists(old));
            Assert.True(File.Exists(young));
            // att-2 held only the old file, so its folder should be gone whenever that file is
            // deleted.
            Assert.Equal(!oldDeleted, Directory.Exists(Path.GetDirectoryName(onlyOld)));
            Assert.Equal(!oldDeleted, File.Exists(nested));
        }
    }
}
