using System.Windows;
using Panuon.WPF.UI;

namespace zalbeNia.PopWindow
{
    /// <summary>
    /// 色域设置下发选项：色度值是否保存到模块
    /// </summary>
    public partial class ColourOptionWindow : WindowX
    {
        public ColourOptionWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 下发选项（saveOriginalToModule / saveTargetToModule）：1 -- 保存到模块；0 -- 不保存
        /// </summary>
        public byte GetOption()
        {
            return ckbSave.IsChecked == true ? (byte)1 : (byte)0;
        }

        private void BtnClick_Ok(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void BtnClick_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
