/*
 * Modal MAC prompt. The constructor fills the text box. OK sets IsOK and copies the text into MAC
 * before closing, while the other button just closes, leaving IsOK false.
 */
using Panuon.WPF.UI;
using System.Windows;
using System.Windows.Controls;

namespace zalbeNia.NewStruct.View
{
    /// <summary>
    /// InputMAC.xaml 的交互逻辑
    /// </summary>
    public partial class InputMAC : WindowX
    {
        public string MAC { get; set; }
        public bool IsOK { get; set; } = false;

        public InputMAC(string MAC)
        {
            InitializeComponent();
            this.tbMAC.Text = MAC;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.IsOK = true;
            this.MAC = this.tbMAC.Text;
            this.Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
