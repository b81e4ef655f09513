/*
 * Loads a diagnosis report by id after the window first renders, and closes the window if loading
 * fails.
 */
using System;
using Panuon.WPF.UI;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.ViewModel.MenuItem;

namespace zalbeNia.PopWindow
{
    /// <summary>
    /// 诊断报告查看
    /// </summary>
    public partial class CheckReportWin : WindowX
    {
        private CheckReportVm _viewModel;
        private string _reportId;
        private bool _isTest;

        public CheckReportWin(string reportId, bool isTest)
        {
            InitializeComponent();

            // Kept in fields because loading waits for ContentRendered rather than running in the
            // constructor.
            _reportId = reportId;
            _isTest = isTest;
            _viewModel = new CheckReportVm();
            this.DataContext = _viewModel;
        }

        private void WinContentRendered(object sender, EventArgs e)
        {
            var rst = EErrorCode.Success;
            MsgBoxHelper.PendingBox(this, () =>
            {
                rst = _viewModel.InitData(_reportId, _isTest);
            }, EPendingCode.Loading);

            if (rst != EErrorCode.Success)
            {
                MsgBoxHelper.WarningBox(this, rst);
                // Closing after the warning means a failed load never leaves an empty report open.
                this.Close();
            }
        }
    }
}
