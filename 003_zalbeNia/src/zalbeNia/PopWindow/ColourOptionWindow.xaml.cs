/*
 * Lets the user choose what to save when colour data is sent; the caller reads GetOption after a
 * true dialog result.
 */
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
        /// 下发选项：bit0 原始色度保存到模组，bit1 目标色度保存到模组
        /// </summary>
        public int GetOption()
        {
            // Each checked box sets its own bit, so both checked gives 1 | 2 = 3 and neither gives
            // 0.
            int option = 0;
            if (ckbSaveOri.IsChecked == true)
            {
                option |= 1;
            }
            if (ckbSaveTar.IsChecked == true)
            {
                option |= 2;
            }
            return option;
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
