/*
 * Draws a screen layout as WPF controls on the canvas mainCv. Each constructor creates a
 * DrawScreenVm and makes it the DataContext. It then gets the screen info and used module types
 * either by reading a supplied layout through a new JalnoRoSign or from the current sign held by
 * MagerScreenManage. These go to the view model, whose screen body supplies the hub, LDU and
 * signal line controls placed on mainCv behind a 5,5 margin. FitInCanvas later reads the same
 * screen body to scale mainCv uniformly and re-arranges the adorners in titleList.
 */
using jalnoRo.Common;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using zalbeNia.UserControls.Adorners;
using zalbeNia.ViewModel.ControlVM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace zalbeNia.UserControls.Components
{
    /// <summary>
    /// DrawScreenControl.xaml 的交互逻辑
    /// </summary>
    public partial class DrawScreenControl : UserControl
    {
        /// <summary>
        /// Holds the screen body that both DrawScreen overloads fill and FitInCanvas later reads
        /// for the screen size.
        /// </summary>
        private DrawScreenVm _viewModel;

        /// <summary>
        /// Adorners that RefreshAdoner re-arranges after rescaling; it starts empty in both
        /// constructors.
        /// </summary>
        private List<TileNameAdorner> titleList;

        /// <summary>
        /// Draws whatever sign MagerScreenManage currently holds; with no current sign the canvas
        /// stays empty.
        /// </summary>
        public DrawScreenControl()
        {
            InitializeComponent();
            titleList = new List<TileNameAdorner>();

            // The view model must exist before DrawScreen runs, since drawing reads the screen
            // body from it.
            _viewModel = new DrawScreenVm();
            this.DataContext = _viewModel;

            DrawScreen();
        }

        /// <summary>
        /// Draws from the given layout instead of the manager's current sign, parsing it through
        /// its own JalnoRoSign.
        /// </summary>
        public DrawScreenControl(CzScreenLayoutInfo jsonLayout)
        {
            InitializeComponent();
            titleList = new List<TileNameAdorner>();

            _viewModel = new DrawScreenVm();
            this.DataContext = _viewModel;

            DrawScreen(jsonLayout);
        }

        /// <summary>
        /// Children are added in a fixed order: hubs, LDUs, the port hub box, then signal lines.
        /// Any exception is logged and ends the drawing, leaving only what was already added.
        /// </summary>
        private void DrawScreen(CzScreenLayoutInfo jsonLayout)
        {
            try
            {
                var this1 = new JalnoRoSign();
                this1.ReadScreenStructure(jsonLayout);
                MagerScreen currentScreen = this1.GetScreenInfo();
                List<CzModuleTypeInfo> usedModuleTypes = this1.GetScreenModuleTypes();

                _viewModel.DrawScreenStructDataFromJson(currentScreen, usedModuleTypes);

                // Margin added to every element's position, so a hub at PosX 100 lands at
                // Canvas.Left 105.
                Point outsidePt = new Point(5, 5);
                var sBody = _viewModel.GetScreenBody();
                DataTemplate titleCanvasTemplate = (DataTemplate)this.FindResource("TitleAdornerTemplate");
                var adornerLayer = AdornerLayer.GetAdornerLayer(mainCv);
                //首先删除mainCv 里面的组件
                mainCv.Children.Clear();

                if (sBody.HubList.Count > 0)
                {
                    foreach (ScreenHubModuleControl child in sBody.HubList)
                    {
                        mainCv.Children.Add(child);
                        // Hub positions are looked up by HubTitle; a title missing from HubVmDict
                        // throws KeyNotFoundException, which the catch below logs.
                        var location = sBody.HubVmDict[child.HubTitle];
                        Canvas.SetLeft(child, location.PosX + outsidePt.X);
                        Canvas.SetTop(child, location.PosY + outsidePt.Y);
                    }
                }

                if (sBody.LduList.Count > 0)
                {
                    foreach (LDUControl child in sBody.LduList)
                    {
                        mainCv.Children.Add(child);
                        Canvas.SetLeft(child, child.PosX + outsidePt.X);
                        Canvas.SetTop(child, child.PosY + outsidePt.Y);
                        // The LDU is drawn only after it is on the canvas and positioned.
                        child.DrawLDU(true);
                    }
                }

                //生成视频Hub消息
                PortHubBoxControl portHubBox = new PortHubBoxControl();
                portHubBox.DataContext = sBody.ScreenHubs;
                mainCv.Children.Add(portHubBox);
                Canvas.SetLeft(portHubBox, outsidePt.X);
                Canvas.SetTop(portHubBox, outsidePt.Y);
                // A z-index of 99 keeps the port hub box above children left at the default
                // z-index of 0.
                Panel.SetZIndex(portHubBox, 99);

                if (sBody.LineList.Count > 0)
                {
                    foreach (SignalLineControl child in sBody.LineList)
                    {
                        mainCv.Children.Add(child);
                        // Lines sit at the margin origin rather than at a position of their own,
                        // so their coordinates share the 5,5 origin used for hubs and LDUs.
                        Canvas.SetLeft(child, outsidePt.X);
                        Canvas.SetTop(child, outsidePt.Y);
                        child.RefreshLine(false, true);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("<DrawScreen>", ex);
            }
        }
        /// <summary>
        /// Uses the same placement steps as the layout overload. It returns early, leaving the
        /// canvas and view model untouched, when the manager has no current sign.
        /// </summary>
        private void DrawScreen()
        {

            try
            {
                var currentSign  = MagerScreenManage.Instance.GetCurrentSign();
                if(currentSign == null)
                {
                    return;
                }
                MagerScreen currentScreen = currentSign.GetScreenInfo();
                List<CzModuleTypeInfo> usedModuleTypes = currentSign.GetScreenModuleTypes();

                _viewModel.DrawScreenStructDataFromJson(currentScreen, usedModuleTypes);

                Point outsidePt = new Point(5, 5);
                var sBody = _viewModel.GetScreenBody();
                DataTemplate titleCanvasTemplate = (DataTemplate)this.FindResource("TitleAdornerTemplate");
                var adornerLayer = AdornerLayer.GetAdornerLayer(mainCv);
                //首先删除mainCv 里面的组件
                mainCv.Children.Clear();

                if (sBody.HubList.Count > 0)
                {
                    foreach (ScreenHubModuleControl child in sBody.HubList)
                    {
                        mainCv.Children.Add(child);
                        var location = sBody.HubVmDict[child.HubTitle];
                        Canvas.SetLeft(child, location.PosX + outsidePt.X);
                        Canvas.SetTop(child, location.PosY + outsidePt.Y);
                    }
                }

                if (sBody.LduList.Count > 0)
                {
                    foreach (LDUControl child in sBody.LduList)
                    {
                        mainCv.Children.Add(child);
                        Canvas.SetLeft(child, child.PosX + outsidePt.X);
                        Canvas.SetTop(child, child.PosY + outsidePt.Y);
                        child.DrawLDU(true);
                    }
                }

                //生成视频Hub消息
                PortHubBoxControl portHubBox = new PortHubBoxControl();
                portHubBox.DataContext = sBody.ScreenHubs;
                mainCv.Children.Add(portHubBox);
                Canvas.SetLeft(portHubBox, outsidePt.X);
                Canvas.SetTop(portHubBox, outsidePt.Y);
                Panel.SetZIndex(portHubBox, 99);

                if (sBody.LineList.Count > 0)
                {
                    foreach (SignalLineControl child in sBody.LineList)
                    {
                        mainCv.Children.Add(child); ;
                        Canvas.SetLeft(child, outsidePt.X);
                        Canvas.SetTop(child, outsidePt.Y);
                        child.RefreshLine(false, true);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("<DrawScreen>", ex);
            }
        }

        /// <summary>
        /// Only scales once mainCv has been measured; before layout, ActualWidth is 0 and the
        /// canvas is left unscaled.
        /// </summary>
        public void FitInCanvas()
        {
            var sBody = _viewModel.GetScreenBody();
            if (sBody != null)
            {
                //resizing the canvas
                ResizeCanvas(sBody.ScrWidth, sBody.ScrHeight);

                //刷新每个adorner的位置
                RefreshAdoner();
            }

        }

        //Set <mainCv> to the correponding zoom proportion
        private void ResizeCanvas(double shapeWidth, double shapeHeight)
        {
            (mainCv.RenderTransform as TransformGroup).Children.Clear();
            // Expects mainCv.RenderTransform to be a TransformGroup; its children were just
            // cleared, so failing the check below leaves the canvas at scale 1.
            double radioPercent = 100.0;    //总比例
            // Requires all four sizes to be positive, which avoids dividing by zero and scaling to
            // zero or below.
            if (shapeWidth > 0 && shapeHeight > 0 && mainCv.ActualWidth > 0 && mainCv.ActualHeight > 0)
            {
                double ratioH = mainCv.ActualWidth / shapeWidth;
                double ratioV = mainCv.ActualHeight / shapeHeight;
                // The smaller ratio keeps the aspect ratio and fits the whole screen. For example,
                // a canvas of 800x600 and a screen of 1600x900 give ratios of 0.5 and 0.667, so
                // the scale is 0.5.
                double ratio = Math.Min(ratioH, ratioV);
                radioPercent = ratio * radioPercent;

                (mainCv.RenderTransform as TransformGroup).Children.Add(new ScaleTransform(ratio, ratio, 0, 0));
            }
        }

        /// <summary>
        /// Invalidating the arrange makes each adorner lay itself out again after the canvas scale
        /// changes.
        /// </summary>
        private void RefreshAdoner()
        {
            foreach (TileNameAdorner titleAdorner in titleList)
            {
                titleAdorner.InvalidateArrange();
            }
        }







    }
}
