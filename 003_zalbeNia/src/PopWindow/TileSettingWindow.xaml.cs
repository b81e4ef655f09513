/*
 * Shows the tile settings popup; the code-behind only loads the XAML layout and sets no view model
 * or handlers here.
 */
using jalnoRo.Common;
using zalbeNia.Common;
using zalbeNia.ViewModel;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;

namespace zalbeNia.PopWindow {
	/// <summary>
	/// TileSettingWindow.xaml 的交互逻辑
	/// </summary>
	public partial class TileSettingWindow : Panuon.WPF.UI.WindowX {
		public TileSettingWindow() {
			InitializeComponent();

		}
	}
}
