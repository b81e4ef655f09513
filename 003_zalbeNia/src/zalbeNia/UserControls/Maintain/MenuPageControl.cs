/*
 * Abstract UserControl base that requires each derived page to implement RefreshData, returning
 * its outcome as an EErrorCode.
 */
using jalnoRo.Common.EnumFiles;
using System.Windows.Controls;

namespace zalbeNia.UserControls
{
    /// <summary>
    /// Maintain/Info/Settings，MainPage(子界面) -> Home/Maintain/Info/Settings(菜单界面)
    /// </summary>
    public abstract class MenuPageControl : UserControl
    {
        public abstract EErrorCode RefreshData();
    }
}
