/*
 * Turns an old-format layout into the current one in place. It takes the old Layout, then fills in
 * what the old format lacks: a DVI rectangle copied from the screen bounds, one master LDU,
 * metadata with a default DVI setting, and one whole-screen entry.
 */
using System.Linq;

namespace jalnoRo.ScreenModel.Models.JsonConfigs
{
    public partial class CzScreenLayoutInfo
    {
        /// <summary>
        /// 由旧格式布局(无lduSetting)转换
        /// </summary>
        public void ReadOldLayoutInfo(CzScreenOldLayoutInfo oldLayout)
        {
            Layout = oldLayout.Layout;
            MagerVersion = Layout.MagerVersion;
            // Width 0 marks an unset DVI rectangle. It is filled from the Screen bounds only when
            // Screen exists.
            if (Layout.DviRect.Width == 0 && Layout.Screen != null)
            {
                Layout.DviRect.PosX = Layout.Screen.ScreenX;
                Layout.DviRect.PosY = Layout.Screen.ScreenY;
                Layout.DviRect.Width = Layout.Screen.ScreenWidth;
                Layout.DviRect.Height = Layout.Screen.ScreenHeight;
            }
            //旧格式没有主备设置：第一台LDU为主
            if (Layout.ScreenLdus.Count > 0 && !Layout.ScreenLdus.Any(t => t.LduSetting.IsMaster == 1))
            {
                // Runs only when no LDU is master, so an existing master is kept and the first LDU
                // is never made a second one.
                Layout.ScreenLdus[0].LduSetting.IsMaster = 1;
            }
            if (Layout.Metadata == null)
            {
                // Metadata and DviSetting are created only when missing, so values already present
                // are kept.
                Layout.Metadata = new MetaDataInfo();
            }
            if (Layout.Metadata.DviSetting == null)
            {
                Layout.Metadata.DviSetting = MagerProDviSetting.CreateDefault();
            }
            //旧格式只有一个整屏
            if (Layout.Metadata.ScreenList.Count == 0)
            {
                Layout.Metadata.ScreenList[1] = new ScreenLayoutInfo();
            }
        }
    }
}
