/*
 * Key filters meant to be hooked to a TextBox key-down event. Each handler lets editing and
 * navigation keys and unshifted digits through, and sets e.Handled to swallow any other key. The
 * integer and decimal variants also accept one minus sign, and the decimal variant one period,
 * judged only by whether the box text already holds that character.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace zalbeNia.Common
{
    /// <summary>
    /// 输入框按键过滤
    /// </summary>
    public static class InputHelper
    {
        /// <summary>
        /// 只允许输入正整数
        /// </summary>
        public static void PositiveIntBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsControlKey(e.Key) && !IsDigitKey(e.Key))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// 允许输入整数（可为负数）
        /// </summary>
        public static void MinusIntBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (IsControlKey(e.Key) || IsDigitKey(e.Key))
            {
                return;
            }
            // Only the presence of a '-' anywhere in the text is checked, not where the caret is.
            // When sender is not a TextBox the text counts as empty, so a minus always passes.
            if (IsMinusKey(e.Key) && !TextOf(sender).Contains("-"))
            {
                return;
            }
            e.Handled = true;
        }

        /// <summary>
        /// 允许输入小数（可为负数）
        /// </summary>
        public static void DoubleBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (IsControlKey(e.Key) || IsDigitKey(e.Key))
            {
                return;
            }
            string text = TextOf(sender);
            if ((e.Key == Key.OemPeriod || e.Key == Key.Decimal) && !text.Contains("."))
            {
                return;
            }
            if (IsMinusKey(e.Key) && !text.Contains("-"))
            {
                return;
            }
            e.Handled = true;
        }

        private static bool IsDigitKey(Key key)
        {
            // When Shift alone is held, every digit key is rejected, so the symbols on the digit
            // row are blocked; NumPad digits under Shift are rejected too.
            if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                return false;
            }
            return (key >= Key.D0 && key <= Key.D9) || (key >= Key.NumPad0 && key <= Key.NumPad9);
        }

        private static bool IsMinusKey(Key key)
        {
            return key == Key.OemMinus || key == Key.Subtract;
        }

        private static bool IsControlKey(Key key)
        {
            return key == Key.Back || key == Key.Delete || key == Key.Tab || key == Key.Enter
                || key == Key.Left || key == Key.Right || key == Key.Home || key == Key.End;
        }

        private static string TextOf(object sender)
        {
            return (sender as TextBox)?.Text ?? string.Empty;
        }
    }
}
