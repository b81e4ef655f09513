/*
 * A WPF drop-down shows a header box that opens a popup containing a tree, and writes the chosen
 * node names back into that header. Picking a childless node in the tree sets the header to its
 * name and closes the popup. Any checkbox change walks the tree again from its first root and
 * collects the checked leaves. It stores them on the view model and shows their names in the
 * header, separated by commas. The checkbox handler relies on the view model captured when the
 * DataContext changes.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using zalbeNia.ViewModel;
using zalbeNia.ViewModel.ControlVM;

namespace zalbeNia.UserControls.Components
{
	public partial class TreePopupControl : UserControl
	{
		/// <summary>
		/// This is set only when the DataContext is a PopupTreeVm, and the checkbox handler reads
		/// it without a null check.
		/// </summary>
		private PopupTreeVm _viewModel;

		/// <summary>
		/// A mouse leave closes the popup only after the pointer has entered it while it was open.
		/// </summary>
		private bool IsIn;

		public TreePopupControl()
		{
			this.InitializeComponent();
		}

		private void singleHeader_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			// An offset equal to the header's height places the popup just below the header.
			this.singlePopup.Placement = PlacementMode.RelativePoint;
			this.singlePopup.PlacementTarget = this.singleHeader;
			this.singlePopup.VerticalOffset = this.singleHeader.ActualHeight;
			this.singlePopup.StaysOpen = true;
			this.singlePopup.Height = this.singleTree.Height;
			this.singlePopup.Width = this.singleHeader.Width;
			this.singlePopup.IsOpen = true;
		}

		private void singleTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			CheckBoxTreeVm checkBoxTreeVm = (sender as TreeView).SelectedItem as CheckBoxTreeVm;
			// A null selection or a node with children changes nothing.
			if (checkBoxTreeVm == null || checkBoxTreeVm.Children.Count != 0)
			{
				return;
			}
			this.singleHeader.Text = checkBoxTreeVm.NodeName;
			this.singlePopup.IsOpen = false;
		}

		private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (base.DataContext != null)
			{
				PopupTreeVm vm = base.DataContext as PopupTreeVm;
				if (vm != null)
				{
					this._viewModel = vm;
					this.singleHeader.Text = string.Empty;
				}
			}
		}

		/// <summary>
		/// A checked leaf is added and the walk stops there. An unchecked leaf is skipped. A branch
		/// is descended whatever its own check state. IsTile decides whether Id becomes TileNum or
		/// HubId.
		/// </summary>
		private void PickupCheckTile(CheckBoxTreeVm treeItem, ref List<CmbBindingModel> tileList)
		{
			if (treeItem.IsChecked.GetValueOrDefault() && treeItem.IsLeaf)
			{
				if (this._viewModel.IsTile)
				{
					tileList.Add(new CmbBindingModel
					{
						OptionValue = new CzTilePos
						{
							Port = treeItem.Port,
							TileNum = treeItem.Id,
							HubId = treeItem.HubId
						},
						DisplayName = treeItem.NodeName
					});
					return;
				}
				tileList.Add(new CmbBindingModel
				{
					OptionValue = new CzHubPos
					{
						Port = treeItem.Port,
						HubId = treeItem.Id
					},
					DisplayName = treeItem.NodeName
				});
				return;
			}
			if (!treeItem.IsLeaf && treeItem.Children != null && treeItem.Children.Count > 0)
			{
				foreach (CheckBoxTreeVm child in treeItem.Children)
				{
					this.PickupCheckTile(child, ref tileList);
				}
			}
		}

		private void CheckBox_CheckedOrUncheck(object sender, RoutedEventArgs e)
		{
			List<CmbBindingModel> tile = new List<CmbBindingModel>();
			// Only the first root is walked. If TreeData is empty, the list and the header text
			// are both empty.
			if (this._viewModel.TreeData.Count > 0)
			{
				this.PickupCheckTile(this._viewModel.TreeData[0], ref tile);
			}
			StringBuilder stringBuilder = new StringBuilder();
			foreach (CmbBindingModel item in tile)
			{
				stringBuilder.AppendFormat("{0},", item.DisplayName);
			}
			this._viewModel.SelectedNodeList = tile;
			// For example, the names A and B build "A,B,", which is trimmed to "A,B".
			this.singleHeader.Text = stringBuilder.ToString().TrimEnd(new char[]
			{
				','
			});
		}

		private void CloseMultiPopup_Click(object sender, RoutedEventArgs e)
		{
			this.singlePopup.IsOpen = false;
		}

		private void singlePopup_MouseEnter(object sender, MouseEventArgs e)
		{
			if (this.singlePopup.IsOpen)
			{
				this.IsIn = true;
			}
		}

		private void singlePopup_MouseLeave(object sender, MouseEventArgs e)
		{
			if (this.IsIn)
			{
				this.singlePopup.IsOpen = false;
				this.IsIn = false;
			}
		}
	}
}
