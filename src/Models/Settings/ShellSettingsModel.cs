/*
 * ShellSettingsModel wraps ShellSettings under a property of that name. ShellSettings holds URLs,
 * folder and program paths, signer arguments and the PDF clean-up period, each with a default used
 * when configuration supplies none.
 */
namespace TordaBex.Models.Settings
{
    public class ShellSettingsModel
    {
        public ShellSettings? ShellSettings { get; set; }
    }

    public class ShellSettings
    {
        public string TordaBexUrl { get; set; } = "https://pos.example/";
        public string APIMUrl { get; set; } = "https://apim.example/prod";
        public string PDFDownloadFolder { get; set; } = "C:\\ProgramData\\TordaBex\\Signature";
        public string SimpleSignerProgramPath { get; set; } = "C:\\Program Files\\StepOver\\SimpleSigner\\SimpleSigner.exe";
        public string SimpleSignerArguments { get; set; } = "200 200 400 350 1 0 False signondoc zoomsigx-0 zoomsigy-0 possigx-0 possigy-0 areasig-50";
        /// <summary>
        /// Must be one of the texts SettingsPage offers and CleanUp compares; Never turns deletion
        /// off.
        /// </summary>
        public string CleanUpPDF { get; set; } = "Never";

    }
}
