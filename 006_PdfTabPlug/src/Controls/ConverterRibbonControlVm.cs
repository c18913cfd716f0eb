/*
 * Backs the converter ribbon. Its command takes a ConvertType from a button and opens a window
 * that hosts the converter view, with that conversion already selected. IsOpen allows only one
 * such window at a time and is reset when the window closes.
 */
using SoltaRel.Extensions.View;
using SoltaRel.Extensions.ViewModels.Converter;
using LantanexUI;
using TorlaVex.Tool.Enums;
using PelroDor.Pdf.Wpf;
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace PdfTabPlug.Controls
{
    public class ConverterRibbonControlVm : UIVm
    {
        public PdfEditorPageVm PageVm { get; }
        public bool IsOpen {  get; set; }
        public ConverterRibbonControlVm(PdfEditorPageVm pageVm) : base()
        {
            PageVm = pageVm;
        }

        public string ConverterAppPath
        {
            get => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Converter", "PelroDor.exe");
        }

        public void OpenConverterApp(ConvertType type)
        {
            // Any exception while building or showing the window is swallowed. IsOpen is set last,
            // so a failed attempt leaves it false and a later click tries again.
            try
            {
                // The Closed handler resets IsOpen, so clicks are ignored only while a window is
                // actually open.
                if(!IsOpen)
                {
                    // ConverterMainWindow is a UserControl, so a window hosts it; it opens on the
                    // conversion of the button.
                    var converterVm = new ConverterMainViewModel();
                    converterVm.SelectConvertType(type);
                    Window window = new Window { Content = new ConverterMainWindow(), DataContext = converterVm };
                    window.Closed += (sender, e) => { IsOpen = false; };
                    window.Show();
                    IsOpen = true;
                }
                
            }
            catch
            {

            }
        }

        public void SendConvertTypeToTorlaVex(ConvertType type)
        {

        }

        public ICommand OpenConverterAppCommand => EnsureCommand<ConvertType>((p) =>
        {
            OpenConverterApp(p);
        });
    }
}
