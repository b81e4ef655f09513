/*
 * Carries the display data and the check state for MessageCheckBoxWindow. Only IsCheck raises
 * change notification, so the other properties must be set before the window shows.
 */
using Panuon.WPF.UI;
using System.Windows;

namespace zalbeNia.PopWindow
{
    /// <summary>
    /// MessageCheckBoxWindow 的内容（消息、勾选项、按钮样式）
    /// </summary>
    public class MessageCheckBoxContent : NotifyPropertyBase
    {
        public bool IsSelectMode { get; set; }

        private bool _isCheck;
        public bool IsCheck
        {
            get => _isCheck;
            set => SetProperty(ref _isCheck, value);
        }

        public string ChoiceText0 { get; set; }

        public string ChoiceText1 { get; set; }

        public string Message { get; set; }

        public string Caption { get; set; }

        public MessageBoxIcon MessageBoxIcon { get; set; }

        public Style ButtonStyle { get; set; }
    }
}
