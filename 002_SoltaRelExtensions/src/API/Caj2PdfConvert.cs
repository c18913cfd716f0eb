/*
 * Converts a CAJ file to PDF by writing an XML settings file under the user's roaming AppData
 * folder and then launching CajConverter.exe from the application's base directory. CajConvert
 * runs this whole sequence inside Task.Run and reports the outcome as a bool instead of throwing.
 * RemoveSymbolsFromFileName is a separate string helper that does not depend on the conversion.
 */
using SoltaRel.Extensions.Models;
using TorlaVex.Config;
using TorlaVex.Tool.Enums;
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;

namespace SoltaRel.Extensions.API
{
    public class Caj2PdfConvert
    {
        public static async Task<bool> CajConvert(FileConvertTaskModel model) //Caj 转换
        {
            return await Task.Run(async () =>
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(AppDomain.CurrentDomain.BaseDirectory + @"CajConverter.exe");

                string strCajConfig = string.Empty;
                // PreviewServer and CAJ to PDF output goes to SaveFilePath; every other type
                // writes to Caj2PdfPath, the PDF its second stage reads.
                if (model.ConvertType == ConvertType.PreviewServer || model.ConvertType == ConvertType.CAJtoPDF)
                {
                    strCajConfig = @"<CajConverterModule><SavePath>" + model.SaveFilePath + @"</SavePath><FileFullPath>" + model.SourceFilePath + @"</FileFullPath><OutPutExtension>pdf</OutPutExtension><PelroDorPath>" + AppDomain.CurrentDomain.BaseDirectory + @"</PelroDorPath><AppDataPath>" + Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"</AppDataPath></CajConverterModule>";
                }
                else
                {
                    strCajConfig = @"<CajConverterModule><SavePath>" + model.Caj2PdfPath + @"</SavePath><FileFullPath>" + model.SourceFilePath + @"</FileFullPath><OutPutExtension>pdf</OutPutExtension><PelroDorPath>" + AppDomain.CurrentDomain.BaseDirectory + @"</PelroDorPath><AppDataPath>" + Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"</AppDataPath></CajConverterModule>";
                }
                // The settings file lives at %AppData%\<AccountConfig.PackageName>\CajConfig.xml.
                // The folder is not created here, so if it is missing File.Create throws and
                // CajConvert returns false.
                string cajConfigPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AccountConfig.PackageName + @"\CajConfig.xml");
                try
                {
                    if (!File.Exists(cajConfigPath))
                    {
                        using (var db = System.IO.File.Create(cajConfigPath))
                        {

                        }
                    }
                    // StreamWriter truncates any previous contents, so the file holds only the
                    // current task's settings.
                    using (var sw = new StreamWriter(cajConfigPath))
                        sw.Write(strCajConfig);
                    startInfo.UseShellExecute = true;
                    startInfo.CreateNoWindow = true;
                    // The runas verb, which asks Windows to start the converter elevated, needs
                    // UseShellExecute set to true. If the start fails, the exception is caught
                    // below and the method returns false.
                    startInfo.Verb = "runas";
                    using (Process process = new Process())
                    {
                        process.StartInfo = startInfo;
                        process.Start();
                        // Blocks this thread-pool thread until the converter exits; the exit code
                        // is not examined.
                        process.WaitForExit();
                    }
                    await Task.Delay(1000);
                    if (File.Exists(model.SourceFilePath))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                }
                catch (Exception)
                {
                    return false;
                }
            });
        }
        public static string RemoveSymbolsFromFileName(string fileName)
        {
            // \w already matches letters, digits and underscore, so every other character is
            // dropped, including dots and spaces. For example, "a b-c.caj" becomes "abccaj".
            string pattern = @"[^\w\d]";
            string newString = Regex.Replace(fileName, pattern, "");
            return newString;
        }
    }
}
