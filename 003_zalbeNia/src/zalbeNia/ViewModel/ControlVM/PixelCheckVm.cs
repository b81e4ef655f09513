/*
 * Fetches the screen's pixel and module error results over HTTP, keeps them as sorted lists in
 * ScreenDrawing, and turns screen sizes into drawing sizes for a zoom ratio. QueryData blocks on
 * the remote call and fills private size fields and ScreenDrawing's lists. UpdateControls must
 * follow it to publish the sizes and copy the lists into the bound PixelErrList and ModuleErrList.
 * RejustRadio recomputes only the scaled sizes for a new ratio, and DoPixelCheck asks the remote
 * side to run a check. Each drawn unit is 4 × Ratio.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using zalbeNia.ViewModel.Dtos;

namespace zalbeNia.ViewModel.ControlVM
{
    /// <summary>
    /// 像点检测的模型
    /// </summary>
    public class PixelCheckVm: ViewModelBase
    {
        #region 成员变量

        /// <summary>
        /// 屏体尺寸参数
        /// </summary>
        int scrHeight;
        /// <summary>
        /// These size fields are set by a successful QueryData and stay zero until then. At zero,
        /// UpdateControls and RejustRadio give zero drawing sizes and a 1 × 1 canvas.
        /// </summary>
        int scrWidth;
        int moduleHeight;
        int moduleWidth;

        private ObservableCollection<PixelErrorDto> _errorDotList;
        private ObservableCollection<PixelErrorDto> _errorModuleList;
        private int _screenWidth;
        private int _screenHeight;
        private int _canvasWidth;
        private int _canvasHeight;
       
        #endregion

        /// <summary>
        /// 重绘Drawing的事件
        /// </summary>
        public EventHandler DrawEvent;

        /// <summary>
        /// 坏点列表
        /// </summary>
        public ObservableCollection<PixelErrorDto> PixelErrList {
            get =>_errorDotList;
            set
            {
                _errorDotList = value;
                OnPropertyChanged("PixelErrList");
            }
        }
        public PixelCheckDrawing ScreenDrawing { get; set; }

        public ObservableCollection<PixelErrorDto> ModuleErrList
        {
            get => _errorModuleList;
            set
            {
                _errorModuleList = value;
                OnPropertyChanged("ModuleErrList");
            }
        }

        public string Title { get; set; }

        /// <summary>
        /// 屏幕的宽度
        /// </summary>
        public int ScreenWidth
        {
            get => _screenWidth;
            set { _screenWidth = value; OnPropertyChanged("ScreenWidth"); }
        }
        /// <summary>
        /// 屏幕高度
        /// </summary>
        public int ScreenHeight
        {
            get => _screenHeight;
            set { _screenHeight = value; OnPropertyChanged("ScreenHeight"); }
        }

        /// <summary>
        /// 画布宽度
        /// </summary>
        public int CanvasWidth
        {
            get => _canvasWidth;
            set
            {
                _canvasWidth = value;
                OnPropertyChanged("CanvasWidth");
            }
        }

        /// <summary>
        /// 画布高度
        /// </summary>
        public int CanvasHeight
        {
            get => _canvasHeight;
            set
            {
                _canvasHeight = value;
                OnPropertyChanged("CanvasHeight");
            }
        }
        /// <summary>
        /// 比例
        /// </summary>
        public double Ratio { get; set; }

        #region 构造函数

        public PixelCheckVm()
        {            
            // Ratio starts at 1, so the dot size is 4 before any data or zoom change.
            Ratio = 1;

            ScreenDrawing = new PixelCheckDrawing();
            ScreenDrawing.DotSize = 4 * Ratio;
            ScreenDrawing.PixelDrawing = new List<PixelErrorDto>();
            ScreenDrawing.ModuleDrawing = new List<PixelErrorDto>();

            PixelErrList = new ObservableCollection<PixelErrorDto>();
            ModuleErrList = new ObservableCollection<PixelErrorDto>();

            this.Title = Common.ResourceHelper.GetString("Key_像点检测");
        }
        #endregion

        public EErrorCode QueryData()
        {
            var errCode = EErrorCode.Success;
            try
            {
                // Wait blocks the caller until the HTTP call finishes. A failure arrives as an
                // exception, which the catch logs and reports as LocalError.
                var task = MainHttpMethod.Instance.GetAllPixelCheckResult();
                task.Wait();
                var result = task.Result;
                // On any non-success code the size fields and lists keep their previous values.
                errCode = (EErrorCode)result.ErrorCode;
                if (errCode == EErrorCode.Success)
                {
                    var data = result.ReturnData;
                    scrHeight = data.TotalHeight;
                    scrWidth = data.TotalWidth;
                    moduleHeight = data.ModuleHeight;
                    moduleWidth = data.ModuleWidth;

                    // The module list is cleared, refilled, then replaced by a new list sorted by
                    // PosX and then PosY, so ScreenDrawing holds a new list object after each
                    // successful query. Example: (2,0), (1,5), (1,3) become (1,3), (1,5), (2,0).
                    ScreenDrawing.ModuleDrawing.Clear();
                    foreach (var cell in data.ModuleList)
                    {
                        PixelErrorDto dot = new PixelErrorDto()
                        {
                            PosX = cell.PosX,
                            PosY = cell.PosY,
                            ErrorStatus = cell.ErrorStatus,
                        };
                        ScreenDrawing.ModuleDrawing.Add(dot);
                    }
                    //排序
                    ScreenDrawing.ModuleDrawing = ScreenDrawing.ModuleDrawing.OrderBy(t => t.PosX).ThenBy(t => t.PosY).ToList();

                    // The pixel list is rebuilt and sorted the same way as the module list.
                    ScreenDrawing.PixelDrawing.Clear();
                    foreach (var blkd in data.PixelList)
                    {
                        PixelErrorDto dot = new PixelErrorDto()
                        {
                            PosX = blkd.PosX,
                            PosY = blkd.PosY,
                            ErrorStatus = blkd.ErrorStatus,
                        };
                        ScreenDrawing.PixelDrawing.Add(dot);
                    }
                    //排序
                    ScreenDrawing.PixelDrawing = ScreenDrawing.PixelDrawing.OrderBy(t => t.PosX).ThenBy(t => t.PosY).ToList();

                }
            }
            catch (Exception e)
            {
                jalnoRo.Common.LogHelper.Error(e);
                errCode = EErrorCode.LocalError;
            }
            return errCode;
        }

        /// <summary>
        /// 更新界面对象
        /// </summary>
        public void UpdateControls()
        {
            // Uses the same scaling formulas as RejustRadio, with results truncated to int.
            // Example: Ratio 0.5 gives dotSz 2, and scrWidth 321 gives ActualWidth 642 and
            // CanvasWidth 643.
            this.ScreenWidth = scrWidth;
            this.ScreenHeight = scrHeight;
            double dotSz = 4 * Ratio;
            ScreenDrawing.DotSize = dotSz;
            ScreenDrawing.ActualWidth = (int)(scrWidth * dotSz);
            ScreenDrawing.ActualHeight = (int)(scrHeight * dotSz);
            ScreenDrawing.ModuleWidth = (int)(moduleWidth * dotSz);
            ScreenDrawing.ModuleHeight = (int)(moduleHeight * dotSz);
            // The canvas is one unit larger than the drawing in each direction.
            CanvasWidth = ScreenDrawing.ActualWidth+1;
            CanvasHeight = ScreenDrawing.ActualHeight + 1;
            
            // The bound collections are cleared and refilled in place, so each Add raises its own
            // collection change.
            PixelErrList.Clear();
            ModuleErrList.Clear();
            foreach (var dot in ScreenDrawing.PixelDrawing)
                PixelErrList.Add(dot);

            foreach (var dot in ScreenDrawing.ModuleDrawing)
                ModuleErrList.Add(dot);
        }

        /// <summary>
        /// Changes only Ratio and the scaled sizes. ScreenWidth, ScreenHeight and both error lists
        /// are left as they were. Example: radio 1.5 gives dotSz 6, so a module 32 wide becomes
        /// 192.
        /// </summary>
        public void RejustRadio(double radio)
        {
            Ratio = radio;
            double dotSz = 4 * Ratio;
            ScreenDrawing.DotSize = dotSz;
            ScreenDrawing.ActualWidth = (int)(scrWidth * dotSz);
            ScreenDrawing.ActualHeight = (int)(scrHeight * dotSz);
            ScreenDrawing.ModuleWidth = (int)(moduleWidth * dotSz);
            ScreenDrawing.ModuleHeight = (int)(moduleHeight * dotSz);
            CanvasWidth = ScreenDrawing.ActualWidth + 1;
            CanvasHeight = ScreenDrawing.ActualHeight + 1;

        }

        /// <summary>
        /// 下发任务进行像点检测
        /// </summary>
        /// <returns></returns>
        public EErrorCode DoPixelCheck()
        {
            var errCode = EErrorCode.Success;
            try
            {
                // Blocks until the remote call finishes and returns the code it gives back
                // unchanged. Exceptions become LocalError.
                var task = MainHttpMethod.Instance.DoPixelCheck();
                task.Wait();
                errCode =  task.Result;
            }
            catch (Exception e)
            {
                jalnoRo.Common.LogHelper.Error(e);
                errCode = EErrorCode.LocalError;
            }
            return errCode;
        }
    }
}
