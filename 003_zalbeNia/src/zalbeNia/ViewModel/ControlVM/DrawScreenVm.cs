/*
 * Turns a screen description of LDUs, hubs, modules and ports into the view models a canvas draws:
 * LDU boxes beside the screen body, a hub control per hub with its module tiles, a port box per
 * hub, and orthogonal signal polylines. Either draw method rebuilds the shared bodyModel from
 * scratch and scales every source size by one ratio. MakeLduDrawData then picks the side the LDUs
 * sit on and the body's origin, and the port boxes of each port are chained hub to hub.
 * MakeIOHubLocations must run after the boxes exist because it stamps each box's EdgeDirection;
 * GenerateLduIOPoints and DoHubIOPortLine both read those directions to route a line from each LDU
 * port to its chain. Callers read the result through GetScreenBody, and an exception inside a draw
 * is only logged.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using zalbeNia.Common;
using zalbeNia.UserControls.Components;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace zalbeNia.ViewModel.ControlVM
{
    /// <summary>
    /// Holds one ScreenBodyVm at a time; each draw call assigns a new instance, so a reference
    /// obtained from GetScreenBody before a redraw keeps pointing at the old layout.
    /// </summary>
    public class DrawScreenVm : NotifyPropertyBase
    {
        /// <summary>
        /// The layout built by the last draw or NewScreenBody call; it is null until one of them
        /// has run.
        /// </summary>
        ScreenBodyVm bodyModel;
        int showModelOpt = 0;
        // 添加外围边距
        int padMargin = 10;

        public DrawScreenVm()
        {
        }

        /// <summary>
        /// Replaces the layout with an empty ScreenBodyVm without drawing anything into it.
        /// </summary>
        public void NewScreenBody()
        {
            bodyModel = new ScreenBodyVm();
        }

        /// <summary>
        /// Returns the current layout object itself, not a copy; it is null if no draw or reset has
        /// run yet.
        /// </summary>
        public ScreenBodyVm GetScreenBody()
        {
            return bodyModel;
        }

        /// <summary>
        /// Builds the full layout from a MagerScreen, matching hubs, modules and ports by LDU id,
        /// port number and hub id. Ports flagged as backup are not drawn as chains of their own;
        /// they only get an IO line routed to the highest-addressed box of the main port named in
        /// their BackupPort text.
        /// </summary>
        public void DrawScreenStructDataFromJson(MagerScreen mainScreen, List<CzModuleTypeInfo> tileTypeList)
        {
            // Scale factor applied to every source coordinate and size; it stays 1 unless the
            // largest module type has a side shorter than blockLong.
            double ratio = 1;
            // Spacing in pixels between parallel IO lines; MakeLduDrawData reserves one such width
            // per IO hub around the body, and DoHubIOPortLine offsets each line by it times the
            // line's rank.
            int ioLineWidth = 8;
            // The fresh body is created before the try block, so even when drawing fails
            // GetScreenBody returns this new, partly filled object rather than the previous
            // layout.
            bodyModel = new ScreenBodyVm();
            bodyModel.ScreenHubs.IsVisible = true;
            try
            {
                // Target pixel length for the shorter side of the largest module type.
                int blockLong = 50;
                // 获取模块限长，便于计算屏体的缩放比例
                if (tileTypeList != null)
                {
                    // Picks the tallest module type, breaking ties by width. Example: a type 32
                    // wide and 64 high has width as its shorter side, so ratio becomes
                    // Math.Round(50 / 32.0, 2) = 1.56; a 64 by 128 type leaves ratio at 1 because
                    // neither side is below 50.
                    var firstType = tileTypeList.OrderByDescending(t => t.ModuleHeight).ThenByDescending(t => t.ModuleWidth).FirstOrDefault();
                    if (firstType != null)
                    {
                        if (firstType.ModuleWidth <= firstType.ModuleHeight && firstType.ModuleWidth < blockLong)
                        {
                            ratio = Math.Round(blockLong / (firstType.ModuleWidth * 1.0), 2);
                        }
                        else if (firstType.ModuleHeight < firstType.ModuleWidth && firstType.ModuleHeight < blockLong)
                        {
                            // Types wider than tall scale by their height instead; 80 wide by 40
                            // high gives 50 / 40 = 1.25.
                            ratio = Math.Round(blockLong / (firstType.ModuleHeight * 1.0), 2);
                        }
                    }
                }

                // 开始计算，所有绘制用的数值需要乘以ratio
                int maxHeight = (int)((mainScreen.ScreenInfo.Height * ratio));
                // The scaled body size; with the origin returned by MakeLduDrawData it forms
                // screenRect, the rectangle that IO lines detour around.
                int maxWidth = (int)((mainScreen.ScreenInfo.Width * ratio));
                int lineCount = mainScreen.ScreenInfo.LineCount;

                // One LDUControl per LDU entry with id, port count and backup flag;
                // MakeLduDrawData fills in position and size, and GenerateLduIOPoints uses
                // PortCount to space the connection points on its edge.
                List<LDUControl> Ldus = new List<LDUControl>();
                foreach (var item in mainScreen.ScreenInfo.LduInfo)
                {
                    LDUControl ldu = new LDUControl();
                    ldu.LduId = item.Index;
                    ldu.PortCount = item.TotalPort;
                    ldu.IsBackup = item.IsBackup;
                    ldu.TitleName = $"{ResourceHelper.GetString("Key_LDU")}{item.Index}";
                    Ldus.Add(ldu);
                }
                // Rightmost PosX among non-backup hubs, treated by MakeLduDrawData and
                // MakeIOHubLocations as the right edge of the hub grid; it stays 0 when the hub
                // list is empty.
                int TotalPortHubCount = 0;

                if (mainScreen.HubInfoList.Count > 0)
                {
                    TotalPortHubCount = mainScreen.HubInfoList.Where(t => !t.IsBackup).Max(t => t.PosX);
                }
                // Input hubs are the hubs with HubId 1 on main ports; their grid positions vote on
                // which side of the body the LDUs are placed.
                List<JalnoRoHubDto> inputHubs = mainScreen.HubInfoList.Where(t => !t.IsBackup && t.HubId == 1).ToList();
                // For every backup LDU and port pair only the hub with the highest HubId is kept;
                // these count toward the width of the IO band but are tallied only after the side
                // has been chosen.
                List<JalnoRoHubDto> outputHubs = mainScreen.HubInfoList.Where(t => t.IsBackup).GroupBy(s => new { s.Port, LduId = s.LduId }).Select(g => g.OrderByDescending(s => s.HubId).First()).ToList();

                EDirection position;
                int outStartX, outStartY;
                // Positions the LDU boxes, sets the canvas size on bodyModel and returns the LDU
                // side plus the top-left point where the scaled body starts; every hub coordinate
                // below is offset by that point.
                MakeLduDrawData(Ldus, bodyModel, inputHubs, outputHubs, ioLineWidth, maxWidth, maxHeight, TotalPortHubCount, out position, out outStartX, out outStartY);

                //存储有链接线的端口和线条
                bodyModel.LduList = Ldus;

                // Per port key "ldu-port", the polylines drawn for that port: hub-to-hub links are
                // added here, and DoHubIOPortLine later puts the LDU line in front of them.
                Dictionary<string, List<PortLinkLineVM>> linkLines = new Dictionary<string, List<PortLinkLineVM>>();
                List<PortLinkLineVM> portLinkLines = new List<PortLinkLineVM>();
                List<ScreenHubVm> hubs = new List<ScreenHubVm>();
                // All port boxes of all ports in creation order; the hub-linking step relies on
                // the last entry being the previous box of the same port.
                List<PortBoxVm> portBoxes = new List<PortBoxVm>();
                // Hubs ordered by port then hub id; each port's hubs are picked out of it below.
                List<JalnoRoHubDto> sortHubs = mainScreen.HubInfoList.OrderBy(t => t.Port).ThenBy(t => t.HubId).ToList();

                // 获取端口的线条
                List<IoBackupPortInfo> portList = mainScreen.ScreenInfo.Ports.GroupBy(pb => new { pb.Port, pb.LduId })
                    .Select(tmp => new IoBackupPortInfo
                    {
                        LduId = tmp.Key.LduId,
                        MainPort = tmp.FirstOrDefault().BackupPort,
                        IsBackup = tmp.FirstOrDefault().IsBackup,
                        PortNo = tmp.Key.Port
                    }).ToList();
                // portList has one entry per distinct port and LDU pair, taking the backup flag
                // and BackupPort text from the first port row of its group. Only main ports build
                // hubs and boxes in this loop; backup ports are handled in the IO line pass.
                foreach (var portItem in portList)
                {
                    if (portItem.IsBackup) continue;
                    int portNo = portItem.PortNo;
                    PortLinkLineVM allPortLine = new PortLinkLineVM();
                    // Hubs of this port in HubId order, which is the order their boxes are chained
                    // in.
                    List<JalnoRoHubDto> portHubs = sortHubs.Where(t => t.Port == portNo && t.LduId == portItem.LduId).OrderBy(t => t.HubId).ToList();
                    // A new list per port keeps one port's links apart from another's; the list is
                    // stored in linkLines only if it received at least one link.
                    portLinkLines = new List<PortLinkLineVM>();
                    // Counts hubs actually drawn for this port; hubs skipped for having no modules
                    // do not advance it, so the next drawn hub still links to the previous drawn
                    // one.
                    int hubNo = 0;
                    foreach (var portHub in portHubs)
                    {
                        // Modules of this hub in TileGlobalNum order; the first of them sizes the
                        // port box.
                        List<JalnoRoModuleDto> cardList = mainScreen.ModuleInfoList.Where(t => t.LduId == portItem.LduId && t.Port == portHub.Port && t.HubId == portHub.HubId).OrderBy(t => t.TileGlobalNum).ToList();

                        // A hub with no modules gets no control, no port box and no link.
                        if (cardList == null || cardList.Count < 1) continue;

                        ScreenHubModuleControl hubElement = new ScreenHubModuleControl();
                        ScreenHubVm hub = new ScreenHubVm();

                        // Module type of the hub; when none matches, ColCount and RowCount keep
                        // whatever values a new ScreenHubVm starts with.
                        CzModuleTypeInfo tmpType = tileTypeList?.FirstOrDefault(t => t.ModuleTypeId == portHub.ModuleTypeId);
                        // Canvas position is the body origin plus the scaled source position,
                        // truncated to whole pixels. Example: origin 50, PosX 100, ratio 1.56
                        // gives 50 + 156 = 206.
                        hub.PosX = outStartX + (int)(portHub.PosX * ratio);
                        hub.PosY = outStartY + (int)(portHub.PosY * ratio);
                        hub.ColCount = tmpType != null ? tmpType.ColumnNum : hub.ColCount;
                        hub.RowCount = tmpType != null ? tmpType.RowNum : hub.RowCount;
                        hub.PortNo = portHub.Port;
                        hub.HubId = portHub.HubId;
                        hub.Width = (int)(portHub.Width * ratio);
                        hub.Height = (int)(portHub.Height * ratio);
                        // Box dimensions come from this first module; InnerX and InnerY are
                        // offsets inside the hub, and PosX and PosY add them to the hub's canvas
                        // position.
                        var tmpCard = cardList[0];
                        // 端口总线
                        PortBoxVm portBox = new PortBoxVm();
                        portBox.LduId = portItem.LduId;
                        portBox.PortNo = portNo;
                        portBox.HubAddr = portHub.HubId;
                        portBox.Coordinate = portHub.Position;
                        portBox.PortHubStatus = (int)ECommunicationCode.Unknown;
                        // The box is centred in the hub with width half and height four fifths of
                        // the module height; TextX and TextY mark the horizontal centre of the hub
                        // at the box's bottom edge.
                        if (mainScreen.ModelType == EMagerModelType.MODULE_LINE)
                        {
                            portBox.Height = (int)(tmpCard.ModuleHeight * 4 * ratio / 5);
                            portBox.Width = (int)(tmpCard.ModuleHeight / 2 * ratio);
                            portBox.InnerX = (hub.Width - portBox.Width) / 2;
                            portBox.InnerY = (hub.Height - portBox.Height) / 2;
                            portBox.PosX = outStartX + portHub.PosX * ratio + portBox.InnerX;
                            portBox.PosY = outStartY + portHub.PosY * ratio + portBox.InnerY;
                            portBox.TextX = outStartX + portHub.PosX * ratio + hub.Width / 2;
                            portBox.TextY = outStartY + portHub.PosY * ratio + (hub.Height + portBox.Height) / 2;
                        }
                        else if (mainScreen.ModelType == EMagerModelType.CIRCLE)
                        {
                            // A box 2 scaled units square whose offset is the first module's
                            // centre minus one unit, so it is centred on that module; no text
                            // point is set.
                            portBox.Height = (int)(2 * ratio);
                            portBox.Width = (int)(2 * ratio);
                            portBox.InnerX = (tmpCard.PosX - 1 + tmpCard.ModuleWidth / 2) * ratio;
                            portBox.InnerY = (tmpCard.PosY - 1 + tmpCard.ModuleHeight / 2) * ratio;
                            portBox.PosX = outStartX + portHub.PosX * ratio + portBox.InnerX;
                            portBox.PosY = outStartY + portHub.PosY * ratio + portBox.InnerY;
                        }
                        else
                        {
                            // The box is four fifths of the module width and half its height,
                            // centred horizontally and raised a quarter module height above the
                            // hub's bottom. Example with ratio 1, module 100 by 50, hub 200 by
                            // 100: box 80 by 25, InnerX 60, InnerY 100 - 25 - 12.5 = 62.5.
                            portBox.Height = (int)(tmpCard.ModuleHeight * ratio / 2);
                            portBox.Width = (int)(tmpCard.ModuleWidth * 4 * ratio / 5);
                            portBox.InnerX = (hub.Width - portBox.Width) / 2;
                            portBox.InnerY = hub.Height - portBox.Height - tmpCard.ModuleHeight * 0.25 * ratio;
                            portBox.PosX = outStartX + portHub.PosX * ratio + portBox.InnerX;
                            portBox.PosY = outStartY + portHub.PosY * ratio + portBox.InnerY;
                            portBox.TextX = outStartX + portHub.PosX * ratio + hub.Width / 2;
                            portBox.TextY = outStartY + portHub.PosY * ratio + (hub.Height + portBox.Height) / 2;
                        }
                        // Module view models must exist before the tile links, because
                        // DrawTileLinkData reads hub.ModuleList.
                        MakeModuleVm(hub, cardList, ratio);
                        // MODULE_VH and MODULE_L draw a lead-in from the port box to each module
                        // group, CIRCLE only joins module centres, and MODULE_LINE and other types
                        // get no tile lines.
                        if (mainScreen.ModelType == EMagerModelType.MODULE_VH || mainScreen.ModelType == EMagerModelType.MODULE_L)
                        {
                            DrawTileLinkData(hub, portBox);
                        }
                        if (mainScreen.ModelType == EMagerModelType.CIRCLE)
                        {
                            DrawTileLinkData(hub);
                        }

                        // The title L{ldu}P{port}H{hub} keys HubVmDict; a repeated title
                        // overwrites the dictionary entry while HubList still receives both
                        // controls.
                        hubElement.HubTitle = string.Format("L{0}P{1}H{2}", portHub.LduId, portHub.Port, portHub.HubId);
                        hubElement.DataContext = hub;
                        bodyModel.HubVmDict[hubElement.HubTitle] = hub;
                        bodyModel.HubList.Add(hubElement);

                        hubs.Add(hub);

                        // From the second drawn hub on, a segment joins the previous port box to
                        // this one and sets both boxes' OutputDirection; CIRCLE layouts get no
                        // such links.
                        if (mainScreen.ModelType != EMagerModelType.CIRCLE && hubNo > 0)
                        {
                            PortBoxVm portBoxVm = portBoxes[portBoxes.Count - 1];
                            PortLinkLineVM line = this.DoHubLinkline(portBoxVm, portBox);
                            portLinkLines.Add(line);
                        }
                        // The box is appended only after linking, so the last element read above
                        // is always this port's previous box.
                        portBoxes.Add(portBox);
                        hubNo++;
                    }
                    // A port whose chain drew a single hub stores nothing here; DoHubIOPortLine
                    // creates its entry.
                    if (portLinkLines.Count > 0)
                    {
                        string portFlag = string.Format("{0}-{1}", portItem.LduId, portNo);
                        linkLines[portFlag] = portLinkLines;
                    }
                }
                // Re-sorted to main hubs by port, row and column for MakeIOHubLocations, which
                // sets each box's EdgeDirection; that has to happen before GenerateLduIOPoints and
                // DoHubIOPortLine read it.
                sortHubs = mainScreen.HubInfoList.Where(t => !t.IsBackup).OrderBy(t => t.Port).ThenBy(t => t.PosY).ThenBy(t => t.PosX).ToList();
                this.MakeIOHubLocations(position, TotalPortHubCount, portList, sortHubs, portBoxes);
                List<IoPortPoint> Points;
                // One connection point per port on the LDU edge facing the body, each with a
                // 1-based rank that sets its lane offset.
                GenerateLduIOPoints(bodyModel.LduList, position, portList, portBoxes, out Points);
                // The scaled body on the canvas; routes to boxes on a far edge run just outside
                // its sides.
                Rect screenRect = new Rect(new Point(outStartX, outStartY), new Size(maxWidth, maxHeight));
                foreach (var portItem in portList)
                {
                    List<PortBoxVm> boxList = portBoxes.Where(t => t.PortNo == portItem.PortNo && t.LduId == portItem.LduId).ToList();
                    // A backup port routes to the boxes of the main port named by MainPort, read
                    // as LDU id and port number separated by '-'; a backup port without MainPort
                    // gets no line.
                    if (portItem.IsBackup)
                    {
                        if (string.IsNullOrEmpty(portItem.MainPort)) continue;
                        var flagInfos = portItem.MainPort.Split('-');
                        boxList = portBoxes.Where(t => t.PortNo == Convert.ToInt32(flagInfos[1]) && t.LduId == Convert.ToInt32(flagInfos[0])).ToList();
                    }
                    // Puts the LDU-to-chain line in front of the port's list in linkLines,
                    // creating the list when the port had no hub links.
                    DoHubIOPortLine(bodyModel.LduList, position, ioLineWidth, screenRect, Points, portItem.LduId, portItem.PortNo, portItem.IsBackup, boxList, linkLines);
                }
                // Every collected port, main or backup, becomes one SignalLineControl holding all
                // of its polylines.
                foreach (var item in linkLines)
                {
                    SignalLineControl signalControl = new SignalLineControl();
                    var lineNumber = item.Key.Split('-');
                    // The line number shown is the port number from the second part of the
                    // "ldu-port" key, with 0 passed to ConvertHelper.ToInt32 as fallback.
                    if (lineNumber.Length>1)
                    {
                        signalControl.LineNumber = ConvertHelper.ToInt32(lineNumber[1], 0);
                    }
                    
                    signalControl.SetLinkLine(item.Value);
                    bodyModel.LineList.Add(signalControl);
                }

                // Port boxes are exposed through ScreenHubs.HubList for every model type except
                // CIRCLE.
                if (mainScreen.ModelType != EMagerModelType.CIRCLE)
                {
                    bodyModel.ScreenHubs.HubList = portBoxes;
                }
            }

            catch (Exception ex)
            {
                // Exceptions are only logged; bodyModel keeps whatever was built before the
                // failure.
                LogHelper.Error("", ex);
            }
        }

        /// <summary>
        /// 生成DemoScreen显示数据
        /// </summary>
        /// <param name="mainScreen"></param>
        /// <param name="tileTypeList"></param>
        public void DrawMiniScreenStructData(JalnoRoMiniScreen mainScreen, List<CzModuleTypeInfo> tileTypeList)
        {
            // Same pipeline as DrawScreenStructDataFromJson, but hubs and modules are
            // JalnoRoComponentRect items tied together by CmpKey prefixes rather than by LDU, port
            // and hub ids.
            double ratio = 1;
            int ioLineWidth = 8;
            bodyModel = new ScreenBodyVm();
            bodyModel.ScreenHubs.IsVisible = true;
            try
            {
                // A null screen returns at once, leaving the fresh empty body created above as the
                // result.
                if (mainScreen == null)
                {
                    return;
                }
                int blockLong = 50;
                // 获取模块限长，便于计算屏体的缩放比例
                if (tileTypeList != null)
                {
                    var firstType = tileTypeList.OrderByDescending(t => t.ModuleHeight).ThenByDescending(t => t.ModuleWidth).FirstOrDefault();
                    if (firstType != null)
                    {
                        if (firstType.ModuleWidth <= firstType.ModuleHeight && firstType.ModuleWidth < blockLong)
                        {
                            ratio = Math.Round(blockLong / (firstType.ModuleWidth * 1.0), 2);
                        }
                        else if (firstType.ModuleHeight < firstType.ModuleWidth && firstType.ModuleHeight < blockLong)
                        {
                            ratio = Math.Round(blockLong / (firstType.ModuleHeight * 1.0), 2);
                        }
                    }
                }

                // 开始计算，所有绘制用的数值需要乘以ratio
                int maxHeight = (int)((mainScreen.ScreenInfo.Height * ratio));
                int maxWidth = (int)((mainScreen.ScreenInfo.Width * ratio));
                int lineCount = mainScreen.ScreenInfo.LineCount;

                List<LDUControl> Ldus = new List<LDUControl>();
                foreach (var item in mainScreen.ScreenInfo.LduInfo)
                {
                    LDUControl ldu = new LDUControl();
                    ldu.LduId = item.Index;
                    ldu.PortCount = item.TotalPort;
                    ldu.IsBackup = item.IsBackup;
                    ldu.TitleName = $"{ResourceHelper.GetString("Key_LDU")}{item.Index}";
                    Ldus.Add(ldu);
                }
                // Unlike the MagerScreen path, the maximum covers every component regardless of
                // CmpType; with an empty hub list Max throws and the draw ends in the catch block
                // with only the fresh body.
                int TotalPortHubCount = mainScreen.HubInfoList.Max(t => t.PosX);

                // Components of CmpType 1 are passed to MakeLduDrawData as input hubs and CmpType
                // 2 as output hubs, so only type 1 votes on the LDU side.
                List<JalnoRoComponentRect> inputHubs = mainScreen.HubInfoList.Where(t => t.CmpType == 1).ToList();
                List<JalnoRoComponentRect> outputHubs = mainScreen.HubInfoList.Where(t => t.CmpType == 2).ToList();

                EDirection position;
                int outStartX, outStartY;
                MakeLduDrawData(Ldus, bodyModel, inputHubs, outputHubs, ioLineWidth, maxWidth, maxHeight, TotalPortHubCount, out position, out outStartX, out outStartY);

                //存储有链接线的端口和线条
                bodyModel.LduList = Ldus;

                Dictionary<string, List<PortLinkLineVM>> linkLines = new Dictionary<string, List<PortLinkLineVM>>();
                List<PortLinkLineVM> portLinkLines = new List<PortLinkLineVM>();
                List<ScreenHubVm> hubs = new List<ScreenHubVm>();
                List<PortBoxVm> portBoxes = new List<PortBoxVm>();
                // Ordered by CmpKey; the lookups below re-sort by SortNo and MakeIOHubLocations by
                // position, and since OrderBy is stable this order only settles ties.
                List<JalnoRoComponentRect> sortHubs = mainScreen.HubInfoList.OrderBy(t => t.CmpKey).ToList();

                // 获取端口的线条
                List<IoBackupPortInfo> portList = mainScreen.ScreenInfo.Ports.GroupBy(pb => new { pb.Port, pb.LduId })
                    .Select(tmp => new IoBackupPortInfo
                    {
                        LduId = tmp.Key.LduId,
                        MainPort = tmp.FirstOrDefault().BackupPort,
                        IsBackup = tmp.FirstOrDefault().IsBackup,
                        PortNo = tmp.Key.Port
                    }).ToList();

                // 生成组件绘制数据
                foreach (var portItem in portList)
                {
                    var portNo=portItem.PortNo;
                    if (portItem.IsBackup) continue;
                    // Hubs of this port are the components keyed L{ldu}P{port}; HasKeyPrefix keeps
                    // port P1 from also catching P10.
                    string portFlag = $"L{portItem.LduId}P{portItem.PortNo}";
                    List<JalnoRoComponentRect> hubList = sortHubs.Where(t => HasKeyPrefix(t.CmpKey, portFlag)).OrderBy(t => t.SortNo).ToList();
                    portLinkLines = new List<PortLinkLineVM>();
                    int hubNo = 0;
                    foreach (var portHub in hubList)
                    {
                        // Modules belong to a hub when their CmpKey extends the hub's CmpKey; they
                        // are taken in SortNo order.
                        List<JalnoRoComponentRect> cardList = mainScreen.ModuleInfoList.Where(t => HasKeyPrefix(t.CmpKey, portHub.CmpKey)).OrderBy(t => t.SortNo).ToList();

                        if (cardList == null || cardList.Count < 1) continue;

                        ScreenHubVm hub = new ScreenHubVm();
                        ScreenHubModuleControl hubElement = new ScreenHubModuleControl();

                        CzModuleTypeInfo tmpType = tileTypeList?.FirstOrDefault(t => t.ModuleTypeId == portHub.ModuleTypeId);
                        hub.PosX = outStartX + (int)(portHub.PosX * ratio);
                        hub.PosY = outStartY + (int)(portHub.PosY * ratio);
                        hub.ColCount = tmpType != null ? tmpType.ColumnNum : hub.ColCount;
                        hub.RowCount = tmpType != null ? tmpType.RowNum : hub.RowCount;
                        hub.PortNo = portItem.PortNo;
                        // The component Id serves as hub id and as HubAddr, which
                        // MakeIOHubLocations uses to find the box again.
                        hub.HubId = portHub.Id;
                        hub.Width = (int)(portHub.Width * ratio);
                        hub.Height = (int)(portHub.Height * ratio);
                        var tmpCard = cardList[0];
                        // 端口总线
                        PortBoxVm portBox = new PortBoxVm();
                        portBox.LduId = portItem.LduId;
                        portBox.PortNo = portNo;
                        portBox.HubAddr = portHub.Id;
                        portBox.Coordinate = portHub.Coordinate;
                        portBox.PortHubStatus = (int)ECommunicationCode.Unknown;
                        if (mainScreen.ModelType == EMagerModelType.MODULE_LINE)
                        {
                            portBox.Height = (int)(tmpCard.Height * 4 * ratio / 5);
                            portBox.Width = (int)(tmpCard.Height / 2 * ratio);
                            portBox.InnerX = (hub.Width - portBox.Width) / 2;
                            portBox.InnerY = (hub.Height - portBox.Height) / 2;
                            portBox.PosX = outStartX + portHub.PosX * ratio + portBox.InnerX;
                            portBox.PosY = outStartY + portHub.PosY * ratio + portBox.InnerY;
                            portBox.TextX = outStartX + portHub.PosX * ratio + hub.Width / 2;
                            portBox.TextY = outStartY + portHub.PosY * ratio + (hub.Height + portBox.Height) / 2;
                        }
                        else if (mainScreen.ModelType == EMagerModelType.CIRCLE)
                        {
                            portBox.Height = (int)(2 * ratio);
                            portBox.Width = (int)(2 * ratio);
                            portBox.InnerX = (tmpCard.PosX - 1 + tmpCard.Width / 2) * ratio;
                            portBox.InnerY = (tmpCard.PosY - 1 + tmpCard.Height / 2) * ratio;
                            portBox.PosX = outStartX + portHub.PosX * ratio + portBox.InnerX;
                            portBox.PosY = outStartY + portHub.PosY * ratio + portBox.InnerY;
                        }
                        else
                        {
                            portBox.Height = (int)(tmpCard.Height * ratio / 2);
                            portBox.Width = (int)(tmpCard.Width * 4 * ratio / 5);
                            portBox.InnerX = (hub.Width - portBox.Width) / 2;
                            portBox.InnerY = hub.Height - portBox.Height - tmpCard.Height * 0.25 * ratio;
                            portBox.PosX = outStartX + portHub.PosX * ratio + portBox.InnerX;
                            portBox.PosY = outStartY + portHub.PosY * ratio + portBox.InnerY;
                            portBox.TextX = outStartX + portHub.PosX * ratio + hub.Width / 2;
                            portBox.TextY = outStartY + portHub.PosY * ratio + (hub.Height + portBox.Height) / 2;
                        }
                        // This overload of MakeModuleVm copies ModuleTypeId into PortHubNo, so
                        // DrawTileLinkData groups these modules by type id.
                        MakeModuleVm(hub, cardList, ratio);
                        if (mainScreen.ModelType == EMagerModelType.MODULE_VH || mainScreen.ModelType == EMagerModelType.MODULE_L)
                        {
                            DrawTileLinkData(hub, portBox);
                        }
                        if (mainScreen.ModelType == EMagerModelType.CIRCLE)
                        {
                            DrawTileLinkData(hub);
                        }

                        // The CmpKey itself is the hub title and the HubVmDict key.
                        hubElement.HubTitle = portHub.CmpKey;
                        hubElement.DataContext = hub;
                        bodyModel.HubVmDict[hubElement.HubTitle] = hub;
                        bodyModel.HubList.Add(hubElement);

                        hubs.Add(hub);
                        if (mainScreen.ModelType != EMagerModelType.CIRCLE && hubNo > 0)
                        {
                            PortBoxVm portBoxVm = portBoxes[portBoxes.Count - 1];
                            PortLinkLineVM line = this.DoHubLinkline(portBoxVm, portBox);
                            portLinkLines.Add(line);
                        }
                        portBoxes.Add(portBox);
                        hubNo++;
                    }
                    if (portLinkLines.Count > 0)
                    {
                        // portFlag is reused here for the "ldu-port" key format that
                        // DoHubIOPortLine and the LineNumber parsing expect.
                        portFlag = string.Format("{0}-{1}", portItem.LduId, portNo);
                        linkLines[portFlag] = portLinkLines;
                    }
                }

                // 生成IO和挂件框位置
                this.MakeIOHubLocations(position, TotalPortHubCount, portList, sortHubs, portBoxes);
                List<IoPortPoint> Points;
                GenerateLduIOPoints(bodyModel.LduList, position, portList, portBoxes, out Points);
                Rect screenRect = new Rect(new Point(outStartX, outStartY), new Size(maxWidth, maxHeight));
                foreach (var portItem in portList)
                {
                    List<PortBoxVm> boxList = portBoxes.Where(t => t.PortNo == portItem.PortNo && t.LduId == portItem.LduId).ToList();
                    if (portItem.IsBackup)
                    {
                        if (string.IsNullOrEmpty(portItem.MainPort)) continue;
                        var flagInfos = portItem.MainPort.Split('-');
                        boxList = portBoxes.Where(t => t.PortNo == Convert.ToInt32(flagInfos[1]) && t.LduId == Convert.ToInt32(flagInfos[0])).ToList();
                    }
                    DoHubIOPortLine(bodyModel.LduList, position, ioLineWidth, screenRect, Points, portItem.LduId, portItem.PortNo, portItem.IsBackup, boxList, linkLines);
                }
                foreach (var item in linkLines)
                {
                    SignalLineControl signalControl = new SignalLineControl();
                    var lineNumber = item.Key.Split('-');
                    if (lineNumber.Length > 1)
                    {
                        signalControl.LineNumber = ConvertHelper.ToInt32(lineNumber[1], 0);
                    }

                    signalControl.SetLinkLine(item.Value);
                    bodyModel.LineList.Add(signalControl);
                }
                if (mainScreen.ModelType != EMagerModelType.CIRCLE)
                {
                    bodyModel.ScreenHubs.HubList = portBoxes;
                }
            }

            catch (Exception ex)
            {
                LogHelper.Error("", ex);
            }
        }

        /// <summary>
        /// Chooses the side of the body the LDU boxes sit on, lays them out along it, returns the
        /// body's top-left start point and sets ScrWidth and ScrHeight on the given body.
        /// </summary>
        private void MakeLduDrawData(List<LDUControl> ldus, ScreenBodyVm bodyModel,
            List<JalnoRoHubDto> inputHubs, List<JalnoRoHubDto> outputHubs,
            int lineWidth, int scrBodyWidth, int scrBodyHeight, int MaxPosX,
            out EDirection lduPosition, out int scrStartX, out int scrStartY)
        {
            lduPosition = EDirection.Down;
            // LDU boxes are 90 by 45 in a row above or below the body and 45 by 90 in a column
            // beside it.
            int rectWidth = 90, rectHeight = 45;
            scrStartX = 0; scrStartY = 0;
            int[] directions = new int[4];
            // Votes per side: a hub at PosX 0 counts for key 3, at PosY 0 for key 1, at the
            // rightmost PosX for key 4, anywhere else for key 2. The keys are cast straight to
            // EDirection, so they must equal its numeric values, which the switch regions label Up
            // 1, Down 2, Left 3, Right 4. A corner hub at PosX 0 and PosY 0 counts as left.
            Dictionary<int, int> directionCount = new Dictionary<int, int>();
            directionCount[1] = 0; directionCount[3] = 0;
            directionCount[2] = 0; directionCount[4] = 0;
            foreach (var oneHub in inputHubs)
            {
                if (oneHub.PosX == 0) directionCount[3] += 1;
                else if (oneHub.PosY == 0) directionCount[1] += 1;
                else if (oneHub.PosX == MaxPosX) directionCount[4] += 1;
                else directionCount[2] += 1;
            }
            if (directionCount.Count > 0)
            {
                // The side with the most input hubs wins. Example: three inputs at PosX 0 and one
                // at PosY 0 give key 3 three votes, so the LDUs go to the left.
                var dno = directionCount.OrderByDescending(p => p.Value).First();
                lduPosition = (EDirection)dno.Key;
                // Output hubs are tallied only after the side is picked, so they never change it.
                foreach (var oneHub in outputHubs)
                {
                    if (oneHub.PosX == 0) directionCount[3] += 1;
                    else if (oneHub.PosY == 0) directionCount[1] += 1;
                    else if (oneHub.PosX == MaxPosX) directionCount[4] += 1;
                    else directionCount[2] += 1;
                }
                directions[0] = directionCount[1];
                directions[1] = directionCount[3];
                directions[2] = directionCount[2];
                directions[3] = directionCount[4];
            }

            // ldusMargin is the gap between the LDU boxes and the IO band. The band, ioLineNumber,
            // is one lineWidth per input and output hub plus one: lineWidth 8 with three inputs
            // and one output gives 8 * 5 = 40 pixels kept free on each side of the body.
            int ldusMargin = 15;
            // 按IO总线的数量间隔端口总线的数量
            int ioLineNumber = lineWidth * (inputHubs.Count + outputHubs.Count + 1);

            switch (lduPosition)
            {
                case EDirection.Up:
                    #region 端口总线在屏体上方,pos:1
                    // Row above the body: boxes run left to right, each starting where the
                    // previous one ended, and LduId 1 is pushed right by the band width, which
                    // carries over to the boxes after it. The body starts below band, gap and box
                    // height; with a 40 band that is (50, 110).
                    double ldusUp = 0;
                    foreach (var ldu in ldus)
                    {
                        ldu.RectHeight = rectHeight;
                        ldu.RectWidth = rectWidth;
                        ldu.PosX = padMargin + ldusUp;
                        if (ldu.LduId == 1)
                        {
                            ldu.PosX += ioLineNumber;
                        }
                        ldu.PosY = padMargin;
                        ldusUp = ldu.PosX + rectWidth;
                    }
                    scrStartX = padMargin + ioLineNumber;
                    scrStartY = padMargin + ioLineNumber + ldusMargin + rectHeight;
                    #endregion
                    break;
                case EDirection.Down:
                    #region 端口总线在屏体下方,pos:2
                    double ldusDown = 0;
                    foreach (var ldu in ldus)
                    {
                        ldu.RectHeight = rectHeight;
                        ldu.RectWidth = rectWidth;
                        ldu.PosX = padMargin + ldusDown;
                        // Boxes sit below the body and both bands at y = 10 + body height + 2 *
                        // band + 15, while the body starts at (padMargin + band, padMargin + 15 +
                        // band), e.g. (50, 65) for a 40 band.
                        ldu.PosY = padMargin + scrBodyHeight + ioLineNumber * 2 + ldusMargin;
                        if (ldu.LduId == 1)
                        {
                            ldu.PosX += ioLineNumber;
                        }
                        ldusDown = ldu.PosX + rectWidth;
                    }
                    scrStartX = padMargin + ioLineNumber;
                    scrStartY = padMargin + ldusMargin + ioLineNumber;
                    #endregion
                    break;
                case EDirection.Left:
                    #region 端口总线在屏体左侧,pos:3
                    // Column at the left edge: boxes stack top to bottom at x = padMargin with
                    // LduId 1 pushed down by the band; the body starts right of band, box width
                    // and gap, e.g. x = 10 + 40 + 45 + 15 = 110.
                    rectWidth = 45;
                    rectHeight = 90;
                    double ldusLeft = 0;
                    foreach (var ldu in ldus)
                    {
                        ldu.RectHeight = rectHeight;
                        ldu.RectWidth = rectWidth;
                        ldu.PosX = padMargin;
                        ldu.PosY = padMargin + ldusLeft;
                        if (ldu.LduId == 1)
                        {
                            ldu.PosY += ioLineNumber;
                        }
                        ldusLeft = ldu.PosY + rectHeight;
                    }
                    scrStartX = padMargin + ioLineNumber + rectWidth + ldusMargin;
                    scrStartY = padMargin + ldusMargin + ioLineNumber;
                    #endregion
                    break;
                case EDirection.Right:
                    #region 端口总线在屏体右侧,pos:4
                    rectWidth = 45;
                    rectHeight = 90;
                    double ldusRight = 0;
                    foreach (var ldu in ldus)
                    {
                        ldu.RectHeight = rectHeight;
                        ldu.RectWidth = rectWidth;
                        // Column placed past the body and both bands at x = 10 + body width + 2 *
                        // band; the body starts at x = padMargin + band + 15.
                        ldu.PosX = padMargin + scrBodyWidth + ioLineNumber * 2;
                        ldu.PosY = padMargin + ldusRight;
                        if (ldu.LduId == 1)
                        {
                            ldu.PosY += ioLineNumber;
                        }
                        ldusRight = ldu.PosY + rectHeight;
                    }
                    scrStartX = padMargin + ioLineNumber + ldusMargin;
                    scrStartY = padMargin + ldusMargin + ioLineNumber;
                    #endregion
                    break;
            }

            // The LDU row or column can be longer than the body, so the canvas takes the larger of
            // the two. LduBoxWidth is compared with the body height and LduBoxHeight with the body
            // width, both from the final box size and the LDU count.
            int LduBoxWidth = (rectHeight + padMargin) * ldus.Count;
            int LduBoxHeight = (rectWidth + padMargin) * ldus.Count;
            int ScreenBodyHeight = Math.Max(scrBodyHeight, LduBoxWidth);
            int ScreenBodyWidth = Math.Max(scrBodyWidth, LduBoxHeight);

            //行中间向都左，列顶部向下
            if (lduPosition == EDirection.Left || lduPosition == EDirection.Right)
            {
                // Side layouts add the LDU column width and gap to the width. Example, Left with 3
                // LDUs, band 40, body 800 by 400: height 20 + 80 + max(400, 300) = 500, width 20 +
                // 80 + max(800, 165) + 45 + 15 = 960.
                bodyModel.ScrHeight = padMargin * 2 + ioLineNumber * 2 + ScreenBodyHeight;
                bodyModel.ScrWidth = padMargin * 2 + ioLineNumber * 2 + ScreenBodyWidth + rectWidth + ldusMargin;
            }
            //行顶部向下，列中间向右
            else
            {
                // Row layouts add the LDU box height and gap to the height. Example, Down with 3
                // LDUs, band 40, body 800 by 400: height 20 + 80 + max(400, 165) + 45 + 15 = 560,
                // width 20 + 80 + max(800, 300) = 900.
                bodyModel.ScrHeight = padMargin * 2 + ioLineNumber * 2 + ScreenBodyHeight + rectHeight + ldusMargin;
                bodyModel.ScrWidth = padMargin * 2 + ioLineNumber * 2 + ScreenBodyWidth;
            }
        }

        /// <summary>
        /// Same layout as the overload above, for the JalnoRoComponentRect input and output
        /// components of the mini screen; changing one without the other makes the two screens lay
        /// out differently.
        /// </summary>
        private void MakeLduDrawData(List<LDUControl> ldus, ScreenBodyVm bodyModel,
            List<JalnoRoComponentRect> inputHubs, List<JalnoRoComponentRect> outputHubs,
            int lineWidth, int scrBodyWidth, int scrBodyHeight, int MaxPosX,
            out EDirection lduPosition, out int scrStartX, out int scrStartY)
        {
            lduPosition = EDirection.Down;
            int rectWidth = 90, rectHeight = 45;
            scrStartX = 0; scrStartY = 0;
            int[] directions = new int[4];
            Dictionary<int, int> directionCount = new Dictionary<int, int>();
            directionCount[1] = 0; directionCount[3] = 0;
            directionCount[2] = 0; directionCount[4] = 0;
            foreach (var oneHub in inputHubs)
            {
                if (oneHub.PosX == 0) directionCount[3] += 1;
                else if (oneHub.PosY == 0) directionCount[1] += 1;
                else if (oneHub.PosX == MaxPosX) directionCount[4] += 1;
                else directionCount[2] += 1;
            }
            if (directionCount.Count > 0)
            {
                var dno = directionCount.OrderByDescending(p => p.Value).First();
                lduPosition = (EDirection)dno.Key;
                foreach (var oneHub in outputHubs)
                {
                    if (oneHub.PosX == 0) directionCount[3] += 1;
                    else if (oneHub.PosY == 0) directionCount[1] += 1;
                    else if (oneHub.PosX == MaxPosX) directionCount[4] += 1;
                    else directionCount[2] += 1;
                }
                directions[0] = directionCount[1];
                directions[1] = directionCount[3];
                directions[2] = directionCount[2];
                directions[3] = directionCount[4];
            }

            int ldusMargin = 15;
            // 按IO总线的数量间隔端口总线的数量
            int ioLineNumber = lineWidth * (inputHubs.Count + outputHubs.Count + 1);

            switch (lduPosition)
            {
                case EDirection.Up:
                    #region 端口总线在屏体上方,pos:1
                    double ldusUp = 0;
                    foreach (var ldu in ldus)
                    {
                        ldu.RectHeight = rectHeight;
                        ldu.RectWidth = rectWidth;
                        ldu.PosX = padMargin + ldusUp;
                        if (ldu.LduId == 1)
                        {
                            ldu.PosX += ioLineNumber;
                        }
                        ldu.PosY = padMargin;
                        ldusUp = ldu.PosX + rectWidth;
                    }
                    scrStartX = padMargin + ioLineNumber;
                    scrStartY = padMargin + ioLineNumber + ldusMargin + rectHeight;
                    #endregion
                    break;
                case EDirection.Down:
                    #region 端口总线在屏体下方,pos:2
                    double ldusDown = 0;
                    foreach (var ldu in ldus)
                    {
                        ldu.RectHeight = rectHeight;
                        ldu.RectWidth = rectWidth;
                        ldu.PosX = padMargin + ldusDown;
                        ldu.PosY = padMargin + scrBodyHeight + ioLineNumber * 2 + ldusMargin;
                        if (ldu.LduId == 1)
                        {
                            ldu.PosX += ioLineNumber;
                        }
                        ldusDown = ldu.PosX + rectWidth;
                    }
                    scrStartX = padMargin + ioLineNumber;
                    scrStartY = padMargin + ldusMargin + ioLineNumber;
                    #endregion
                    break;
                case EDirection.Left:
                    #region 端口总线在屏体左侧,pos:3
                    rectWidth = 45;
                    rectHeight = 90;
                    double ldusLeft = 0;
                    foreach (var ldu in ldus)
                    {
                        ldu.RectHeight = rectHeight;
                        ldu.RectWidth = rectWidth;
                        ldu.PosX = padMargin;
                        ldu.PosY = padMargin + ldusLeft;
                        if (ldu.LduId == 1)
                        {
                            ldu.PosY += ioLineNumber;
                        }
                        ldusLeft = ldu.PosY + rectHeight;
                    }
                    scrStartX = padMargin + ioLineNumber + rectWidth + ldusMargin;
                    scrStartY = padMargin + ldusMargin + ioLineNumber;
                    #endregion
                    break;
                case EDirection.Right:
                    #region 端口总线在屏体右侧,pos:4
                    rectWidth = 45;
                    rectHeight = 90;
                    double ldusRight = 0;
                    foreach (var ldu in ldus)
                    {
                        ldu.RectHeight = rectHeight;
                        ldu.RectWidth = rectWidth;
                        ldu.PosX = padMargin + scrBodyWidth + ioLineNumber * 2;
                        ldu.PosY = padMargin + ldusRight;
                        if (ldu.LduId == 1)
                        {
                            ldu.PosY += ioLineNumber;
                        }
                        ldusRight = ldu.PosY + rectHeight;
                    }
                    scrStartX = padMargin + ioLineNumber + ldusMargin;
                    scrStartY = padMargin + ldusMargin + ioLineNumber;
                    #endregion
                    break;
            }

            int LduBoxWidth = (rectHeight + padMargin) * ldus.Count;
            int LduBoxHeight = (rectWidth + padMargin) * ldus.Count;
            int ScreenBodyHeight = Math.Max(scrBodyHeight, LduBoxWidth);
            int ScreenBodyWidth = Math.Max(scrBodyWidth, LduBoxHeight);

            //行中间向都左，列顶部向下
            if (lduPosition == EDirection.Left || lduPosition == EDirection.Right)
            {
                bodyModel.ScrHeight = padMargin * 2 + ioLineNumber * 2 + ScreenBodyHeight;
                bodyModel.ScrWidth = padMargin * 2 + ioLineNumber * 2 + ScreenBodyWidth + rectWidth + ldusMargin;
            }
            //行顶部向下，列中间向右
            else
            {
                bodyModel.ScrHeight = padMargin * 2 + ioLineNumber * 2 + ScreenBodyHeight + rectHeight + ldusMargin;
                bodyModel.ScrWidth = padMargin * 2 + ioLineNumber * 2 + ScreenBodyWidth;
            }
        }

        /// <summary>
        /// 计算有线连接所有模块的Hub和端口线路
        /// </summary>
        private PortLinkLineVM DoHubLinkline(PortBoxVm lastVm, PortBoxVm hubVm)
        {
            // Joins the previous port box to the next with one two-point segment and records the
            // heading on both boxes' OutputDirection, which DoHubIOPortLine reads for boxes inside
            // the grid.
            PortLinkLineVM line = new PortLinkLineVM();

            // Boxes in the same column connect centre to centre through facing edges: from the
            // previous box's top to the next box's bottom when the next one is higher, heading Up,
            // otherwise bottom to top, heading Down.
            if (lastVm.PosX == hubVm.PosX)
            {
                if (lastVm.PosY > hubVm.PosY)
                {
                    line.PointNum = 2;
                    line.Points = new List<Point>()
                    {
                        new Point(lastVm.PosX + lastVm.Width/2, lastVm.PosY ),
                        new Point(hubVm.PosX + hubVm.Width /2, hubVm.PosY + hubVm.Height)
                    };
                    hubVm.OutputDirection = EDirection.Up;
                    lastVm.OutputDirection = EDirection.Up;
                }
                else
                {
                    line.PointNum = 2;
                    line.Points = new List<Point>()
                    {
                        new Point(lastVm.PosX + lastVm.Width/2, lastVm.PosY + lastVm.Height ),
                        new Point(hubVm.PosX + hubVm.Width /2,hubVm.PosY)
                    };
                    hubVm.OutputDirection = EDirection.Down;
                    lastVm.OutputDirection = EDirection.Down;
                }
            }
            else if (lastVm.PosX > hubVm.PosX)
            {
                // Next box to the left: mid-height of the previous box's left edge to mid-height
                // of the next box's right edge; if the boxes differ in PosY the segment is not
                // horizontal.
                line.PointNum = 2;
                line.Points = new List<Point>()
                {
                    new Point(lastVm.PosX, lastVm.PosY + lastVm.Height/2 ),
                    new Point(hubVm.PosX + hubVm.Width,hubVm.PosY + hubVm.Height/2)
                };
                hubVm.OutputDirection = EDirection.Left;
                lastVm.OutputDirection = EDirection.Left;
            }
            else
            {
                // Next box to the right: right edge of the previous box to left edge of the next,
                // heading Right.
                line.PointNum = 2;
                line.Points = new List<Point>()
                {
                    new Point(lastVm.PosX+ lastVm.Width, lastVm.PosY + lastVm.Height/2 ),
                    new Point(hubVm.PosX , hubVm.PosY + hubVm.Height/2)
                };
                hubVm.OutputDirection = EDirection.Right;
                lastVm.OutputDirection = EDirection.Right;
            }
            return line;
        }

        private static bool HasKeyPrefix(string key, string prefix)
        {
            // True when key begins with prefix and the next character, if any, is not a digit, so
            // "L1P1" matches "L1P1" and "L1P1H2" but not "L1P12H1".
            return key.StartsWith(prefix) && (key.Length == prefix.Length || !char.IsDigit(key[prefix.Length]));
        }

        /// <summary>
        /// Adds one polyline per module group (same PortHubNo) to hubVm.LineData, through the
        /// module centres in ModuleNo order and led in from the port box. All points are
        /// hub-relative, using the box's InnerX and InnerY and the modules' positions without the
        /// body origin.
        /// </summary>
        private void DrawTileLinkData(ScreenHubVm hubVm, PortBoxVm portBoxRect)
        {
            var moduleVmList = hubVm.ModuleList.GroupBy(module => module.PortHubNo)
                .Select(g => new Tuple<int, List<LedModuleVm>>(g.Key, g.OrderBy(t => t.ModuleNo).ToList())).ToList();

            if (moduleVmList.Count > 0)
            {
                int mMax = moduleVmList.Count;
                int mXortNo = 1;
                foreach (var moduleGroup in moduleVmList)
                {
                    PortLinkLineVM hubLine = new PortLinkLineVM();

                    for (int i = 0; i < moduleGroup.Item2.Count; i++)
                    {
                        hubLine.Points.Add(new Point(moduleGroup.Item2[i].PosX + moduleGroup.Item2[i].Width / 2, moduleGroup.Item2[i].PosY + moduleGroup.Item2[i].Height / 2));
                    }
                    var firstTile = moduleGroup.Item2[0];
                    // Group start points are spread evenly along the box's bottom edge at Width *
                    // n / (groups + 1). Example: InnerX 60, width 90, two groups give x = 60 + 30
                    // = 90 and 60 + 60 = 120.
                    double moduleX = (portBoxRect.InnerX + portBoxRect.Width * mXortNo / (mMax + 1));
                    // Three lead-in points go in front of the centres: on the box's bottom edge, 8
                    // pixels below it, then at that level under the first module's centre.
                    hubLine.Points.Insert(0, new Point(moduleX, portBoxRect.InnerY + portBoxRect.Height));
                    hubLine.Points.Insert(1, new Point(moduleX, portBoxRect.InnerY + portBoxRect.Height + 8));
                    hubLine.Points.Insert(2, new Point(firstTile.PosX + firstTile.Width / 2, portBoxRect.InnerY + portBoxRect.Height + 8));
                    hubLine.PointNum = hubLine.Points.Count;
                    hubVm.LineData.Add(hubLine);
                    mXortNo++;
                }
            }
        }
        /// <summary>
        /// CIRCLE variant: one polyline per PortHubNo group through the module centres in ModuleNo
        /// order, with no lead-in from a port box.
        /// </summary>
        private void DrawTileLinkData(ScreenHubVm hubVm)
        {
            var moduleVmList = hubVm.ModuleList.GroupBy(module => module.PortHubNo)
                .Select(g => new Tuple<int, List<LedModuleVm>>(g.Key, g.OrderBy(t => t.ModuleNo).ToList())).ToList();

            if (moduleVmList.Count > 0)
            {
                foreach (var moduleGroup in moduleVmList)
                {
                    PortLinkLineVM hubLine = new PortLinkLineVM();

                    for (int i = 0; i < moduleGroup.Item2.Count; i++)
                    {
                        hubLine.Points.Add(new Point(moduleGroup.Item2[i].PosX + moduleGroup.Item2[i].Width / 2, moduleGroup.Item2[i].PosY + moduleGroup.Item2[i].Height / 2));
                    }
                    hubLine.PointNum = hubLine.Points.Count;
                    hubVm.LineData.Add(hubLine);
                }
            }
        }

        /// <summary>
        /// 计算界面Hub控件位置
        /// </summary>
        private void MakeModuleVm(ScreenHubVm tileVm, List<JalnoRoModuleDto> moduleStateList, double ratio)
        {
            // Appends one LedModuleVm per module in list order, sized and placed by ratio but not
            // offset by the body origin, so module coordinates are hub-relative like the port
            // box's InnerX and InnerY. Each starts Idle with empty status texts, a white fill and
            // a black front colour.
            foreach (var moduleInfo in moduleStateList)
            {
                LedModuleVm moduleVm = new LedModuleVm();
                moduleVm.Width = (int)(moduleInfo.ModuleWidth * ratio);
                moduleVm.Height = (int)(moduleInfo.ModuleHeight * ratio);
                moduleVm.PortNo = tileVm.PortNo;
                moduleVm.PortHubNo = moduleInfo.PortHubNo;
                // PortCardNo takes TileGlobalNum, ModuleNo takes TileNum and PortHubNo the
                // module's PortHubNo, which are the sort and group keys DrawTileLinkData uses.
                moduleVm.PortCardNo = moduleInfo.TileGlobalNum;
                moduleVm.Status = (int)EModuleCommunicationState.Idle;
                moduleVm.StatusDesc = string.Empty;
                moduleVm.VoltDesc = string.Empty;
                moduleVm.TempDesc = string.Empty;
                moduleVm.PixelDesc = string.Empty;
                moduleVm.ModuleNo = moduleInfo.TileNum;
                moduleVm.Title = moduleInfo.Position;
                moduleVm.FillColor = Colors.White;
                moduleVm.FrontColor = Colors.Black;
                moduleVm.PosX = moduleInfo.PosX * ratio;
                moduleVm.PosY = moduleInfo.PosY * ratio;
                tileVm.ModuleList.Add(moduleVm);
            }
        }

        /// <summary>
        /// Component overload: ModuleTypeId becomes PortHubNo and Id becomes ModuleNo, so tile
        /// lines group by type id and run in Id order; SortNo becomes PortCardNo and Coordinate the
        /// title.
        /// </summary>
        private void MakeModuleVm(ScreenHubVm tileVm, List<JalnoRoComponentRect> moduleStateList, double ratio)
        {
            foreach (var moduleInfo in moduleStateList)
            {
                LedModuleVm moduleVm = new LedModuleVm();
                moduleVm.Width = (int)(moduleInfo.Width * ratio);
                moduleVm.Height = (int)(moduleInfo.Height * ratio);
                moduleVm.PortNo = tileVm.PortNo;
                moduleVm.PortHubNo = moduleInfo.ModuleTypeId;
                moduleVm.PortCardNo = moduleInfo.SortNo;
                moduleVm.Status = (int)EModuleCommunicationState.Idle;
                moduleVm.StatusDesc = string.Empty;
                moduleVm.VoltDesc = string.Empty;
                moduleVm.TempDesc = string.Empty;
                moduleVm.PixelDesc = string.Empty;
                moduleVm.ModuleNo = moduleInfo.Id;
                moduleVm.Title = moduleInfo.Coordinate;
                moduleVm.FillColor = Colors.White;
                moduleVm.FrontColor = Colors.Black;
                moduleVm.PosX = moduleInfo.PosX * ratio;
                moduleVm.PosY = moduleInfo.PosY * ratio;
                tileVm.ModuleList.Add(moduleVm);
            }
        }

        /// <summary>
        /// Assigns each main port's boxes the edge of the hub grid they touch, walking the port's
        /// hubs row by row (equal PosY) in PosX order. It also writes RowNo and ColNo back onto the
        /// hub DTOs themselves.
        /// </summary>
        private void MakeIOHubLocations(EDirection lduPosition, int maxPosX, List<IoBackupPortInfo> portList, List<JalnoRoHubDto> sortHubs, List<PortBoxVm> portBoxList)
        {
            // With no hubs, no box gets an EdgeDirection.
            if (sortHubs == null || sortHubs.Count < 1) return;

            foreach (var portItem in portList)
            {
                if (portItem.IsBackup) continue;
                int portNo = portItem.PortNo;
                List<JalnoRoHubDto> oneBlockList = sortHubs.Where(t => t.Port == portNo && t.LduId == portItem.LduId).OrderBy(t => t.PosY).ThenBy(t => t.PosX).ToList();
                if (oneBlockList.Count < 1) continue;
                // The deepest row of this port; its boxes that are not on a side edge face Down.
                var maxOneBlockPosY = oneBlockList.Max(t => t.PosY);
                int rowNo = 0, colNo = 0;
                bool isFirstRow = false;

                // Rows are taken whole: the list is sorted by PosY, so hubs with equal PosY are
                // contiguous and i jumps past the row.
                for (int i = 0; i < oneBlockList.Count;)
                {
                    var firstHub = oneBlockList[i];
                    // isFirstRow tests PosY 0 in source units, not the row index, so a port whose
                    // top row starts lower never gets Up.
                    isFirstRow = firstHub.PosY == 0;
                    // 该组包含的HUB数据
                    List<JalnoRoHubDto> dtoList = oneBlockList.Where(t => t.PosY == firstHub.PosY).ToList();
                    i += dtoList.Count;
                    colNo = 0;
                    for (int j = 0; j < dtoList.Count; j++)
                    {

                        var hub = dtoList[j];
                        hub.ColNo = colNo;
                        hub.RowNo = rowNo;
                        colNo++;

                        // 匹配端口框
                        PortBoxVm portBoxVm = portBoxList.FirstOrDefault(t => t.LduId == portItem.LduId && t.PortNo == portNo && t.HubAddr == hub.HubId);
                        if (portBoxVm != null)
                        {
                            // Edge rules in order: PosX 0 gives Left and PosX equal to maxPosX
                            // gives Right; otherwise the top row gives Up, the deepest row Down,
                            // and any other box All. Example: a hub at PosX 0 on the bottom row
                            // gets Left, not Down.
                            if (isFirstRow)
                            {
                                if (hub.PosX == 0)
                                {
                                    portBoxVm.EdgeDirection = EDirection.Left;
                                }
                                else if (hub.PosX == maxPosX)
                                {
                                    portBoxVm.EdgeDirection = EDirection.Right;
                                }
                                else
                                {
                                    portBoxVm.EdgeDirection = EDirection.Up;
                                }
                            }
                            else
                            {
                                if (hub.PosX == 0)
                                {
                                    portBoxVm.EdgeDirection = EDirection.Left;
                                }
                                else if (hub.PosX == maxPosX)
                                {
                                    portBoxVm.EdgeDirection = EDirection.Right;
                                }
                                else if (hub.PosY == maxOneBlockPosY)
                                {
                                    portBoxVm.EdgeDirection = EDirection.Down;
                                }
                                else
                                {
                                    portBoxVm.EdgeDirection = EDirection.All;
                                }
                            }
                        }
                    }
                    rowNo++;
                }
            }
        }
        /// <summary>
        /// Component overload of the same edge rules: a port's hubs are those keyed L{ldu}P{port},
        /// boxes are matched by component Id, and no RowNo or ColNo is written.
        /// </summary>
        private void MakeIOHubLocations(EDirection lduPosition, int maxPosX, List<IoBackupPortInfo> portList, List<JalnoRoComponentRect> sortHubs, List<PortBoxVm> portBoxList)
        {
            if (sortHubs == null || sortHubs.Count < 1) return;

            foreach (var portItem in portList)
            {
                if (portItem.IsBackup) continue;
                int portNo = portItem.PortNo;
                string flag = $"L{portItem.LduId}P{portNo}";
                List<JalnoRoComponentRect> oneBlockList = sortHubs.Where(t => HasKeyPrefix(t.CmpKey, flag)).OrderBy(t => t.PosY).ThenBy(t => t.PosX).ToList();
                if (oneBlockList.Count < 1) continue;
                var maxOneBlockPosY = oneBlockList.Max(t => t.PosY);
                bool isFirstRow = false;

                for (int i = 0; i < oneBlockList.Count;)
                {
                    var firstHub = oneBlockList[i];
                    isFirstRow = firstHub.PosY == 0;
                    // 该组包含的HUB数据
                    List<JalnoRoComponentRect> dtoList = oneBlockList.Where(t => t.PosY == firstHub.PosY).ToList();
                    i += dtoList.Count;
                    for (int j = 0; j < dtoList.Count; j++)
                    {

                        var hub = dtoList[j];

                        // 匹配端口框
                        PortBoxVm portBoxVm = portBoxList.FirstOrDefault(t => t.LduId == portItem.LduId && t.PortNo == portNo && t.HubAddr == hub.Id);
                        if (portBoxVm != null)
                        {
                            if (isFirstRow)
                            {
                                if (hub.PosX == 0)
                                {
                                    portBoxVm.EdgeDirection = EDirection.Left;
                                }
                                else if (hub.PosX == maxPosX)
                                {
                                    portBoxVm.EdgeDirection = EDirection.Right;
                                }
                                else
                                {
                                    portBoxVm.EdgeDirection = EDirection.Up;
                                }
                            }
                            else
                            {
                                if (hub.PosX == 0)
                                {
                                    portBoxVm.EdgeDirection = EDirection.Left;
                                }
                                else if (hub.PosX == maxPosX)
                                {
                                    portBoxVm.EdgeDirection = EDirection.Right;
                                }
                                else if (hub.PosY == maxOneBlockPosY)
                                {
                                    portBoxVm.EdgeDirection = EDirection.Down;
                                }
                                else
                                {
                                    portBoxVm.EdgeDirection = EDirection.All;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 计算IO挂件到BUS总线的线
        /// </summary>
        private void DoHubIOPortLine(List<LDUControl> ldus, EDirection lduPosition, int lineWidth, Rect screen, List<IoPortPoint> ioPoints, int lduId, int portNo, bool isBackup, List<PortBoxVm> boxVmList, Dictionary<string, List<PortLinkLineVM>> lineDict)
        {
            // Builds the line from this port's LDU connection point to its chain and stores it
            // under "ldu-port"; nothing is drawn when the port has no boxes or no IO points exist.
            if (boxVmList.Count <= 0 || ioPoints.Count <= 0) return;
            int ldusMargin = 0;
            // A main port enters its chain at the lowest hub address, a backup port at the
            // highest; that box's EdgeDirection picks the route family and lduPosition the
            // variant.
            PortBoxVm tmpBoxVm = boxVmList.OrderBy(t => t.HubAddr).FirstOrDefault();
            if (isBackup)
            {
                tmpBoxVm = boxVmList.OrderByDescending(t => t.HubAddr).FirstOrDefault();
            }
            PortLinkLineVM hubLine = new PortLinkLineVM();
            hubLine.IsBackupLine = isBackup;
            // Relies on GenerateLduIOPoints having made a point for this LDU and port.
            var ioPoint = ioPoints.FirstOrDefault(t => t.LduId == lduId && t.PortNo == portNo);
            switch (tmpBoxVm.EdgeDirection)
            {
                case EDirection.Up:
                    switch (lduPosition)
                    {
                        case EDirection.Up:
                            // Every route first leaves the LDU by ldusMargin = lineWidth * SortNo,
                            // so each port gets its own lane; rank 3 with lineWidth 8 steps 24
                            // pixels out. Box on the top edge with LDUs above: down 24, across to
                            // the box centre, down onto its top.
                            hubLine.PointNum = 4;
                            ldusMargin = lineWidth * ioPoint.SortNo;
                            hubLine.Points.Add(ioPoint.Point);
                            hubLine.Points.Add(new Point(ioPoint.Point.X, ioPoint.Point.Y + ldusMargin));
                            hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width / 2, ioPoint.Point.Y + ldusMargin));
                            hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width / 2, tmpBoxVm.PosY));
                            break;
                        case EDirection.Down:
                            // LDUs below, box on top: up out of the LDU, right to screen.Right
                            // plus the margin, up to screen.Top minus it, across to the box centre
                            // and down onto its top, going round the right side of the body.
                            hubLine.PointNum = 6;
                            ldusMargin = lineWidth * ioPoint.SortNo;
                            hubLine.Points.Add(ioPoint.Point);
                            hubLine.Points.Add(new Point(ioPoint.Point.X, ioPoint.Point.Y - ldusMargin));
                            hubLine.Points.Add(new Point(screen.Right + ldusMargin, ioPoint.Point.Y - ldusMargin));
                            hubLine.Points.Add(new Point(screen.Right + ldusMargin, screen.Top - ldusMargin));
                            hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width / 2, screen.Top - ldusMargin));
                            hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width / 2, tmpBoxVm.PosY));
                            break;
                        case EDirection.Left:
                            // LDUs on the left: right by the margin, up to screen.Top minus the
                            // margin, across to the box centre and down onto the box.
                            ldusMargin = lineWidth * ioPoint.SortNo;
                            hubLine.PointNum = 5;
                            hubLine.Points.Add(ioPoint.Point);
                            hubLine.Points.Add(new Point(ioPoint.Point.X + ldusMargin, ioPoint.Point.Y));
                            hubLine.Points.Add(new Point(ioPoint.Point.X + ldusMargin, screen.Top - ldusMargin));
                            hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width / 2, screen.Top - ldusMargin));
                            hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width / 2, tmpBoxVm.PosY));
                            break;
                        case EDirection.Right:
                            // Mirror of the left case, stepping left out of LDUs on the right.
                            ldusMargin = ioPoint.SortNo * lineWidth;
                            hubLine.PointNum = 5;
                            hubLine.Points.Add(ioPoint.Point);
                            hubLine.Points.Add(new Point(ioPoint.Point.X - ldusMargin, ioPoint.Point.Y));
                            hubLine.Points.Add(new Point(ioPoint.Point.X - ldusMargin, screen.Top - ldusMargin));
                            hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width / 2, screen.Top - ldusMargin));
                            hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width / 2, tmpBoxVm.PosY));
                            break;
                    }
                    break;
                // Boxes inside the grid are entered from the side the chain does not leave by: if
                // the chain heads Right the line comes in on the box's left edge, otherwise on its
                // right edge, turning a margin beside the box.
                case EDirection.All:
                    switch (lduPosition)
                    {
                        case EDirection.Up:
                            hubLine.PointNum = 5;
                            ldusMargin = lineWidth * ioPoint.SortNo;
                            hubLine.Points.Add(ioPoint.Point);
                            hubLine.Points.Add(new Point(ioPoint.Point.X, ioPoint.Point.Y + ldusMargin));
                            // 线条连接到Hub的左或右边
                            if (tmpBoxVm.OutputDirection == EDirection.Right)
                            {
                                hubLine.Points.Add(new Point(tmpBoxVm.PosX - ldusMargin, ioPoint.Point.Y + ldusMargin));
                                hubLine.Points.Add(new Point(tmpBoxVm.PosX - ldusMargin, tmpBoxVm.PosY + tmpBoxVm.Height / 2));
                                hubLine.Points.Add(new Point(tmpBoxVm.PosX, tmpBoxVm.PosY + tmpBoxVm.Height / 2));
                            }
                            else
                            {
                                hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width + ldusMargin, ioPoint.Point.Y + ldusMargin));
                                hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width + ldusMargin, tmpBoxVm.PosY + tmpBoxVm.Height / 2));
                                hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width, tmpBoxVm.PosY + tmpBoxVm.Height / 2));
                            }
                            break;
                        case EDirection.Down:
                            hubLine.PointNum = 5;
                            ldusMargin = lineWidth * ioPoint.SortNo;
                            hubLine.Points.Add(ioPoint.Point);
                            hubLine.Points.Add(new Point(ioPoint.Point.X, ioPoint.Point.Y - ldusMargin));
                            // 线条连接到Hub的左或右边
                            if (tmpBoxVm.OutputDirection == EDirection.Right)
                            {
                                hubLine.Points.Add(new Point(tmpBoxVm.PosX - ldusMargin, ioPoint.Point.Y - ldusMargin));
                                hubLine.Points.Add(new Point(tmpBoxVm.PosX - ldusMargin, tmpBoxVm.PosY + tmpBoxVm.Height / 2));
                                hubLine.Points.Add(new Point(tmpBoxVm.PosX, tmpBoxVm.PosY + tmpBoxVm.Height / 2));
                            }
                            else
                            {
                                hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width + ldusMargin, ioPoint.Point.Y - ldusMargin));
                                hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width + ldusMargin, tmpBoxVm.PosY + tmpBoxVm.Height / 2));
                                hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width, tmpBoxVm.PosY + tmpBoxVm.Height / 2));
                            }
                            break;
                        case EDirection.Left:
                            // With LDUs at the side the line enters from above or below instead:
                            // when the chain heads Down it turns at the level PosY plus the margin
                            // and meets the box's top centre, otherwise it turns a margin below
                            // the box and meets its bottom centre.
                            ldusMargin = lineWidth * ioPoint.SortNo;
                            hubLine.PointNum = 5;
                            hubLine.Points.Add(ioPoint.Point);
                            hubLine.Points.Add(new Point(ioPoint.Point.X + ldusMargin, ioPoint.Point.Y));
                            // 线条连接到Hub的上或下边
                            if (tmpBoxVm.OutputDirection == EDirection.Down)
                            {
                                hubLine.Points.Add(new Point(ioPoint.Point.X + ldusMargin, tmpBoxVm.PosY + ldusMargin));
                                hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width / 2, tmpBoxVm.PosY + ldusMargin));
                                hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width / 2, tmpBoxVm.PosY));
                            }
                            else
                            {
                                hubLine.Points.Add(new Point(ioPoint.Point.X + ldusMargin, tmpBoxVm.PosY + tmpBoxVm.Height + ldusMargin));
                                hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width / 2, tmpBoxVm.PosY + tmpBoxVm.Height + ldusMargin));
                                hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width / 2, tmpBoxVm.PosY + tmpBoxVm.Height));
                            }
                            break;
                        case EDirection.Right:
                            ldusMargin = ioPoint.SortNo * lineWidth;
                            hubLine.PointNum = 5;
                            hubLine.Points.Add(ioPoint.Point);
                            hubLine.Points.Add(new Point(ioPoint.Point.X - ldusMargin, ioPoint.Point.Y));
                            // 线条连接到Hub的上或下边
                            if (tmpBoxVm.OutputDirection == EDirection.Down)
                            {
                                hubLine.Points.Add(new Point(ioPoint.Point.X - ldusMargin, tmpBoxVm.PosY + ldusMargin));
                                hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width / 2, tmpBoxVm.PosY + ldusMargin));
                                hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width / 2, tmpBoxVm.PosY));
                            }
                            else
                            {
                                hubLine.Points.Add(new Point(ioPoint.Point.X - ldusMargin, tmpBoxVm.PosY + tmpBoxVm.Height + ldusMargin));
                                hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width / 2, tmpBoxVm.PosY + tmpBoxVm.Height + ldusMargin));
                                hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width / 2, tmpBoxVm.PosY + tmpBoxVm.Height));
                            }
                            break;
                    }
                    break;
                case EDirection.Down:
                    switch (lduPosition)
                    {
                        case EDirection.Up:
                            // Box on the bottom edge with LDUs above: the route goes round the
                            // right of the body, down past screen.Bottom and back up into the
                            // box's bottom centre.
                            hubLine.PointNum = 6;
                            ldusMargin = lineWidth * ioPoint.SortNo;
                            hubLine.Points.Add(ioPoint.Point);
                            hubLine.Points.Add(new Point(ioPoint.Point.X, ioPoint.Point.Y + ldusMargin));
                            hubLine.Points.Add(new Point(screen.Right + ldusMargin, ioPoint.Point.Y + ldusMargin));
                            hubLine.Points.Add(new Point(screen.Right + ldusMargin, screen.Bottom + ldusMargin));
                            hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width / 2, screen.Bottom + ldusMargin));
                            hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width / 2, tmpBoxVm.PosY + tmpBoxVm.Height));
                            break;
                        case EDirection.Down:
                            // LDUs below: up by the margin, across and up into the box's bottom
                            // centre.
                            hubLine.PointNum = 4;
                            ldusMargin = lineWidth * ioPoint.SortNo;
                            hubLine.Points.Add(ioPoint.Point);
                            hubLine.Points.Add(new Point(ioPoint.Point.X, ioPoint.Point.Y - ldusMargin));
                            hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width / 2, ioPoint.Point.Y - ldusMargin));
                            hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width / 2, tmpBoxVm.PosY + tmpBoxVm.Height));
                            break;
                        case EDirection.Left:
                            ldusMargin = lineWidth * ioPoint.SortNo;
                            hubLine.PointNum = 5;
                            hubLine.Points.Add(ioPoint.Point);
                            hubLine.Points.Add(new Point(ioPoint.Point.X + ldusMargin, ioPoint.Point.Y));
                            hubLine.Points.Add(new Point(ioPoint.Point.X + ldusMargin, screen.Bottom + ldusMargin));
                            hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width / 2, screen.Bottom + ldusMargin));
                            hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width / 2, tmpBoxVm.PosY + tmpBoxVm.Height));
                            break;
                        case EDirection.Right:
                            ldusMargin = ioPoint.SortNo * lineWidth;
                            hubLine.PointNum = 5;
                            hubLine.Points.Add(ioPoint.Point);
                            hubLine.Points.Add(new Point(ioPoint.Point.X - ldusMargin, ioPoint.Point.Y));
                            hubLine.Points.Add(new Point(ioPoint.Point.X - ldusMargin, screen.Bottom + ldusMargin));
                            hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width / 2, screen.Bottom + ldusMargin));
                            hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width / 2, tmpBoxVm.PosY + tmpBoxVm.Height));
                            break;
                    }
                    break;
                case EDirection.Left:
                    switch (lduPosition)
                    {
                        case EDirection.Up:
                            // Left-edge boxes are entered at mid-height on their left side; with
                            // LDUs above or below the line runs down the left of the body at
                            // screen.Left minus the margin.
                            hubLine.PointNum = 5;
                            ldusMargin = ioPoint.SortNo * lineWidth;
                            hubLine.Points.Add(ioPoint.Point);
                            hubLine.Points.Add(new Point(ioPoint.Point.X, ioPoint.Point.Y + ldusMargin));
                            hubLine.Points.Add(new Point(screen.Left - ldusMargin, ioPoint.Point.Y + ldusMargin));
                            hubLine.Points.Add(new Point(screen.Left - ldusMargin, tmpBoxVm.PosY + tmpBoxVm.Height / 2));
                            hubLine.Points.Add(new Point(tmpBoxVm.PosX, tmpBoxVm.PosY + tmpBoxVm.Height / 2));
                            break;
                        case EDirection.Down:
                            hubLine.PointNum = 5;
                            ldusMargin = ioPoint.SortNo * lineWidth;
                            hubLine.Points.Add(ioPoint.Point);
                            hubLine.Points.Add(new Point(ioPoint.Point.X, ioPoint.Point.Y - ldusMargin));
                            hubLine.Points.Add(new Point(screen.Left - ldusMargin, ioPoint.Point.Y - ldusMargin));
                            hubLine.Points.Add(new Point(screen.Left - ldusMargin, tmpBoxVm.PosY + tmpBoxVm.Height / 2));
                            hubLine.Points.Add(new Point(tmpBoxVm.PosX, tmpBoxVm.PosY + tmpBoxVm.Height / 2));
                            break;
                        case EDirection.Left:
                            // LDUs also on the left: straight out by the margin, along to the
                            // box's mid-height and in.
                            ldusMargin = ioPoint.SortNo * lineWidth;
                            hubLine.PointNum = 4;
                            hubLine.Points.Add(ioPoint.Point);
                            hubLine.Points.Add(new Point(ioPoint.Point.X + ldusMargin, ioPoint.Point.Y));
                            hubLine.Points.Add(new Point(ioPoint.Point.X + ldusMargin, tmpBoxVm.PosY + tmpBoxVm.Height / 2));
                            hubLine.Points.Add(new Point(tmpBoxVm.PosX, tmpBoxVm.PosY + tmpBoxVm.Height / 2));
                            break;
                        case EDirection.Right:
                            // LDUs on the right: out, down past screen.Bottom, across under the
                            // body and up its left side.
                            hubLine.PointNum = 6;
                            ldusMargin = ioPoint.SortNo * lineWidth;
                            hubLine.Points.Add(ioPoint.Point);
                            hubLine.Points.Add(new Point(ioPoint.Point.X - ldusMargin, ioPoint.Point.Y));
                            hubLine.Points.Add(new Point(ioPoint.Point.X - ldusMargin, screen.Bottom + ldusMargin));
                            hubLine.Points.Add(new Point(screen.Left - ldusMargin, screen.Bottom + ldusMargin));
                            hubLine.Points.Add(new Point(screen.Left - ldusMargin, tmpBoxVm.PosY + tmpBoxVm.Height / 2));
                            hubLine.Points.Add(new Point(tmpBoxVm.PosX, tmpBoxVm.PosY + tmpBoxVm.Height / 2));
                            break;
                    }
                    break;
                case EDirection.Right:
                    switch (lduPosition)
                    {
                        case EDirection.Up:
                            // Right-edge boxes mirror the left ones, entering at mid-height on the
                            // box's right side via screen.Right plus the margin.
                            hubLine.PointNum = 5;
                            ldusMargin = ioPoint.SortNo * lineWidth;
                            hubLine.Points.Add(ioPoint.Point);
                            hubLine.Points.Add(new Point(ioPoint.Point.X, ioPoint.Point.Y + ldusMargin));
                            hubLine.Points.Add(new Point(screen.Right + ldusMargin, ioPoint.Point.Y + ldusMargin));
                            hubLine.Points.Add(new Point(screen.Right + ldusMargin, tmpBoxVm.PosY + tmpBoxVm.Height / 2));
                            hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width, tmpBoxVm.PosY + tmpBoxVm.Height / 2));
                            break;
                        case EDirection.Down:
                            hubLine.PointNum = 5;
                            ldusMargin = ioPoint.SortNo * lineWidth;
                            hubLine.Points.Add(ioPoint.Point);
                            hubLine.Points.Add(new Point(ioPoint.Point.X, ioPoint.Point.Y - ldusMargin));
                            hubLine.Points.Add(new Point(screen.Right + ldusMargin, ioPoint.Point.Y - ldusMargin));
                            hubLine.Points.Add(new Point(screen.Right + ldusMargin, tmpBoxVm.PosY + tmpBoxVm.Height / 2));
                            hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width, tmpBoxVm.PosY + tmpBoxVm.Height / 2));
                            break;
                        case EDirection.Left:
                            // LDUs on the left: out, down past screen.Bottom, across under the
                            // body and up its right side.
                            hubLine.PointNum = 6;
                            ldusMargin = ioPoint.SortNo * lineWidth;
                            hubLine.Points.Add(ioPoint.Point);
                            hubLine.Points.Add(new Point(ioPoint.Point.X + ldusMargin, ioPoint.Point.Y));
                            hubLine.Points.Add(new Point(ioPoint.Point.X + ldusMargin, screen.Bottom + ldusMargin));
                            hubLine.Points.Add(new Point(screen.Right + ldusMargin, screen.Bottom + ldusMargin));
                            hubLine.Points.Add(new Point(screen.Right + ldusMargin, tmpBoxVm.PosY + tmpBoxVm.Height / 2));
                            hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width, tmpBoxVm.PosY + tmpBoxVm.Height / 2));
                            break;
                        case EDirection.Right:
                            ldusMargin = ioPoint.SortNo * lineWidth;
                            hubLine.PointNum = 4;
                            hubLine.Points.Add(ioPoint.Point);
                            hubLine.Points.Add(new Point(ioPoint.Point.X - ldusMargin, ioPoint.Point.Y));
                            hubLine.Points.Add(new Point(ioPoint.Point.X - ldusMargin, tmpBoxVm.PosY + tmpBoxVm.Height / 2));
                            hubLine.Points.Add(new Point(tmpBoxVm.PosX + tmpBoxVm.Width, tmpBoxVm.PosY + tmpBoxVm.Height / 2));
                            break;
                    }
                    break;
            }
            // A backup line is reversed so its points run from the box back to the LDU.
            if (isBackup)
            {
                hubLine.Points.Reverse();
            }
            // The IO line is inserted in front of any hub links already stored for the port, so
            // each port's list starts at the LDU.
            string key = $"{lduId}-{portNo}";
            if (lineDict.ContainsKey(key))
            {
                lineDict[key].Insert(0, hubLine);
            }
            else
            {
                lineDict.Add(key, new List<PortLinkLineVM>() { hubLine });
            }
        }

        /// <summary>
        /// 生成Ldu的起始连接点
        /// </summary>
        /// <param name="ldus"></param>
        private void GenerateLduIOPoints(List<LDUControl> ldus, EDirection lduPosition, List<IoBackupPortInfo> portList, List<PortBoxVm> boxVmList, out List<IoPortPoint> ioPoints)
        {
            // Computes one connection point per port on the LDU edge that faces the body. Main
            // ports use their lowest-address box, backup ports the highest-address box of the main
            // port in MainPort, and a port without such a box gets no point.
            ioPoints = new List<IoPortPoint>();
            List<IoPortInfo> ioData = new List<IoPortInfo>();
            foreach (var portItem in portList)
            {
                if (portItem.IsBackup)
                {
                    if (!string.IsNullOrEmpty(portItem.MainPort))
                    {
                        var numbers = portItem.MainPort.Split('-');
                        // MainPort is split into LDU id and port number; parts that do not convert
                        // become 0 through ConvertHelper.
                        var boxs = boxVmList.Where(t => t.PortNo == ConvertHelper.ToInt32(numbers[1], 0) && t.LduId == ConvertHelper.ToInt32(numbers[0], 0)).OrderBy(t => t.HubAddr).ToList();
                        if (boxs.Count > 0)
                        {
                            var box = boxs.Last();
                            ioData.Add(new IoPortInfo { LduId = portItem.LduId, PortNo = portItem.PortNo, LinkDir = box.EdgeDirection, SortNo = box.EdgeDirection == EDirection.Up || box.EdgeDirection == EDirection.Down ? box.PosX : box.PosY });
                        }
                    }
                }
                else
                {
                    // For a main port the box with the lowest HubAddr is where the chain starts,
                    // the same box DoHubIOPortLine picks.
                    var box = boxVmList.Where(t => t.PortNo == portItem.PortNo && t.LduId == portItem.LduId).OrderBy(t => t.HubAddr).FirstOrDefault();
                    if (box == null) continue;
                    ioData.Add(new IoPortInfo { LduId = portItem.LduId, PortNo = portItem.PortNo, LinkDir = box.EdgeDirection, SortNo = box.EdgeDirection == EDirection.Up || box.EdgeDirection == EDirection.Down ? box.PosX : box.PosY });
                }
            }
            // 按端口方向，线条编排位置
            ioData = ioData.OrderBy(t => t.LduId).ThenBy(t => t.PortNo).ToList();
            // Points are ranked in LDU then port order: SortNo is the 1-based rank over all LDUs
            // and sets the lane offset in DoHubIOPortLine, while linkNo restarts at 0 for each LDU
            // and picks the slot on that LDU's edge.
            int portTotal = ioData.Count;
            int linkNo = 0, lastLduId = -1;

            // A continue inside the switch still runs the loop's increments, so a port whose LDU
            // is missing keeps its rank and slot unused.
            for (int i = 0; i < portTotal; linkNo++, i++)
            {
                IoPortPoint ioPoint = new IoPortPoint();
                if (lastLduId != ioData[i].LduId)
                {
                    linkNo = 0;
                    lastLduId = ioData[i].LduId;
                }

                ioPoint.LduId = ioData[i].LduId;
                ioPoint.PortNo = ioData[i].PortNo;
                ioPoint.SortNo = i + 1;
                ioPoint.Total = portTotal;

                switch (lduPosition)
                {
                    case EDirection.Up:
                        ioPoint.LduEdge = EDirection.Down;//连接线从LDU的下边缘连接
                        var tmpLduBase = ldus.FirstOrDefault(t => t.LduId == ioPoint.LduId);
                        if (tmpLduBase == null) continue;
                        // Slots divide the LDU edge into PortCount + 1 equal parts, floored.
                        // Example: a 90-pixel edge and 4 ports gives slots 18 apart, so an LDU's
                        // first three ports land at 18, 36 and 54 along its bottom edge.
                        var portWidth = (int)Math.Floor(tmpLduBase.RectWidth / ((tmpLduBase.PortCount + 1) * 1.0));
                        ioPoint.Point = new Point(tmpLduBase.PosX + portWidth * (linkNo + 1), tmpLduBase.PosY + tmpLduBase.RectHeight);
                        ioPoints.Add(ioPoint);
                        break;
                    case EDirection.Left:
                        // LDUs on the left connect from their right edge, with slots counted down
                        // from the top.
                        ioPoint.LduEdge = EDirection.Right;
                        var tmpLdu = ldus.FirstOrDefault(t => t.LduId == ioPoint.LduId);
                        if (tmpLdu == null) continue;
                        var prortHeight = (int)Math.Floor(tmpLdu.RectHeight / ((tmpLdu.PortCount + 1) * 1.0));
                        ioPoint.Point = new Point(tmpLdu.PosX + tmpLdu.RectWidth, tmpLdu.PosY + prortHeight * (linkNo + 1));
                        ioPoints.Add(ioPoint);
                        break;
                    case EDirection.Down:
                        // LDUs below the body connect from their top edge.
                        ioPoint.LduEdge = EDirection.Up;
                        var tmpLdu1 = ldus.FirstOrDefault(t => t.LduId == ioPoint.LduId);
                        if (tmpLdu1 == null) continue;
                        var portWidth1 = (int)Math.Floor(tmpLdu1.RectWidth / ((tmpLdu1.PortCount + 1) * 1.0));
                        ioPoint.Point = new Point(tmpLdu1.PosX + portWidth1 * (linkNo + 1), tmpLdu1.PosY);
                        ioPoints.Add(ioPoint);
                        break;
                    case EDirection.Right:
                        // LDUs on the right connect from their left edge.
                        ioPoint.LduEdge = EDirection.Left;
                        var lduRight = ldus.FirstOrDefault(t => t.LduId == ioPoint.LduId);
                        if (lduRight == null) continue;
                        var prortHeight1 = (int)Math.Floor(lduRight.RectHeight / ((lduRight.PortCount + 1) * 1.0));
                        ioPoint.Point = new Point(lduRight.PosX, lduRight.PosY + prortHeight1 * (linkNo + 1));
                        ioPoints.Add(ioPoint);
                        break;
                }
            }
        }
    }
}
