/*
 * Asks for one text value whose kind is set by inputType, and closes with a true result when the
 * value is not blank. The caller reads NameContent from the view model.
 */
using System.Windows;
using Panuon.WPF.UI;
using jalnoRo.Common.EnumFiles;
using zalbeNia.Common;
using zalbeNia.ViewModel;

namespace zalbeNia.PopWindow
{
    /// <summary>
    /// 名称输入窗口：1 -- 模板；2 -- 项目；3 -- 拒单原因
    /// </summary>
    public partial class InputNameWindow : WindowX
    {
        private InputNameVm _viewModel;

        public InputNameWindow(int inputType)
        {
            InitializeComponent();

            _viewModel = new InputNameVm(inputType);
            this.DataContext = _viewModel;
            if (!_viewModel.ShowSimple)
            {
                // When the view model is not in simple mode, the box becomes a multi-line field 80
                // units high that accepts Enter.
                tbName.AcceptsReturn = true;
                tbName.TextWrapping = TextWrapping.Wrap;
                tbName.Height = 80;
            }
            // Focus is set on Loaded because the box cannot take focus before the window is
            // loaded.
            this.Loaded += (s, e) => tbName.Focus();
        }

        private void BtnClick_Ok(object sender, RoutedEventArgs e)
        {
            // Whitespace-only text counts as empty.
            if (string.IsNullOrWhiteSpace(_viewModel.NameContent))
            {
                MsgBoxHelper.WarningBox(sender, EErrorCode.CzErr_InputIsNull);
                return;
            }
            this.DialogResult = true;
            this.Close();
        }

        private void BtnClick_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
