/*
 * Turns a screen layout configuration into a flat list of scaled drawing shapes, renders such a
 * list into a PNG returned as Base64 text, saves a WPF element as a JPEG file, and reads a file as
 * Base64. ConvertMagerConfigToDrawModel fills a CzDrawShapeModel whose ActualWidth, ActualHeight
 * and ShapeList are what DrawSignStructureImage needs. DrawSignStructureImage hands each shape in
 * list order to DrawShapePath, so shapes added later paint over earlier ones. Error highlighting
 * is decided while the list is built, from a parsed component text and an event level, and ends up
 * only as fill colours. Every method is static and keeps no state between calls; all but
 * DrawShapePath catch every exception, log it and report it through the return value.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel.Models.JsonConfigs;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using zalbeNia.UserControls.Components;
using System.Windows.Media.Animation;
using Panuon.WPF.UI;
using zalbeNia.UserControls;
using Point = System.Windows.Point;
using Pen = System.Windows.Media.Pen;
using FontFamily = System.Windows.Media.FontFamily;
using RichCanvas;
using Rectangle = System.Drawing.Rectangle;
using System.Globalization;
using System.Windows.Media.TextFormatting;

namespace zalbeNia.Common
{
    /// <summary>
    /// Holds only static helpers, so callers never need an instance.
    /// </summary>
    public class PictureCommon
    {
        /// <summary>
        /// 将控件生成图片
        /// </summary>
        /// <param name="ui"></param>
        /// <param name="imageWidth"></param>
        /// <param name="imageHeight"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static EErrorCode SaveFrameworkElementToImage(FrameworkElement ui, int imageWidth, int imageHeight, string filename, int qualityLevel = 80)
        {
            // Starts as Success and is switched to DataFormatError by the catch below for any
            // exception, so an I/O failure and a layout failure look the same to the caller.
            EErrorCode nRet = EErrorCode.Success;
            try
            {
                // The element is forced to the requested size so its layout matches the bitmap
                // exactly; the bitmap uses 96 dpi, where one device-independent unit is one pixel.
                ui.Height = imageHeight;
                ui.Width = imageWidth;
                //这2步需要
                ui.Arrange(new Rect(0, 0, imageWidth, imageHeight));
                ui.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                DrawScreenControl ctrl = ui as DrawScreenControl;
                if (ctrl != null)
                {
                    // Only a DrawScreenControl has FitInCanvas called, after the new size is
                    // applied and before the final layout pass; other element types skip this
                    // step.
                    ctrl.FitInCanvas();
                }
                ui.UpdateLayout();   //不是直接依赖，但必须

                //图片按绝对路径保存
                FileStream fs = new FileStream(filename, FileMode.Create);
                // Renders at the requested pixel size with premultiplied BGRA. The file above was
                // opened with FileMode.Create, so an existing file at that path is truncated and
                // overwritten.
                RenderTargetBitmap imgBitmap = new RenderTargetBitmap(imageWidth, imageHeight, 96d, 96d, PixelFormats.Pbgra32);
                imgBitmap.Render(ui);
                //声明渲染JPEG图片对象
                JpegBitmapEncoder jpegEn = new JpegBitmapEncoder();
                // JpegBitmapEncoder accepts quality 1 to 100; a value outside that range throws,
                // which lands in the catch and returns DataFormatError.
                jpegEn.QualityLevel = qualityLevel;
                ////创建JpegFrame。
                BitmapFrame bFrame = BitmapFrame.Create(imgBitmap);
                jpegEn.Frames.Add(bFrame);
                // The encoder writes straight into the open file stream, and the data is only
                // complete on disk once the stream is closed right after.
                jpegEn.Save(fs);
                fs.Close();
            }
            catch (Exception ex)
            {
                nRet = EErrorCode.DataFormatError;
                LogHelper.Error("<SaveFrameworkElementToImage>" + ex.Message);
            }

            return nRet;
        }

        /// <summary>
        /// 获取图片的Base64字符串
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string GetImageBase64Data(string filePath)
        {
            try
            {
                // Reads the whole file into memory in one call, so the Base64 text is about four
                // thirds of the file size; any file type works, not only images.
                byte[] bArr = File.ReadAllBytes(filePath);
                return Convert.ToBase64String(bArr);
            }
            catch (Exception ex)
            {
                LogHelper.Error("<GetImageBase64Data>", ex);
                // Any failure, such as a missing file or denied access, is logged and reported as
                // null rather than an empty string.
                return null;
            }
        }

        /// <summary>
        /// 转换mager配置到绘图配置对象模型
        /// </summary>
        /// <param name="mager"></param>
        /// <param name="errorComponent"></param>
        /// <param name="shapeModel"></param>
        /// <returns></returns>
        public static EErrorCode ConvertMagerConfigToDrawModel(CzScreenLayoutConfig mager,
           string errorComponent, int eventLevel, out CzDrawShapeModel shapeModel)
        {
            // The out model is created before the try, so even on failure the caller receives a
            // non-null model holding whatever shapes were added before the exception.
            EErrorCode nRet = EErrorCode.Success;
            shapeModel = new CzDrawShapeModel();
            shapeModel.ShapeList = new List<ShapeItem>();
            // Target size in pixels for the shorter side of the smallest module; it drives the
            // zoom computed below.
            int minSize = 50;
            try
            {
                // The component text picks one highlight mode: hub errors colour a hub's power
                // block, module errors colour one module cell. The ids stay -1 when the text does
                // not match its pattern.
                bool isHubErr = false;
                bool isModErr = false;
                int errorPort = -1;
                int modId = -1;
                int errorX = -1;
                int errorY = -1;

                // Lower-casing first makes the plain Contains checks independent of case; the
                // regexes ignore case anyway.
                errorComponent = errorComponent.ToLower();
                if (errorComponent.Contains("hub"))
                {
                    isHubErr = true;
                    //如Hub[4,2]，取4和2
                    Regex reg = new Regex(@"hub\(p(?<port>[\d]*?),(?<pos>[\d]*?)\)", RegexOptions.IgnoreCase);
                    var match = reg.Match(errorComponent);
                    // If the text names a hub but fails the pattern, hub mode is still on, but
                    // with port and id at -1 no hub matches.
                    if (match.Success)
                    {
                        errorPort = ConvertHelper.ToInt32(match.Groups["port"].Value);
                        // A parsed port of 0 or less is raised to 1, since port numbering starts
                        // at 1.
                        if (errorPort <= 0)
                        {
                            errorPort = 1; //从1开始
                        }
                        modId = ConvertHelper.ToInt32(match.Groups["pos"].Value);
                    }
                }
                else if (errorComponent.Contains("module"))
                {
                    isModErr = true;
                    //如Module[3,1-2]，取3，1，2
                    Regex reg = new Regex(@"module\(p(?<port>[\d]*?),(?<hub>[\d]*?)-(?<mod>[\d]*?)\)", RegexOptions.IgnoreCase);
                    var match = reg.Match(errorComponent);
                    // If the pattern fails, errorX and errorY stay -1 and no module cell is
                    // highlighted.
                    if (match.Success)
                    {
                        errorPort = ConvertHelper.ToInt32(match.Groups["port"].Value);
                        int hubId = ConvertHelper.ToInt32(match.Groups["hub"].Value);
                        int mid = ConvertHelper.ToInt32(match.Groups["mod"].Value);
                        int hubPort = 0;
                        // For bpt_Nova_Pm_In_1 the module id carries the hub port in its hundreds:
                        // 205 gives hubPort 205 / 100 + 1 = 3 and module id 5.
                        if (mager.ScreenType == (int)EPinBlockType.bpt_Nova_Pm_In_1) //5.1,
                        {
                            hubPort = mid / 100 + 1; //modId范围是101,102,...218,使用时要对应回去
                            mid %= 100;    //除模组余数
                        }
                        // Every LDU is searched, so when several contain a matching port, hub and
                        // module, the last match sets errorX and errorY.
                        foreach (CzLduInfo ldu in mager.ScreenLdus)
                        {
                            CzPortLineInfo pl = ldu.LduPorts.FirstOrDefault(t => t.PortNo == errorPort);
                            if (pl != null)
                            {
                                // Hubs are found by CmpAddr, the same address the hub mode
                                // compares when drawing.
                                var hubModel = pl.ComponentList.FirstOrDefault(t => t.CmpAddr == hubId);//定位到Hub
                                if (hubModel != null)
                                {
                                    if (mager.ScreenType == (int)EPinBlockType.bpt_Nova_Pm_In_1) //5.1
                                    {
                                        // Here both the reduced module id and the decoded hub port
                                        // must match.
                                        var ModModel = hubModel.ModuleList.FirstOrDefault(t => t.ModuleId == mid && t.PortHubId == hubPort);
                                        if (ModModel != null)
                                        {
                                            // The error cell is the module's column and row in the
                                            // port, from its position relative to the port divided
                                            // by its size: a module at X 256 in a hub at X 128
                                            // with width 128 gives column (256 + 128) / 128 = 3.
                                            // The drawing loop repeats this formula, so the two
                                            // must stay identical.
                                            errorX = (ModModel.PosX + hubModel.PosX) / ModModel.ModuleWidth;
                                            errorY = (ModModel.PosY + hubModel.PosY) / ModModel.ModuleHeight;
                                        }
                                    }
                                    else    //其他机型
                                    {
                                        // Same cell formula as the bpt_Nova_Pm_In_1 branch; only
                                        // the lookup ignores PortHubId and uses the undecoded
                                        // module id.
                                        var ModModel = hubModel.ModuleList.FirstOrDefault(t => t.ModuleId == mid);
                                        if (ModModel != null)
                                        {
                                            errorX = (ModModel.PosX + hubModel.PosX) / ModModel.ModuleWidth;
                                            errorY = (ModModel.PosY + hubModel.PosY) / ModModel.ModuleHeight;
                                        }
                                    }

                                }
                            }
                        }
                    }
                }

                // DviRect gives the unscaled canvas extent; the zoom below turns it into the image
                // size.
                int canvasWidth = mager.DviRect.Width;
                int canvasHeight = mager.DviRect.Height;

                //计算缩放比
                double zoom = 0;
                // Keeps the largest zoom over all non-backup components, so the smallest module's
                // shorter side becomes minSize pixels: a 128 x 64 module gives 50 / 64 ≈ 0.78, a
                // 256 x 256 one 0.195, and 0.78 is kept. If no component has a positive size, zoom
                // stays 0 and every coordinate collapses to 0.
                foreach (var ldu in mager.ScreenLdus)
                {
                    if (ldu.LduSetting.IsBackup == 1)
                    {
                        continue;
                    }
                    foreach (var pl in ldu.LduPorts)
                    {
                        if (pl.BackupInfo.IsBackup == 1)
                        {
                            continue;
                        }
                        foreach (var cm in pl.ComponentList)
                        {
                            double cz = 0;
                            if (cm.ModuleHeight > cm.ModuleWidth)
                            {
                                if (cm.ModuleWidth > 0)
                                {
                                    cz = (double)minSize / (double)cm.ModuleWidth;
                                }
                            }
                            else
                            {
                                if (cm.ModuleHeight > 0)
                                {
                                    cz = (double)minSize / (double)cm.ModuleHeight;
                                }
                            }

                            if (cz > zoom)
                            {
                                zoom = cz;
                            }
                        }
                    }
                }

                // Casting to int truncates, which can take up to one pixel off each image
                // dimension.
                shapeModel.ActualWidth = (int)(canvasWidth * zoom);
                shapeModel.ActualHeight = (int)(canvasHeight * zoom);

                //解析Mager后开始绘制
                foreach (var ldu in mager.ScreenLdus)
                {
                    // Backup LDUs and backup ports are skipped exactly as in the zoom pass, so the
                    // drawing only shows the primary layout.
                    if (ldu.LduSetting.IsBackup == 1)
                    {
                        continue;
                    }
                    foreach (var pl in ldu.LduPorts)
                    {
                        if (pl.BackupInfo.IsBackup == 1)
                        {
                            continue;
                        }
                        //画网口
                        ShapeItem portShape = new ShapeItem();
                        // The port rectangle is added first and filled gray, so hubs and modules
                        // added later draw on top of it.
                        portShape.ShapeType = EDrawShapeType.Rect;
                        portShape.StartPoint = new PointModel(
                            (int)((pl.PortX + ldu.LduX) * zoom),
                            (int)((pl.PortY + ldu.LduY) * zoom));
                        portShape.EndPoint = new PointModel(
                            (int)((pl.PortX + ldu.LduX + pl.PortWidth) * zoom),
                            (int)((pl.PortY + ldu.LduY + pl.PortHeight) * zoom));
                        portShape.FillColor = CzControlPaintingHelper.KGrayColor;
                        shapeModel.ShapeList.Add(portShape);

                        //叠加偏移值
                        int offsetX = pl.PortX + ldu.LduX;
                        // The offsets stay in unscaled units; each child position is added to them
                        // before multiplying by zoom, so rounding happens once per coordinate.
                        int offsetY = pl.PortY + ldu.LduY;

                        //防止最末一个Hub/Module忘记连线
                        List<PointModel> lines = new List<PointModel>();
                        // Holds the previous hub's power block on this port; arrows join
                        // consecutive hubs in ComponentList order.
                        Rectangle? lastRct = null;

                        foreach (var cm in pl.ComponentList)
                        {
                            // Only components whose type matches the HUB description, compared
                            // without case, are drawn; other component types produce no shapes.
                            if (cm.CmpType.ToLower() == EnumConvertHelper.GetDescription(EMagerComponentType.HUB).ToLower())
                            {
                                int cmCoorIndex = cm.CmpAddr;
                                //画Hub
                                ShapeItem hubShape = new ShapeItem();
                                hubShape.ShapeType = EDrawShapeType.Rect;
                                hubShape.StartPoint = new PointModel(
                                        (int)((cm.PosX + offsetX) * zoom),
                                        (int)((cm.PosY + offsetY) * zoom));
                                hubShape.EndPoint = new PointModel(
                                        (int)((cm.PosX + cm.HubWidth + offsetX) * zoom),
                                        (int)((cm.PosY + cm.HubHeight + offsetY) * zoom));
                                shapeModel.ShapeList.Add(hubShape);
                                // hubRect holds the hub in scaled pixels; the grid lines and power
                                // block below are placed inside it directly, without applying zoom
                                // again.
                                Rectangle hubRect = new Rectangle(hubShape.StartPoint.X, hubShape.StartPoint.Y,
                                    hubShape.EndPoint.X - hubShape.StartPoint.X, hubShape.EndPoint.Y - hubShape.StartPoint.Y);

                                //当Hub中的机箱超出一个时，绘制
                                int totalMod1 = cm.ModuleXCount / cm.PortHubXCount;
                                int totalMod2 = cm.ModuleYCount / cm.PortHubYCount;
                                // Box counts come from integer division of module counts by
                                // per-box counts, and a zero per-box count throws
                                // DivideByZeroException, ending the conversion. For
                                // bpt_Nova_Pm_In_1 only, more than one box either way adds one
                                // PortHubWidth by PortHubHeight rectangle per box, stepped from
                                // the hub's corner; 2 x 1 boxes give two rectangles side by side.
                                if (mager.ScreenType == (int)EPinBlockType.bpt_Nova_Pm_In_1)//5.1
                                {
                                    if (totalMod1 > 1 || totalMod2 > 1)
                                    {
                                        for (int j = 0; j < totalMod1; j++)
                                        {
                                            for (int a = 0; a < totalMod2; a++)
                                            {
                                                ShapeItem moduleShape = new ShapeItem();
                                                moduleShape.ShapeType = EDrawShapeType.Rect;

                                                int startX = cm.PosX + offsetX + cm.PortHubWidth * j;
                                                int startY = cm.PosY + offsetY + cm.PortHubHeight * a;
                                                int endX = startX + cm.PortHubWidth;
                                                int endY = startY + cm.PortHubHeight;

                                                moduleShape.StartPoint = new PointModel(
                                                    (int)((startX) * zoom),
                                                    (int)((startY) * zoom));
                                                moduleShape.EndPoint = new PointModel(
                                                    (int)((endX) * zoom),
                                                    (int)((endY) * zoom));
                                                shapeModel.ShapeList.Add(moduleShape);
                                            }
                                        }
                                    }
                                }

                                //各机箱
                                foreach (var mod in cm.ModuleList)
                                {
                                    // Modules with InUsed of 0 get neither a rectangle nor a
                                    // label.
                                    if (mod.InUsed == 0)
                                    {
                                        continue;
                                    }
                                    // Module positions are relative to their hub, so the hub
                                    // position is added to the port offset.
                                    int modOffsetX = offsetX + cm.PosX;
                                    int modOffsetY = offsetY + cm.PosY;

                                    ShapeItem modShape = new ShapeItem();
                                    modShape.ShapeType = EDrawShapeType.Rect;
                                    modShape.StartPoint = new PointModel(
                                         (int)((mod.PosX + modOffsetX) * zoom),
                                         (int)((mod.PosY + modOffsetY) * zoom));
                                    modShape.EndPoint = new PointModel((int)((mod.PosX + modOffsetX + mod.ModuleWidth) * zoom),
                                        (int)((mod.PosY + modOffsetY + mod.ModuleHeight) * zoom));
                                    if (isModErr)
                                    {
                                        // Uses the same column and row formula as the lookup
                                        // above, so a module is highlighted only when both port
                                        // number and grid cell match the parsed error. A zero
                                        // ModuleWidth or ModuleHeight throws here and ends the
                                        // conversion.
                                        int mapX = (mod.PosX + cm.PosX) / mod.ModuleWidth;
                                        int mapY = (mod.PosY + cm.PosY) / mod.ModuleHeight;
                                        if (errorPort == pl.PortNo && mapX == errorX && mapY == errorY)
                                        {

                                            // Level_Err gets the error colour; any other event
                                            // level gets the warning colour.
                                            if (eventLevel == (int)EEventLevel.Level_Err)//error
                                            {
                                                modShape.FillColor = CzControlPaintingHelper.KErrorColor;
                                            }
                                            else
                                            {
                                                modShape.FillColor = CzControlPaintingHelper.KWarnColor;  //backUp
                                            }


                                        }
                                        else
                                        {
                                            modShape.FillColor = CzControlPaintingHelper.KBlankColor;
                                        }
                                    }
                                    else
                                    {
                                        modShape.FillColor = CzControlPaintingHelper.KBlankColor;
                                    }
                                    shapeModel.ShapeList.Add(modShape);
                                    //坐标绘制
                                    ShapeItem textShape = new ShapeItem();
                                    textShape.ShapeType = EDrawShapeType.Text;
                                    // The label sits at 40% of the module's height and spans its
                                    // full width; DrawShapePath centres the text within that span.
                                    textShape.StartPoint = new PointModel((int)
                                        ((mod.PosX + modOffsetX) * zoom),
                                        (int)((mod.PosY + modOffsetY + mod.ModuleHeight * 0.4) * zoom));
                                    textShape.EndPoint = new PointModel((int)
                                        ((mod.PosX + modOffsetX + mod.ModuleWidth) * zoom),
                                        (int)((mod.PosY + modOffsetY + mod.ModuleHeight * 0.4) * zoom));
                                    textShape.Text = mod.Coodinate;
                                    shapeModel.ShapeList.Add(textShape);


                                }

                                //grid lines
                                int xLineCount = cm.ModuleXCount;
                                int yLineCount = cm.ModuleYCount;
                                // Dashed lines split the hub into ModuleXCount columns with
                                // integer pixel spacing: a 200-pixel hub with 3 columns gives
                                // space 66 and lines at 66 and 132, so the last column is 68 wide.
                                // Only inner lines are added, a = 1 to count - 1, and a count of 0
                                // throws.
                                int space = hubRect.Width / xLineCount;
                                for (int a = 1; a < xLineCount; a++)
                                {
                                    ShapeItem lineShape = new ShapeItem();
                                    lineShape.ShapeType = EDrawShapeType.Dash;
                                    lineShape.StartPoint = new PointModel(hubRect.Left + space * a, hubRect.Top);
                                    lineShape.EndPoint = new PointModel(hubRect.Left + space * a, hubRect.Top + hubRect.Height);
                                    shapeModel.ShapeList.Add(lineShape);
                                }


                                // Rows follow the same rule using the hub height and ModuleYCount.
                                space = hubRect.Height / yLineCount;
                                for (int a = 1; a < yLineCount; a++)
                                {
                                    ShapeItem lineShape = new ShapeItem();
                                    lineShape.ShapeType = EDrawShapeType.Dash;
                                    lineShape.StartPoint = new PointModel(hubRect.Left, hubRect.Top + space * a);
                                    lineShape.EndPoint = new PointModel(hubRect.Left + hubRect.Width, hubRect.Top + space * a);
                                    shapeModel.ShapeList.Add(lineShape);
                                }

                                // For screen types other than the ones handled below this stays an
                                // empty rectangle at (0,0). Every hub then has an identical block,
                                // and the chaining adds no arrows.
                                Rectangle powerRct = new Rectangle();
                                //draw power                                
                                if (mager.ScreenType == (int)EPinBlockType.bpt_Novastar_Imx)//Mci,使用正方形
                                {
                                    // bpt_Novastar_Imx gets a tall block a quarter of a module
                                    // wide and 80% of a module high, centred in the hub; with zoom
                                    // 1 and a 128 x 64 module it is 32 x 51 pixels.
                                    int portWidth = (int)(cm.ModuleWidth * zoom / 4);
                                    int portHeigth = (int)(cm.ModuleHeight * 0.8 * zoom);
                                    int stX = hubRect.Left + (hubRect.Width - portWidth) / 2;
                                    int stY = hubRect.Top + (hubRect.Height - portHeigth) / 2;

                                    ShapeItem powerShape = new ShapeItem();
                                    powerShape.ShapeType = EDrawShapeType.Rect;
                                    powerShape.StartPoint = new PointModel(stX, stY);
                                    powerShape.EndPoint = new PointModel(stX + portWidth, stY + portHeigth);
                                    shapeModel.ShapeList.Add(powerShape);

                                    // Two shapes share this rectangle: powerShape is added with no
                                    // FillColor assigned here, and powerShape1, added after it,
                                    // carries the status fill.
                                    ShapeItem powerShape1 = new ShapeItem();
                                    powerShape1.ShapeType = EDrawShapeType.Rect;
                                    powerShape1.StartPoint = new PointModel(stX, stY);
                                    powerShape1.EndPoint = new PointModel(stX + portWidth, stY + portHeigth);


                                    if (isHubErr)
                                    {
                                        // Hub errors match on port number and on the hub's CmpAddr
                                        // against the position parsed from the hub text.
                                        if (errorPort == pl.PortNo &&
                                          modId == cmCoorIndex)
                                        {
                                            if (eventLevel == (int)EEventLevel.Level_Err)//error
                                            {
                                                powerShape1.FillColor = CzControlPaintingHelper.KErrorColor;
                                            }
                                            else
                                            {
                                                powerShape1.FillColor = CzControlPaintingHelper.KWarnColor;  //backUp
                                            }
                                        }
                                        else
                                        {
                                            powerShape1.FillColor = CzControlPaintingHelper.KBlankColor;
                                        }
                                    }
                                    else
                                    {
                                        powerShape1.FillColor = CzControlPaintingHelper.KBlankColor;
                                    }
                                    shapeModel.ShapeList.Add(powerShape1);
                                    // powerRct records the block for the arrow chaining below.
                                    powerRct = new Rectangle(stX, stY, portWidth, portHeigth);
                                    //坐标
                                    ShapeItem textShape = new ShapeItem();
                                    textShape.ShapeType = EDrawShapeType.Text;
                                    // The hub label starts 10 pixels below the block's top and is
                                    // centred across the whole hub width.
                                    textShape.StartPoint = new PointModel(hubRect.Left, stY + 10);
                                    textShape.EndPoint = new PointModel(hubRect.Left + hubRect.Width, stY + 10);
                                    textShape.Text = $"Hub-{cm.Coodinate}";
                                    shapeModel.ShapeList.Add(textShape);
                                }
                                else if (mager.ScreenType == (int)EPinBlockType.bpt_Nova_Pm_In_1 ||
                                    mager.ScreenType == (int)EPinBlockType.bpt_Fuhuan_Filiex)//5.1,使用长方形
                                {
                                    // bpt_Nova_Pm_In_1 and bpt_Fuhuan_Filiex get a wide block, 80%
                                    // of a module wide and a third of a module high, centred in
                                    // the hub. Its fill is always the blank colour, so hub errors
                                    // are not shown for these types.
                                    int portWidth = (int)(cm.ModuleWidth * 0.8 * zoom);
                                    int portHeigth = (int)(cm.ModuleHeight * zoom / 3);
                                    int stX = hubRect.Left + (hubRect.Width - portWidth) / 2;
                                    int stY = hubRect.Top + (hubRect.Height - portHeigth) / 2;
                                    // With more than two module rows the block moves up to sit one
                                    // module height plus half its own height above the hub's
                                    // bottom edge: with zoom 1, module height 60 and block height
                                    // 20, space is 70 and stY is the bottom minus 70.
                                    if (cm.ModuleYCount > 2)//只有在y方向多口才有益于显示goto
                                    {
                                        space = (int)(cm.ModuleHeight * zoom + portHeigth * 0.5);
                                        stY = hubRect.Top + (hubRect.Height - space);
                                    }

                                    ShapeItem powerShape = new ShapeItem();
                                    powerShape.ShapeType = EDrawShapeType.Rect;
                                    powerShape.StartPoint = new PointModel(stX, stY);
                                    powerShape.EndPoint = new PointModel(stX + portWidth, stY + portHeigth);
                                    shapeModel.ShapeList.Add(powerShape);

                                    ShapeItem powerShape1 = new ShapeItem();
                                    powerShape1.ShapeType = EDrawShapeType.Rect;
                                    powerShape1.StartPoint = new PointModel(stX, stY);
                                    powerShape1.EndPoint = new PointModel(stX + portWidth, stY + portHeigth);
                                    powerShape1.FillColor = CzControlPaintingHelper.KBlankColor;
                                    shapeModel.ShapeList.Add(powerShape1);
                                    powerRct = new Rectangle(stX, stY, portWidth, portHeigth);
                                    //坐标
                                    ShapeItem textShape = new ShapeItem();
                                    textShape.ShapeType = EDrawShapeType.Text;
                                    // Unlike the bpt_Novastar_Imx label, this one is centred over
                                    // the block's width, not the hub's.
                                    textShape.StartPoint = new PointModel(stX, stY + 10);
                                    textShape.EndPoint = new PointModel(stX + portWidth, stY + 10);
                                    textShape.Text = $"Hub-{cm.Coodinate}";
                                    shapeModel.ShapeList.Add(textShape);
                                }

                                //Link hub and power                                
                                if (!lastRct.HasValue)
                                {
                                    // The first hub on a port only records its block; each later
                                    // hub adds one arrow from the previous block to its own.
                                    lastRct = powerRct;
                                }
                                else
                                {
                                    // Arrows join facing edge centres. With the same Left and the
                                    // previous block lower, the arrow runs from its top centre to
                                    // the current bottom centre: previous at (10,100) and current
                                    // at (10,40), both 20 x 10, give (20,100) to (20,50). Blocks
                                    // offset in both directions add no arrow.
                                    if (lastRct.Value.Left == powerRct.Left && lastRct.Value.Top > powerRct.Top)//上
                                    {
                                        PointModel sp = new PointModel(lastRct.Value.Left + lastRct.Value.Width / 2, lastRct.Value.Top);
                                        PointModel pp = new PointModel(powerRct.Left + powerRct.Width / 2, powerRct.Top + powerRct.Height);
                                        lines.Add(sp);
                                        lines.Add(pp);
                                    }
                                    else if (lastRct.Value.Left == powerRct.Left && lastRct.Value.Top < powerRct.Top)
                                    {
                                        PointModel sp = new PointModel(lastRct.Value.Left + lastRct.Value.Width / 2, lastRct.Value.Top + lastRct.Value.Height);
                                        PointModel pp = new PointModel(powerRct.Left + powerRct.Width / 2, powerRct.Top);
                                        lines.Add(sp);
                                        lines.Add(pp);
                                    }
                                    else if (lastRct.Value.Top == powerRct.Top && lastRct.Value.Left > powerRct.Left)//左
                                    {
                                        PointModel sp = new PointModel(lastRct.Value.Left, lastRct.Value.Top + lastRct.Value.Height / 2);
                                        PointModel pp = new PointModel(powerRct.Left + powerRct.Width, powerRct.Top + powerRct.Height / 2);
                                        lines.Add(sp);
                                        lines.Add(pp);
                                    }
                                    else if (lastRct.Value.Top == powerRct.Top && lastRct.Value.Left < powerRct.Left)//右
                                    {
                                        PointModel sp = new PointModel(lastRct.Value.Left + lastRct.Value.Width, lastRct.Value.Top + lastRct.Value.Height / 2);
                                        PointModel pp = new PointModel(powerRct.Left, powerRct.Top + powerRct.Height / 2);
                                        lines.Add(sp);
                                        lines.Add(pp);
                                    }

                                    // Updated even when no arrow was added, so each hub is always
                                    // compared with its direct predecessor in list order.
                                    lastRct = powerRct;
                                }
                            }
                        }
                        // Arrows are skipped for a ScreenType of 0. lines only ever receives start
                        // and end pairs, so j + 1 always stays inside the list.
                        if (mager.ScreenType != 0)
                        {
                            //draw line
                            for (int j = 0; j < lines.Count; j += 2)
                            {
                                ShapeItem shape = new ShapeItem();
                                shape.ShapeType = EDrawShapeType.Beeline;
                                shape.StartPoint = lines[j];
                                shape.EndPoint = lines[j + 1];
                                shapeModel.ShapeList.Add(shape);
                            }
                        }


                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception, including the divisions by zero noted above, stops the whole
                // conversion; shapes already added stay in shapeModel.
                LogHelper.Error("ConvertMagerConfigToDrawModel", ex);
                nRet = EErrorCode.DataFormatError;
            }

            return nRet;
        }

        //BitmapImage build png, avoid of image file lock 
        /// <summary>
        /// 绘制符号化样式的图形
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static string DrawSignStructureImage(CzDrawShapeModel model)
        {
            // Empty text is returned on any failure, including a zero ActualWidth or ActualHeight,
            // which RenderTargetBitmap rejects.
            string signImageStr = string.Empty;
            try
            {
                RenderTargetBitmap imgBitmap = new RenderTargetBitmap(model.ActualWidth, model.ActualHeight, 96d, 96d, PixelFormats.Pbgra32);
                DrawingVisual picture = new DrawingVisual();
                // Shapes are drawn in list order, so later ones paint over earlier ones. The using
                // block closes the drawing context, which commits the content before Render reads
                // it.
                using (var psr = picture.RenderOpen())
                {
                    foreach (var item in model.ShapeList)
                    {
                        DrawShapePath(psr, item);
                    }
                }
                imgBitmap.Render(picture);

                BitmapImage srcImage = new BitmapImage();
                using (MemoryStream ms = new MemoryStream())
                {
                    // The bitmap is PNG-encoded in memory, so no file is written or held open, and
                    // only the Base64 text is returned.
                    PngBitmapEncoder enc = new PngBitmapEncoder();
                    enc.Frames.Add(BitmapFrame.Create(imgBitmap));
                    enc.Save(ms);

                    signImageStr = Convert.ToBase64String(ms.ToArray());
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, without the stack trace.
                LogHelper.Error(ex.Message);
            }

            return signImageStr;
        }
        /// <summary>
        /// Draws one ShapeItem onto an open DrawingContext, choosing pen, brush and geometry by
        /// ShapeType; other types draw nothing. Coordinates are used as pixels with no scaling, and
        /// exceptions are not caught here.
        /// </summary>
        public static void DrawShapePath(DrawingContext drw, ShapeItem shape)
        {
            switch (shape.ShapeType)
            {
                case EDrawShapeType.Line:
                    //线条
                    {
                        // A solid line drawn with the shared border pen.
                        Pen pen = CzControlPaintingHelper.KBorderPen;
                        //使用黑色的实线画一条线
                        drw.DrawLine(pen, new Point(shape.StartPoint.X, shape.StartPoint.Y),
                            new Point(shape.EndPoint.X, shape.EndPoint.Y));
                    }
                    break;
                case EDrawShapeType.Dash:
                    //虚线
                    {
                        // A new one-unit DashDotDot pen is built for each line, using the border
                        // background brush.
                        Pen pen = new Pen(CzControlPaintingHelper.KBorderBackground, 1);
                        pen.DashStyle = DashStyles.DashDotDot;
                        drw.DrawLine(pen, new Point(shape.StartPoint.X, shape.StartPoint.Y),
                            new Point(shape.EndPoint.X, shape.EndPoint.Y));
                    }
                    break;
                case EDrawShapeType.Rect:
                    //矩形
                    {
                        Pen pen = CzControlPaintingHelper.KBorderPen;
                        //画一个矩形
                        var width = shape.EndPoint.X - shape.StartPoint.X;
                        var height = shape.EndPoint.Y - shape.StartPoint.Y;
                        // A Transparent FillColor means outline only; any other colour means fill
                        // only, without border, inset by one pixel on each side, so a 10 x 10
                        // rectangle at (0,0) fills (1,1) to (9,9). Fills narrower or shorter than
                        // 3 pixels are skipped.
                        if (shape.FillColor != Colors.Transparent)
                        {
                            if (width > 2 && height > 2)
                            {
                                drw.DrawRectangle(new SolidColorBrush(shape.FillColor), null,
                                 new Rect(shape.StartPoint.X + 1, shape.StartPoint.Y + 1, width - 2, height - 2));
                            }

                        }
                        else
                        {
                            drw.DrawRectangle(null, pen, new Rect(shape.StartPoint.X, shape.StartPoint.Y, width, height));
                        }


                    }
                    break;
                case EDrawShapeType.Ellipse:
                    //椭圆
                    {
                        Pen pen = CzControlPaintingHelper.KBorderPen;
                        var width = shape.EndPoint.X - shape.StartPoint.X;
                        var height = shape.EndPoint.Y - shape.StartPoint.Y;
                        // Follows the rectangle's fill-or-outline rule. The start point, plus one
                        // when filled, and the width and height, minus two when filled, are passed
                        // as DrawEllipse's centre and radii.
                        if (shape.FillColor != Colors.Transparent)
                        {
                            if (width > 2 && height > 2)
                            {
                                drw.DrawEllipse(new SolidColorBrush(shape.FillColor), null,
                                    new Point(shape.StartPoint.X + 1, shape.StartPoint.Y + 1), width - 2, height - 2);
                            }

                        }
                        else
                        {
                            drw.DrawEllipse(null, CzControlPaintingHelper.KBorderPen, new Point(shape.StartPoint.X, shape.StartPoint.Y),
                            width, height);
                        }


                    }
                    break;
                case EDrawShapeType.Text:
                    //文本
                    {
                        // Text is laid out at size 9 in the shared typeface and foreground colour,
                        // and wraps at the span between start and end X.
                        FormattedText origText = new FormattedText(shape.Text,
                            CultureInfo.GetCultureInfo("en-us"),
                            FlowDirection.LeftToRight,
                            CzControlPaintingHelper.KYHTypeface,
                            9,
                            CzControlPaintingHelper.KControlTextForeground);
                        origText.MaxTextWidth = shape.EndPoint.X - shape.StartPoint.X;

                        // Centres the text horizontally: span 100 and text width 40 give padding
                        // 30, so drawing starts at StartPoint.X + 30. Text wider than the span
                        // starts at StartPoint.X, and StartPoint.Y is the text's top edge.
                        int padding = (int)(shape.EndPoint.X - shape.StartPoint.X - origText.WidthIncludingTrailingWhitespace) / 2;
                        if (padding < 0)
                        {
                            padding = shape.StartPoint.X;
                        }
                        else
                        {
                            padding = shape.StartPoint.X + padding;
                        }
                        drw.DrawText(origText, new Point(padding, shape.StartPoint.Y));
                    }
                    break;
                case EDrawShapeType.Beeline:
                    //打线
                    {
                        // A two-unit line in the line brush, then an arrow head of two strokes
                        // through the three points from CommonAlgor.GetArrowPoints, joined 0 to 2
                        // and 2 to 1.
                        Pen pen1 = new Pen(CzControlPaintingHelper.KLineBrush, 2); ;
                        drw.DrawLine(pen1, new Point(shape.StartPoint.X, shape.StartPoint.Y),
                            new Point(shape.EndPoint.X, shape.EndPoint.Y));
                        Point[] arrowPoints = CommonAlgor.GetArrowPoints(new Point(shape.StartPoint.X, shape.StartPoint.Y), new Point(shape.EndPoint.X, shape.EndPoint.Y),
                            6, 60);
                        drw.DrawLine(pen1, arrowPoints[0], arrowPoints[2]);
                        drw.DrawLine(pen1, arrowPoints[2], arrowPoints[1]);
                    }
                    break;
            }
        }

    }
}
