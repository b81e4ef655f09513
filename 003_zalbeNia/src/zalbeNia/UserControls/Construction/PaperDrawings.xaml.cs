/*
 * Previews and exports PDF drawings chosen through a view model, shown in the MoonPdfPanel viewer
 * declared in the markup. Each file is resolved as the current working directory, then
 * "MagerFiles", then the selected paper's FilePath, then its PdfFile. The selection handler opens
 * that file, fits it and copies the viewer's current and total page numbers into the view model.
 * The page, fit and zoom buttons then use those numbers as their guards. On load the second list
 * entry is selected when the list holds more than one.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.ViewModel;
using zalbeNia.ViewModel.Dtos;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Xps.Packaging;

namespace zalbeNia.UserControls.Construction
{
    /// <summary>
    /// Interaction logic for PaperDrawigns.xaml
    /// </summary>
    public partial class PaperDrawings : MenuPageControl
    {
        public PaperDrawings()
        {
            InitializeComponent();
            _viewModel = new PaperViewVm();
            this.DataContext = _viewModel;
        }

        #region Private-Properties

        private PaperViewVm _viewModel;

        private XpsDocument readerDoc = null;
        #endregion

        /// <summary>
        /// Refresh Pages
        /// </summary>
        public override EErrorCode RefreshData()
        {
            EErrorCode result = EErrorCode.OK;

            _viewModel.InitData();

            return result;
        }

        /// <summary>
        /// Load Pdf Preview
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes that fire before the control is loaded, or that leave no paper
            // selected, are ignored.
            if (!this.IsLoaded || _viewModel.SelectPaper == null)
            {
                return;
            }

            try
            {
                // With FilePath "A" and PdfFile "b.pdf" the path is <cwd>\MagerFiles\A\b.pdf. It
                // depends on the process's current directory, not on where the executable lives.
                string pdfFilePath = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "MagerFiles", _viewModel.SelectPaper.FilePath), _viewModel.SelectPaper.PdfFile);
                if (!System.IO.File.Exists(pdfFilePath))
                {
                    // When the file is missing, the viewer is unloaded and both counters are
                    // zeroed. This makes the fit and zoom buttons, which require TotalPage > 0, do
                    // nothing.
                    MoonPdfPanel.Unload();
                    MoonPdfPanel.InvalidateVisual();

                    _viewModel.PageNo = 0;
                    _viewModel.TotalPage = 0;
                    return;
                }

                // The finally block closes the busy box even if OpenFile throws. The exception
                // then reaches the outer catch, is only logged, and leaves PageNo and TotalPage at
                // their previous values.
                var ph = MsgBoxHelper.PendingBox(sender);

                try
                {
                    MoonPdfPanel.OpenFile(pdfFilePath);
                    // Applies the same height-then-width fit that BtnClk_Fit uses.
                    MoonPdfPanel.ZoomToHeight();
                    MoonPdfPanel.ZoomToWidth();
                }
                finally
                {
                    ph.Close();
                }

                var currNo = MoonPdfPanel.GetCurrentPageNumber();
                var totalNo = MoonPdfPanel.TotalPages;
                _viewModel.PageNo = currNo;
                _viewModel.TotalPage = totalNo;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// Opens a file from the same folder layout without touching the view model's page
        /// counters. It returns silently when the file does not exist.
        /// </summary>
        private void LoadPdfDocument(string key,string projectFile)
        {
            string pdfFilePath = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "MagerFiles", key), projectFile);
            if (!System.IO.File.Exists(pdfFilePath))
            {
                return;
            }
            MoonPdfPanel.OpenFile(pdfFilePath);
        }

        #region Button Click
        /// <summary>
        /// Export
        /// </summary>
        private void Btnclk_Export(object sender, RoutedEventArgs e)
        {
            var pdfFile = _viewModel.SelectPaper;
            // Export needs a selection with a non-empty FilePath. PdfFile is not checked, so a
            // missing source only surfaces as a logged exception from File.Copy.
            if (pdfFile == null || string.IsNullOrEmpty(pdfFile.FilePath))
            {
                MsgBoxHelper.WarningBox(sender, EErrorCode.SelectionError);
                return;
            }
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "*.pdf|*.pdf";
            saveFileDialog.FileName = pdfFile.Name + ".pdf";
            saveFileDialog.RestoreDirectory = true;
            if (saveFileDialog.ShowDialog().GetValueOrDefault())
            {
                string tarFilePath = saveFileDialog.FileName;
                try
                {
                    string srcFile = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "MagerFiles", pdfFile.FilePath), pdfFile.PdfFile);
                    // Passing true overwrites an existing target file. On any failure the error is
                    // logged and no success message is shown.
                    System.IO.File.Copy(srcFile, tarFilePath, true);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    return;
                }

                MsgBoxHelper.InfoBox(sender, EMessageCode.OperationSuccess);
            }
        }

        private void OnPreview_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking the wheel event handled stops it from being handled further along its route.
            e.Handled = true;
        }

        private void BtnClk_PrevPage(object sender, RoutedEventArgs e)
        {
            var page = _viewModel.PageNo;
            var totalpage = _viewModel.TotalPage;

            // The new page number is computed first and written to the view model after
            // navigation. For example, PageNo 3 leads to GotoPreviousPage and then PageNo 2; on
            // page 1 nothing happens.
            if (page > 1)
            {
                page -= 1;
                MsgBoxHelper.PendingBox(sender, () =>
                {
                    MoonPdfPanel.GotoPreviousPage();
                    _viewModel.PageNo = page;
                });
            }
        }

        private void BtnClk_NextPage(object sender, RoutedEventArgs e)
        {
            var page = _viewModel.PageNo;
            var totalpage = _viewModel.TotalPage;

            // With 4 of 5 pages the viewer moves on and PageNo becomes 5. At 5 of 5, or with
            // TotalPage 0 after a missing file, nothing happens.
            if (page < totalpage)
            {
                page += 1;
                MsgBoxHelper.PendingBox(sender, () =>
                {
                    MoonPdfPanel.GotoNextPage();
                    _viewModel.PageNo = page;
                });
            }
        }

        private void BtnClk_Fit(object sender, RoutedEventArgs e)
        {
            // TotalPage is only non-zero after the selection handler has opened a file, so fit and
            // zoom act only on a loaded document.
            if (_viewModel.TotalPage > 0)
            {
                MsgBoxHelper.PendingBox(sender, () =>
                {
                    MoonPdfPanel.ZoomToHeight();
                    MoonPdfPanel.ZoomToWidth();
                });
            }
        }

        /// <summary>
        /// Zoom-In
        /// </summary>
        private void BtnClk_ZoomIn(object sender, RoutedEventArgs e)
        {
            if (_viewModel.TotalPage > 0)
            {
                MsgBoxHelper.PendingBox(sender, () =>
                {
                    MoonPdfPanel.ZoomIn();
                });
            }
        }

        /// <summary>
        /// Zoom-Out
        /// </summary>
        private void BtnClk_ZoomOut(object sender, RoutedEventArgs e)
        {
            if (_viewModel.TotalPage > 0)
            {
                MsgBoxHelper.PendingBox(sender, () =>
                {
                    MoonPdfPanel.ZoomOut();
                });
            }
        }
        #endregion

        private void MenuPageControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Index 1 is the second entry. With zero or one entries no selection is made here.
            if (_viewModel.PaperList.Count > 1)
            {
                _viewModel.SelectPaper = _viewModel.PaperList[1];
            }
        }
    }
}
