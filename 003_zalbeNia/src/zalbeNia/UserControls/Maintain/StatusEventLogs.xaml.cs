/*
 * Hosts a status log view: the constructor hands the mainStatusLog element to a new StatusLogVm
 * and binds that as the data context. RefreshData does no work and always reports OK.
 */
using zalbeNia.ViewModel;
using System.Windows.Controls;

namespace zalbeNia.UserControls.Maintain
{
    public partial class StatusEventLogs : MenuPageControl
    {
        public StatusEventLogs()
        {
            InitializeComponent();
            _viewModel = new StatusLogVm(this.mainStatusLog);
            this.DataContext = _viewModel;
        }

        #region Private-Prop
        private StatusLogVm _viewModel;
        #endregion
        #region Refresh-Pages
        public override jalnoRo.Common.EnumFiles.EErrorCode RefreshData()
        {
            jalnoRo.Common.EnumFiles.EErrorCode result = jalnoRo.Common.EnumFiles.EErrorCode.OK;


            return result;
        }
        #endregion
    }
}
