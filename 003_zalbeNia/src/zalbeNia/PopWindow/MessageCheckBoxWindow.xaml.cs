/*
 * Builds a modal message window that can also offer one or two choices. The constructor copies
 * button contents, button style and button order from the given MessageBoxXSetting onto the
 * WindowXModalDialog attached properties, and places the window over its owner, or on screen when
 * there is none. It then wraps the message, caption, icon and choice texts in a
 * MessageCheckBoxContent, which the setting's ContentTemplate renders.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Panuon.WPF.UI;
using Panuon.WPF.UI.Configurations;

namespace zalbeNia.PopWindow
{
	/// <summary>
	/// MessageCheckBoxWindow.xaml 的交互逻辑
	/// </summary>
	public class MessageCheckBoxWindow : WindowX
	{
		private MessageBoxXSetting _setting;
		private CheckBox _chkBox;
		private Button _defaultButton;
		private object _defaultContent;

		public MessageCheckBoxWindow(string message, string[] choiceTexts, string caption, MessageBoxButton button, MessageBoxIcon icon, Window owner, MessageBoxXSetting setting)
		{
			_setting = setting;

			WindowXModalDialog.SetButtons(this, button);
			WindowXModalDialog.SetOKButtonContent(this, setting.OKButtonContent);
			WindowXModalDialog.SetCancelButtonContent(this, setting.CancelButtonContent);
			WindowXModalDialog.SetYesButtonContent(this, setting.YesButtonContent);
			WindowXModalDialog.SetNoButtonContent(this, setting.NoButtonContent);
			WindowXModalDialog.SetButtonStyle(this, setting.ButtonStyle);
			WindowXModalDialog.SetInverseButtonsSequence(this, setting.InverseButtonsSequence);
			WindowXModalDialog.SetDefaultButton(this, DefaultButton.YesOK);

			this.Owner = owner;
			this.Title = caption ?? "";
			this.InteropOwnersMask = setting.InteropOwnersMask;
			this.WindowStartupLocation = owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner;
			this.Style = setting.WindowXStyle;
			// choiceTexts must not be null, since its Length is read. With {"A"} the content is
			// not in select mode, ChoiceText0 is "A" and ChoiceText1 is "". Two or more texts turn
			// on select mode, start it checked and use only the first two.
			this.Content = new MessageCheckBoxContent()
			{
				IsSelectMode = choiceTexts.Length > 1,
				IsCheck = choiceTexts.Length > 1,
				ChoiceText0 = choiceTexts.Length > 0 ? choiceTexts[0] : "",
				ChoiceText1 = choiceTexts.Length > 1 ? choiceTexts[1] : "",
				Message = message,
				Caption = caption,
				MessageBoxIcon = icon,
				ButtonStyle = setting.ButtonStyle,
			};
			this.ContentTemplate = setting.ContentTemplate;
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
		}
	}
}
