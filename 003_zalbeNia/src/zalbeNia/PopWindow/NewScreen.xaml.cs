/*
 * Hosts a sub-screen editor. The view model gets the screen, its DVI settings and this window, and
 * its configuration is saved whenever the window closes.
 */
using Panuon.WPF.UI;
using jalnoRo.ScreenModel.Models.JsonConfigs;

namespace zalbeNia.NewStruct.View
{
    /// <summary>
    /// 子屏编辑窗口：承载 ScreenEditor
    /// </summary>
    public partial class NewScreen : WindowX
    {
        private ScreenEditorVm _viewModel;

        public NewScreen(ScreenEditorVm.Screen screen, MagerProDviSetting dviSetting)
        {
            InitializeComponent();

            _viewModel = new ScreenEditorVm();
            _viewModel.ScreenObj = screen;
            _viewModel.DVISetting = dviSetting;
            _viewModel.WindowX = this;
            this.DataContext = _viewModel;
            this.Closed += (s, e) => _viewModel.SaveConfig();
        }

        /// <summary>
        /// 载入该子屏上次保存的布局
        /// </summary>
        public void LoadLastLayout()
        {
            // Not called by the constructor; a caller that wants the saved layout calls it after
            // creating the window.
            _viewModel.Load();
        }
    }
}
