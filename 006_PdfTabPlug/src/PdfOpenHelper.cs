/*
 * Opens a PDF by copying the file into memory and loading it from there. If the load fails with
 * InvalidPasswordException, it asks for a password through a modal PasswordWindow on the UI
 * thread. Each password entered retries the load until one succeeds or the dialog is closed. The
 * retry lambda writes the loaded document through a ref parameter into the local that
 * OpenDocumentProcessPassword returns, so a null result means the user gave up.
 */
using PelroDor.Pdf;
using PelroDor.Pdf.Net;
using PelroDor.Pdf.Net.Exceptions;
using PdfTabPlug.Windows;
using System;
using System.IO;
using System.Windows;

namespace PdfTabPlug
{
    public class PdfOpenHelper
    {
        public PdfDocument OpenDocument(string filePath, string password = null)
        {
            using (FileStream fstream = File.OpenRead(filePath))
            {
                // The file stream is closed when the using block ends; the document is loaded from
                // this in-memory copy.
                MemoryStream mstream = new MemoryStream();
                fstream.CopyTo(mstream);
                return OpenDocumentProcessPassword(mstream, password);
            }
        }
        /// <summary>
        /// 输入文档密码
        /// </summary>
        bool InputDocumentPassword(Func<string, bool> handler)
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                //如果调用此方法线程不是UI线程， 那么递归到UI线程调用
                return Application.Current.Dispatcher.Invoke(() =>
                {
                    return InputDocumentPassword(handler);
                });
            }
            PasswordWindow dialog = new PasswordWindow()
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ProcessPasswordHandler = handler,
            };
            // A null from ShowDialog counts as cancelled, so only a successful password check
            // returns true.
            return dialog.ShowDialog() ?? false;
        }
        /// <summary>
        /// Any load failure returns false, whether a wrong password or another error, so the dialog
        /// shows its error and lets the user try again.
        /// </summary>
        bool ProcessPasswordHandler(ref PdfDocument doc, System.IO.Stream stream, string password)
        {
            try
            {
                doc = PdfDocument.Load(stream, new PdfForms(), password, true);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        PdfDocument OpenDocumentProcessPassword(System.IO.Stream stream, string password)
        {
            PdfDocument doc = null;
            try
            {
                // Exceptions other than InvalidPasswordException propagate to the caller.
                doc = PdfDocument.Load(stream, new PdfForms(), password, true);
                return doc;
            }
            catch (InvalidPasswordException)
            {
                //该文档已加密
                if (InputDocumentPassword((pwd) => ProcessPasswordHandler(ref doc, stream, pwd)))
                {
                    return doc;
                }
            }
            // Reached only when the password dialog closed without a successful load.
            return default;
        }
    }
}
