/*
 * Base for items placed on the editor canvas, with observable position, size and selection flags,
 * plus border and font settings kept in a separate VisualProperties object. Newtonsoft
 * serialization writes position, size and the selectable/draggable flags but skips IsSelected and
 * VisualProperties. Items read back from JSON therefore start unselected and with default visual
 * settings.
 */
using Newtonsoft.Json;

namespace zalbeNia
{
    /// <summary>
    /// 画布（RichCanvas）上的可绘制项：位置、尺寸、可选/可拖动
    /// </summary>
    public class Drawable : ObservableObject
    {
        private double _top;
        private double _left;
        private double _width;
        private double _height;
        /// <summary>
        /// New items start selectable and draggable; the screen renderer turns these off for tiles
        /// and turns off dragging for modules.
        /// </summary>
        private bool _isSelectable = true;
        private bool _isDraggable = true;
        private bool _isSelected;

        public double Top
        {
            get => _top;
            set => SetProperty(ref _top, value);
        }

        public double Left
        {
            get => _left;
            set => SetProperty(ref _left, value);
        }

        public double Width
        {
            get => _width;
            set => SetProperty(ref _width, value);
        }

        public double Height
        {
            get => _height;
            set => SetProperty(ref _height, value);
        }

        public bool IsSelectable
        {
            get => _isSelectable;
            set => SetProperty(ref _isSelectable, value);
        }

        public bool IsDraggable
        {
            get => _isDraggable;
            set => SetProperty(ref _isDraggable, value);
        }

        [JsonIgnore]
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        /// <summary>
        /// 显示属性（边框粗细、字号）
        /// </summary>
        [JsonIgnore]
        public VisualProperties VisualProperties { get; } = new VisualProperties();
    }

    /// <summary>
    /// 可绘制项的显示属性
    /// </summary>
    public class VisualProperties : ObservableObject
    {
        /// <summary>
        /// Defaults of 1 for border thickness and 12 for font size apply to every new item,
        /// including items read back from JSON, because Drawable does not serialize this object.
        /// </summary>
        private double _borderThickness = 1;
        private double _fontSize = 12;

        public double BorderThickness
        {
            get => _borderThickness;
            set => SetProperty(ref _borderThickness, value);
        }

        public double FontSize
        {
            get => _fontSize;
            set => SetProperty(ref _fontSize, value);
        }
    }
}
