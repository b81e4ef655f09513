/*
 * Shows the tile status popup. The closing, redo and close handlers have empty bodies, so closing
 * is never cancelled and those buttons run no code behind.
 */
using System.Windows;
using System.Windows.Controls;

namespace zalbeNia.PopWindow {
	/// <summary>
	/// TileStatusWindow.xaml 的交互逻辑
	/// </summary>
	public partial class TileStatusWindow : Panuon.WPF.UI.WindowX {
		public TileStatusWindow() {
			InitializeComponent();
		}

		private void PopWinClosing(object sender, System.ComponentModel.CancelEventArgs e) {
		}

		private void BtnClick_Redo(object sender, RoutedEventArgs e) {
		}

		private void BtnClick_Close(object sender, RoutedEventArgs e) {
		}
	}
}
