/*
 * Shared, frozen drawing resources for the views: paired status colours, solid brushes, a border
 * pen and a typeface. All of them are created once in static initializers, which C# runs in
 * textual order, so a field built from another must come after it; KBorderPen, for example, needs
 * KBorderBackground set first. The brushes and the pen are frozen so they can be shared across
 * threads and drawing calls, and trying to modify one throws.
 */
using System.Windows;
using System.Windows.Media;

namespace zalbeNia.Common
{
    /// <summary>
    /// 绘图调色板：状态颜色、画刷、画笔、字体
    /// </summary>
    public static class CzControlPaintingHelper
    {
        #region 状态颜色（前景 / 填充2）

        /// <summary>故障</summary>
        public static readonly Color KErrorColor = Color.FromRgb(0xE8, 0x3A, 0x3A);
        /// <summary>
        /// Each colour ending in 2 is the paler fill paired with the stronger foreground colour
        /// above it.
        /// </summary>
        public static readonly Color KErrorColor2 = Color.FromRgb(0xFB, 0xD8, 0xD8);
        /// <summary>预警</summary>
        public static readonly Color KWarnColor = Color.FromRgb(0xF5, 0x9A, 0x23);
        public static readonly Color KWarnColor2 = Color.FromRgb(0xFD, 0xEB, 0xD0);
        /// <summary>离线</summary>
        public static readonly Color KOfflineColor = Color.FromRgb(0x80, 0x80, 0x80);
        public static readonly Color KOfflineColor2 = Color.FromRgb(0xDD, 0xDD, 0xDD);
        /// <summary>温度异常</summary>
        public static readonly Color KAbTempColor = Color.FromRgb(0xD9, 0x4F, 0x9C);
        /// <summary>
        /// The temperature, voltage and pixel colours exist only as Color values here, so code that
        /// needs one as a brush has to create that brush.
        /// </summary>
        public static readonly Color KAbTempColor2 = Color.FromRgb(0xF7, 0xD6, 0xE9);
        /// <summary>电压异常</summary>
        public static readonly Color KAbVoltColor = Color.FromRgb(0x8E, 0x5C, 0xD9);
        public static readonly Color KAbVoltColor2 = Color.FromRgb(0xE6, 0xDA, 0xF7);
        /// <summary>像点异常</summary>
        public static readonly Color KPixelErrColor = Color.FromRgb(0x2E, 0x8B, 0xC9);
        public static readonly Color KPixelErrColor2 = Color.FromRgb(0xD2, 0xE8, 0xF6);
        /// <summary>空白（正常）</summary>
        public static readonly Color KBlankColor = Colors.White;
        /// <summary>灰色（端口）</summary>
        public static readonly Color KGrayColor = Color.FromRgb(0xC8, 0xC8, 0xC8);

        #endregion

        #region 画刷

        /// <summary>
        /// The normal state has brushes but no matching Color fields, so its colours exist only
        /// inside these two brushes.
        /// </summary>
        public static readonly Brush KNormalForeground = Frozen(Color.FromRgb(0x2B, 0xB6, 0x73));
        public static readonly Brush KNormalBackground = Frozen(Color.FromRgb(0xD5, 0xF2, 0xE3));
        /// <summary>
        /// Each status brush wraps a colour constant declared above it, which the textual
        /// initialization order requires.
        /// </summary>
        public static readonly Brush KErrorForeground = Frozen(KErrorColor);
        public static readonly Brush KErrorBackground = Frozen(KErrorColor2);
        public static readonly Brush KWarnForeground = Frozen(KWarnColor);
        public static readonly Brush KWarnBackground = Frozen(KWarnColor2);
        public static readonly Brush KOfflineForeground = Frozen(KOfflineColor);
        public static readonly Brush KOfflineBackground = Frozen(KOfflineColor2);
        /// <summary>边框</summary>
        public static readonly Brush KBorderBackground = Frozen(Color.FromRgb(0x60, 0x60, 0x60));
        /// <summary>画布/未选中背景</summary>
        public static readonly Brush KCanvasBackground = Frozen(Color.FromRgb(0xF0, 0xF2, 0xF5));
        /// <summary>选中背景</summary>
        public static readonly Brush KFocusackground = Frozen(Color.FromRgb(0xBF, 0xDC, 0xFF));
        /// <summary>文字</summary>
        public static readonly Brush KControlTextForeground = Frozen(Color.FromRgb(0x33, 0x33, 0x33));
        /// <summary>连线</summary>
        public static readonly Brush KLineBrush = Frozen(Color.FromRgb(0x1E, 0x6F, 0xD9));

        #endregion

        /// <summary>边框画笔</summary>
        public static readonly Pen KBorderPen = FrozenPen(KBorderBackground, 1);

        /// <summary>微软雅黑</summary>
        public static readonly Typeface KYHTypeface = new Typeface(new FontFamily("Microsoft YaHei"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);

        /// <summary>
        /// Creates a SolidColorBrush and freezes it. A frozen brush cannot change, so code that
        /// wants a variant has to clone it first, which gives a modifiable copy.
        /// </summary>
        private static Brush Frozen(Color color)
        {
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }

        private static Pen FrozenPen(Brush brush, double thickness)
        {
            // The pen holds on to the given brush. Freezing the pen needs that brush to be
            // freezable, which holds for the already-frozen brushes passed in here.
            var pen = new Pen(brush, thickness);
            pen.Freeze();
            return pen;
        }
    }
}
