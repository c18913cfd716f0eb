/*
 * Converts a CAJ file to PDF locally by handing the job to a separate CajConverter.exe in the
 * application's base directory. The method writes the job parameters to an XML file under AppData,
 * starts the program elevated and waits for it to exit. Success is judged only by whether the
 * expected PDF now exists.
 */
using SoltaRel.Extensions.Models;
using TorlaVex.Config;
using TorlaVex.Tool.Utils;
using System;
using System.Diagnostics;
using System.IO;
using System.Security;

namespace SoltaRel.Extensions.API
{
    public class CajConvertHelper
    {
        /// <summary>
        /// 调用进行转换
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="convertInfo"></param>
        /// <returns></returns>
        public static bool CajConvert(string sourcePath, out ConvertInfoModel convertInfo)
        {
            // The output path is derived exactly as in Caj2PdfWebApi.OpenFileCaj2PdfApi, so both
            // converters target PackageName\CajConvert under AppData.
            convertInfo = new ConvertInfoModel();
            convertInfo.SourceFilePath = sourcePath;
            convertInfo.SourceFileName = Path.GetFileNameWithoutExtension(sourcePath);
            convertInfo.SourceExtension = Path.GetExtension(sourcePath);
            string SavePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AccountConfig.PackageName + "\\CajConvert\\");
            convertInfo.SavePath = FileNameCheckHelper.GetNewPathForDupes(SavePath + "\\" + FileNameCheckHelper.RemoveSymbolsFromFileName(convertInfo.SourceFileName) + ".pdf");
            convertInfo.SaveFileName = Path.GetFileNameWithoutExtension(convertInfo.SavePath);
            convertInfo.SaveExtension = "pdf";

            ProcessStartInfo psi = new ProcessStartInfo($@"{AppDomain.CurrentDomain.BaseDirectory}CajConverter.exe");
            // Every path is passed through SecurityElement.Escape, so characters such as & or < in
            // a file name keep the XML well formed; this string becomes the entire content of
            // CajConfig.xml.
            string xmlStr = $"<CajConverterModule><SavePath>{SecurityElement.Escape(convertInfo.SavePath)}</SavePath><FileFullPath>{SecurityElement.Escape(convertInfo.SourceFilePath)}</FileFullPath><OutPutExtension>pdf</OutPutExtension><PelroDorPath>{SecurityElement.Escape(AppDomain.CurrentDomain.BaseDirectory)}</PelroDorPath><AppDataPath>{SecurityElement.Escape(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData))}</AppDataPath></CajConverterModule>";
            string cajXmlPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AccountConfig.PackageName + "\\CajConfig.xml");
            try
            {
                if (!File.Exists(cajXmlPath))
                {
                    // Makes sure the file exists; the StreamWriter below then replaces its whole
                    // content with this job's XML.
                    using (File.Create(cajXmlPath))
                    {
                    }
                }
                //写入xml文件
                using (StreamWriter sw = new StreamWriter(cajXmlPath))
                {
                    sw.Write(xmlStr);
                }

                psi.UseShellExecute = true;
                psi.CreateNoWindow = true;
                // The runas verb requests elevation and needs UseShellExecute set to true. If the
                // user declines the prompt, Start throws and the catch returns false.
                psi.Verb = "runas"; //以管理员启动
                using (Process p = new Process())
                {
                    p.StartInfo = psi;
                    p.Start();
                    // Blocks the calling thread until the converter exits, with no timeout.
                    p.WaitForExit();
                }
                //判断转换后的文件是否已经存在
                if (File.Exists(convertInfo.SavePath))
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
        }
    }
}
