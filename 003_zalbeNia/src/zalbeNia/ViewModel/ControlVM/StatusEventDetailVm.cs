/*
 * Shows one status log entry together with a rendered image of the affected component.
 * SetStatusLogItem takes the current screen's tile configuration from MagerScreenManage, maps the
 * entry's event level to a drawing level, and asks PictureCommon first for a draw model and then
 * for the image stored in PreviewPict.
 */
namespace zalbeNia.ViewModel.ControlVM
{
    using jalnoRo.Common;
    using jalnoRo.Common.EnumFiles;
    using jalnoRo.ScreenModel;
    using zalbeNia.Common;
    using zalbeNia.ViewModel.Dtos;

    public class StatusEventDetailVm : ViewModelBase
    {
        private string _previewPict;
        public string PreviewPict
        {
            get { return _previewPict; }
            set { _previewPict = value; OnPropertyChanged("PreviewPict"); }
        }

        private LogItemDto _logItem;
        public LogItemDto LogItem
        {
            get { return _logItem; }
            set { _logItem = value; OnPropertyChanged("LogItem"); }
        }

        public StatusEventDetailVm()
        {
            LogItem = new LogItemDto();
        }

        /// <summary>
        /// LogItem is replaced before drawing, so the entry's details still show when the image
        /// cannot be built.
        /// </summary>
        public void SetStatusLogItem(LogItemDto detail)
        {
            LogItem = detail;
            var config = MagerScreenManage.Instance.GetCurrentScreenConfig().TileConfig;
            var logLevel = detail.GetLogData().EventLevel;
            var level = ELogLevel.Info;
            // The comparison ignores case, so "Error" and "ERROR" map to Warn and every other
            // level maps to Info.
            if (logLevel.ToLower() == "error")
            {
                level = ELogLevel.Warn;
            }
            CzDrawShapeModel model;
            // When conversion fails PreviewPict is left unchanged and may still hold the previous
            // entry's image.
            if (PictureCommon.ConvertMagerConfigToDrawModel(config, detail.Component, (int)level, out model) != EErrorCode.Success)
            {
                return;
            }
            PreviewPict = PictureCommon.DrawSignStructureImage(model);                       
        }
    }
}
