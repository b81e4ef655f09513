/*
 * Carries the scaled sizes and sorted error lists that PixelCheckVm fills for drawing the screen
 * grid. Only RendarDraw raises a change, so new values in the other properties reach a view only
 * when it reads them again.
 */
using System.Collections.Generic;
using zalbeNia.ViewModel.Dtos;

namespace zalbeNia.ViewModel.ControlVM
{
    /// <summary>
    /// 屏幕Grid绘制参数
    /// </summary>
    public class PixelCheckDrawing : ViewModelBase
    {
        private bool _renderDraw;

        /// <summary>
        /// 实际宽
        /// </summary>
        public int ActualWidth { get; set; }

        /// <summary>
        /// 实际高
        /// </summary>
        public int ActualHeight { get; set; }

        public double DotSize { get; set; }

        public int ModuleWidth { get; set; }
        public int ModuleHeight { get; set; }
        public List<PixelErrorDto> ModuleDrawing { get; set; }
        public List<PixelErrorDto> PixelDrawing { get; set; }

        public bool RendarDraw
        {
            get => _renderDraw;
            set
            {
                _renderDraw = value;
                OnPropertyChanged("RendarDraw");
            }
        }
    }
}
