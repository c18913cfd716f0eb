/*
 * Turns images into PDFs through ImageHelp.PictureToPDF, passing the PDF direction, size and
 * margins from SettingsModel. Image2PDFConvert handles one task on the thread pool and names the
 * output from the task's save folder, source name and save extension. AllImgaeToPDFAsync merges a
 * batch into one PDF named after the first task. Both report results as (success, message) tuples
 * and turn exceptions inside their try blocks into a false result carrying the exception message.
 */
using SoltaRel.Extensions.Helpers;
using SoltaRel.Extensions.Models;
using TorlaVex.Tool.Utils;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SoltaRel.Extensions.API
{
    public static class Image2PDF
    {
        /// <summary>
        /// 图片转换PDF
        /// </summary>
        public static async Task<Tuple<bool, string>> Image2PDFConvert(FileConvertTaskModel model, SettingsModel settings)
        {
            return await Task.Run(async () =>
            {
                try
                {
                    string savePath = model.SaveFilePathWithOutName;
                    string fileName = model.SourceFileNameWithoutExtension;
                    string sourceFileExtension = model.SourceFileExtension;
                    string outputExtension = model.SaveFileExtension;
                    // The path is built with a Windows backslash separator, and the candidate is
                    // passed through GetNewPathForDupes before use.
                    string outputPath = FileNameCheckHelper.GetNewPathForDupes(savePath + @"\" + fileName + "." + outputExtension);
                    string sourcefilePath = model.SourceFilePath;

                    if (!System.IO.File.Exists(sourcefilePath))
                    {
                        // A missing source yields true with a message, so callers that check only
                        // Item1 treat it as done.
                        return Tuple.Create<bool, string>(true, "文件不存在");
                    }
                    Dictionary<string, int> imgList = new Dictionary<string, int>()
                    {
                        { sourcefilePath, 1 }
                    };
                    var flag = await ImageHelp.PictureToPDF(imgList, outputPath, settings.PDFDirection, settings.PDFSize, settings.PDFMargins);
                    if (flag.Item1)
                    {
                        return Tuple.Create<bool, string>(true, "");
                    }
                    else
                    {
                        return Tuple.Create<bool, string>(false, "文件转换失败：" + flag.Item2);
                    }
                }
                catch (Exception e)
                {
                    return Tuple.Create<bool, string>(false, e.Message);
                }
            });
        }

        /// <summary>
        /// 多图转PDF
        /// </summary>
        public static async Task<Tuple<bool, string>> AllImgaeToPDFAsync(List<FileConvertTaskModel> taskModels, SettingsModel settings)
        {
            // An empty list throws here, before the try block, so the exception reaches the caller
            // instead of becoming a tuple.
            string savePath = System.IO.Path.GetDirectoryName(taskModels[0].SaveFilePath);
            string outputPath = FileNameCheckHelper.GetNewPathForDupes(savePath + @"\" + taskModels[0].SourceFileNameWithoutExtension + ".pdf");

            Dictionary<string, int> sourceFilePaths = new Dictionary<string, int>();
            foreach (var item in taskModels)
            {
                // Every task gets the same output path, since the whole batch produces one PDF.
                item.SaveFilePath = outputPath;
                // Dictionary.Add throws on a repeated source path, and this too happens outside
                // the try block.
                sourceFilePaths.Add(item.SourceFilePath, 1);
            }

            try
            {
                var result = await ImageHelp.PictureToPDF(sourceFilePaths, outputPath, settings.PDFDirection, settings.PDFSize, settings.PDFMargins);
                if (result.Item1)
                {
                    return Tuple.Create<bool, string>(true, "");
                }
                else
                {
                    return Tuple.Create<bool, string>(false, "合成失败");
                }
            }
            catch (Exception ex)
            {
                return Tuple.Create<bool, string>(false, ex.Message);
            }
        }
    }
}
