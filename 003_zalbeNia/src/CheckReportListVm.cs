/*
 * Lists diagnosis reports, starts a new diagnosis, deletes reports and exports one report to PDF.
 * QueryData fetches one page from the HTTP service into the private cache diagnosisReportData and
 * the total rpTotal. RefreshDataGrid and SortDataGrid then turn that cache into the display rows
 * in ReportList, so QueryData must run first. DownloadReport loads a report's detail through a
 * separate CheckReportVm and writes it as an A4 PDF with iText, using MakePdfTableContent to fill
 * each section table. Every MainHttpMethod call here blocks the calling thread with Task.Wait.
 */
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using zalbeNia.Common;
using zalbeNia.ViewModel.ControlVM;
using zalbeNia.ViewModel.Dtos;
using iText.Kernel.Events;
using iText.Kernel.Pdf;
using iText.Layout;
using iText.Layout.Borders;
using iText.Layout.Element;
using iText.Layout.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace zalbeNia.ViewModel.MenuItem
{
    public class CheckReportListVm : ViewModelBase
    {
        #region 属性

        /// <summary>
        /// Display rows. RefreshDataGrid and SortDataGrid clear and refill this same collection
        /// instead of replacing it, so the setter's PropertyChanged fires only when a whole new
        /// collection is assigned.
        /// </summary>
        private ObservableCollection<CzCheckReportDto> _reportList;
        public ObservableCollection<CzCheckReportDto> ReportList
        {
            get { return _reportList; }
            set
            {
                _reportList = value;
                OnPropertyChanged("ReportList");
            }
        }

        private CzCheckReportDto _selectedReport;
        public CzCheckReportDto SelectedReport
        {
            get { return _selectedReport; }
            set
            {
                _selectedReport = value;
                OnPropertyChanged("SelectedReport");
            }
        }

        /// <summary>
        /// Name of a public property on CzDiagnosisReportInfo that SortDataGrid looks up by
        /// reflection. If no property has that name, GetProperty returns null, every sort key
        /// becomes null, and the stable OrderBy leaves the rows in their cached order.
        /// </summary>
        public string SortField { set; get; }

        /// <summary>
        /// Compared only against ESortDirection.Ascending; any other value makes SortDataGrid sort
        /// descending.
        /// </summary>
        public byte SortDir { set; get; }
        private int _pageSize;
        public int PageSize
        {
            get { return _pageSize; }
            set
            {
                _pageSize = value;
                OnPropertyChanged("PageSize");
            }
        }

        /// <summary>
        /// One-based page number. RefreshDataGrid sets it to the page it displayed, or to the last
        /// page when the requested page is past the end.
        /// </summary>
        private int _pageNo;
        public int CurrentIndex
        {
            get { return _pageNo; }
            set
            {
                _pageNo = value;
                OnPropertyChanged("CurrentIndex");
            }
        }

        private string _turnPageNo;
        public string TurnPageNo
        {
            get { return _turnPageNo; }
            set
            {
                _turnPageNo = value;
                OnPropertyChanged("TurnPageNo");
            }
        }

        /// <summary>
        /// Page count computed by RefreshDataGrid from rpTotal and PageSize, kept at a minimum of
        /// 1.
        /// </summary>
        private int _totalPage;
        public int TotalIndex
        {
            get { return _totalPage; }
            set
            {
                _totalPage = value;
                OnPropertyChanged("TotalIndex");
            }
        }

        private string _searchText;
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                OnPropertyChanged("SearchText");
            }
        }

        private DateTime _fromDate;
        public DateTime FromDate
        {
            get { return _fromDate; }
            set
            {
                _fromDate = value;
                OnPropertyChanged("FromDate");
            }
        }

        private DateTime _toDate;
        public DateTime ToDate
        {
            get { return _toDate; }
            set
            {
                _toDate = value;
                OnPropertyChanged("ToDate");
            }
        }

        /// <summary>
        /// Report rows from the last successful QueryData. It starts empty and is replaced only
        /// when the server reports success. If the server's list is null, RefreshDataGrid skips its
        /// work because of this value.
        /// </summary>
        private List<CzDiagnosisReportInfo> diagnosisReportData = new List<CzDiagnosisReportInfo>();

        /// <summary>
        /// Total number of reports across all pages as reported by the server, not the size of the
        /// cached page; it drives the paging math.
        /// </summary>
        private int rpTotal;

        /// <summary>
        /// Set together with TaskRate only when DoScreenCheck succeeds; a failed call leaves the
        /// previous values.
        /// </summary>
        public long CheckTaskId { set; get; }

        public int TaskRate { set; get; }

        private bool _initQuery;
        public bool InitGrid
        {
            get { return _initQuery; }
            set
            {
                _initQuery = value;
                OnPropertyChanged("InitGrid");
            }
        }

        #endregion 属性

        /// <summary>
        /// Default state: 10 rows per page, page 1 of 1, empty search text, and a date range of
        /// today to today.
        /// </summary>
        public CheckReportListVm()
        {
            ReportList = new ObservableCollection<CzCheckReportDto>();
            SearchText = string.Empty;

            InitGrid = true;
            PageSize = 10;
            CurrentIndex = 1;
            TotalIndex = 1;
            TurnPageNo = "1";

            FromDate = DateTime.Today;
            ToDate = FromDate;
        }

        /// <summary>
        /// Requests page pageNo with PageSize rows and returns the server's code cast to
        /// EErrorCode. Only a success code updates the cache, so after a failure RefreshDataGrid
        /// still shows the previous data. The caller must call RefreshDataGrid to see new rows.
        /// </summary>
        public EErrorCode QueryData(int pageNo = 1)
        {
            var param = new JalnoRoGetDiagnosisListParam();
            param.RowNums = PageSize;
            param.PageNo = pageNo;
            param.Search = new JalnoRoDiagnosisSearchParam();

            // Empty or null search text adds no search entry to the request.
            if (!string.IsNullOrEmpty(SearchText))
            {
                param.Search.SearchText.Add(new JalnoRoStatusSearchText()
                {
                    ItemValue = SearchText
                });
            }

            var task = MainHttpMethod.Instance.GetDiagnosisReportList(param);
            // Blocks until the HTTP call finishes. If the task faults, Wait throws an
            // AggregateException, which this method does not catch.
            task.Wait();
            var result = task.Result;
            var code = result.ErrorCode;
            if (code == (int)EErrorCode.ErrorSuccess)
            {
                rpTotal = result.ReturnData.TotalNum;
                diagnosisReportData = result.ReturnData.ReportList;
            }

            return (EErrorCode)code;
        }

        /// <summary>
        /// Rebuilds ReportList from the cache and recomputes the pager. It does no fetching, so
        /// call QueryData with the same pageNo first. A null cache leaves the grid and pager
        /// unchanged.
        /// </summary>
        public void RefreshDataGrid(int pageNo)
        {
            if (diagnosisReportData == null)
            {
                return;
            }

            int dTotal = rpTotal;
            // Rounds the page count up. For example, rpTotal 23 with PageSize 10 gives 2 + 1 = 3,
            // and rpTotal 20 gives exactly 2. PageSize must not be zero here.
            TotalIndex = dTotal / PageSize + (dTotal % PageSize != 0 ? 1 : 0);
            // With no reports, the pager still shows page 1 of 1 rather than 0.
            if (dTotal == 0)
            {
                TotalIndex = 1;
            }
            // Cleared before the range check, so an out-of-range page leaves the grid empty.
            ReportList.Clear();
            // The page is shown only if its first row offset lies inside the total. With rpTotal
            // 23 and PageSize 10, page 3 has offset 20 < 23 and is shown. Page 4 has offset 30,
            // which fails, so CurrentIndex snaps to 3 with no rows. With rpTotal 0, every page
            // fails and CurrentIndex becomes 1.
            if ((pageNo - 1) * PageSize < dTotal)
            {
                // Copies the whole cache without slicing, because the cache holds what the server
                // returned for the requested page.
                var currPageData = diagnosisReportData.Where(t => true).ToList();

                foreach (var item in currPageData)
                {
                    // ReportId is turned into text and Progress gets a percent sign, so a progress
                    // of 75 shows as "75%".
                    ReportList.Add(new CzCheckReportDto
                    {
                        ReportId = item.ReportId.ToString(),
                        ReportName = item.ReportName,
                        StartTime = item.StartTime,
                        FinishTime = item.FinishTime,
                        Progress = $"{item.Progress}%",
                        Operator = item.Operator,
                    });
                }

                CurrentIndex = pageNo;
            }
            else
            {
                CurrentIndex = TotalIndex;
            }
        }

        /// <summary>
        /// Reorders only the cached rows of the current page and rebuilds ReportList from them. It
        /// changes neither the cache order nor CurrentIndex or TotalIndex.
        /// </summary>
        public void SortDataGrid()
        {
            ReportList.Clear();

            List<CzDiagnosisReportInfo> newList = new List<CzDiagnosisReportInfo>();

            if (SortDir == (byte)ESortDirection.Ascending)
            {
                // GetProperty runs once per row, and the keys are compared as objects with the
                // default comparer. The named property's values must therefore be mutually
                // comparable, for example all strings or all DateTime values.
                newList = diagnosisReportData.OrderBy(t => typeof(CzDiagnosisReportInfo).GetProperty(SortField)?.GetValue(t)).ToList();
            }
            else
            {
                newList = diagnosisReportData.OrderByDescending(t => typeof(CzDiagnosisReportInfo).GetProperty(SortField)?.GetValue(t)).ToList();
            }

            foreach (var item in newList)
            {
                ReportList.Add(new CzCheckReportDto
                {
                    ReportId = item.ReportId.ToString(),
                    ReportName = item.ReportName,
                    StartTime = item.StartTime,
                    FinishTime = item.FinishTime,
                    Progress = $"{item.Progress}%",
                    Operator = item.Operator,
                });
            }
        }

        /// <summary>
        /// Asks the server to start a diagnosis, blocks until it answers, and on success stores the
        /// returned task id and progress for the caller to read.
        /// </summary>
        public EErrorCode DoScreenCheck()
        {
            var task = MainHttpMethod.Instance.DoSystemDiagnosis();
            task.Wait();
            var result = task.Result;
            var code = result.ErrorCode;
            if (code == (int)EErrorCode.ErrorSuccess)
            {
                CheckTaskId = result.ReturnData.TaskId;
                TaskRate = result.ReturnData.Progress;
            }

            return (EErrorCode)code;
        }

        //根据Id报告PDF文件
        public EErrorCode DownloadReport(string savePath, string reportId, bool isTest)
        {
            // Stays at success unless InitData fails or any step throws.
            var result = EErrorCode.ErrorSuccess;
            CheckReportVm checkItemVm = new CheckReportVm();
            try
            {
                // If loading the report detail fails, its code is returned before the PDF file is
                // opened. The finally block still runs on this return.
                result = checkItemVm.InitData(reportId, false);
                if (result != EErrorCode.ErrorSuccess)
                {
                    return result;
                }

                //iText文档
                iText.Kernel.Geom.PageSize pageSize = iText.Kernel.Geom.PageSize.A4;
                // The writer opens savePath for output, so a bad path or a locked file throws here
                // and the method returns ErrorFailed.
                PdfDocument pdfDoc = new PdfDocument(new PdfWriter(savePath));
                // The handler is called at the end of every page the document produces.
                pdfDoc.AddEventHandler(PdfDocumentEvent.END_PAGE, new PaginationEventHandler());

                Document doc = new Document(pdfDoc);

                // The font is loaded from Resource/Fonts under the application directory.
                // Identity-H encoding lets the font write any Unicode glyph it contains, including
                // CJK text. A missing font file throws and ends in ErrorFailed.
                string fontPath = Path.Combine(AppContext.BaseDirectory, "Resource", "Fonts", "AlibabaPuHuiTi-2-55-Regular.ttf");
                doc.SetFont(iText.Kernel.Font.PdfFontFactory.CreateFont(fontPath, "Identity-H"));
                doc.SetFontSize(12);
                pdfDoc.AddNewPage(pageSize);

                //标题
                Paragraph rpTitle = new Paragraph(ResourceHelper.GetString("Key_诊断报告")).SetFontSize(24).SetTextAlignment(TextAlignment.CENTER);
                doc.Add(rpTitle);

                //概要表格
                Table summaryTable = new Table(UnitValue.CreatePercentArray(new float[] { 35, 25, 25, 15 }));
                summaryTable.SetFontSize(10);
                summaryTable.SetMarginTop(10);
                summaryTable.SetWidth(UnitValue.CreatePercentValue(100));
                summaryTable.AddHeaderCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(ResourceHelper.GetString("Key_名称")).SetFontSize(12)));
                summaryTable.AddHeaderCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(ResourceHelper.GetString("Key_诊断开始时间")).SetFontSize(12)));
                summaryTable.AddHeaderCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(ResourceHelper.GetString("Key_诊断结束时间")).SetFontSize(12)));
                summaryTable.AddHeaderCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(ResourceHelper.GetString("Key_操作人")).SetFontSize(12)));

                summaryTable.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(checkItemVm.ReportName)));
                summaryTable.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(checkItemVm.StartTime)));
                summaryTable.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(checkItemVm.EndTime)));
                summaryTable.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(checkItemVm.Operator)));

                doc.Add(summaryTable);

                //概述
                Paragraph summaryPara = new Paragraph(ResourceHelper.GetString("Key_概述")).SetFontSize(16).SetPaddingLeft(10).SetMarginTop(10);
                doc.Add(summaryPara);
                // Three label/value pairs per row. The first row receives only two pairs before
                // StartNewRow, so its last two cells stay empty. The second row holds the module,
                // Hub and fan counts.
                Table summaryTable2 = new Table(UnitValue.CreatePercentArray(new float[] { 20, 13.3f, 20, 13.3f, 20, 13.4f }));
                summaryTable2.SetMarginTop(5);
                summaryTable2.SetWidth(UnitValue.CreatePercentValue(100));
                string resolution = checkItemVm.Resolution;
                int exceptionNum = checkItemVm.ExceptionCount;
                int hubNum = checkItemVm.HubCount;
                int tileNum = checkItemVm.TileCount;
                int fanNum = checkItemVm.FanCount;
                summaryTable2.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(ResourceHelper.GetString("Key_分辨率") + ResourceHelper.GetString("Key_Comma"))).SetBorder(Border.NO_BORDER));
                summaryTable2.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(resolution)).SetBorder(Border.NO_BORDER));
                summaryTable2.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(ResourceHelper.GetString("Key_异常数量") + ResourceHelper.GetString("Key_Comma"))).SetBorder(Border.NO_BORDER));
                summaryTable2.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(exceptionNum.ToString())).SetBorder(Border.NO_BORDER));
                summaryTable2.StartNewRow();
                summaryTable2.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(ResourceHelper.GetString("Key_模块数量") + ResourceHelper.GetString("Key_Comma"))).SetBorder(Border.NO_BORDER));
                summaryTable2.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(tileNum.ToString())).SetBorder(Border.NO_BORDER));
                summaryTable2.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(ResourceHelper.GetString("Key_Hub数量") + ResourceHelper.GetString("Key_Comma"))).SetBorder(Border.NO_BORDER));
                summaryTable2.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(hubNum.ToString())).SetBorder(Border.NO_BORDER));
                summaryTable2.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(ResourceHelper.GetString("Key_风扇数量") + ResourceHelper.GetString("Key_Comma"))).SetBorder(Border.NO_BORDER));
                summaryTable2.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(fanNum.ToString())).SetBorder(Border.NO_BORDER));
                doc.Add(summaryTable2);

                //详细表头
                Cell nameCell = new Cell(1, 2).SetPaddingLeft(5).Add(new Paragraph(ResourceHelper.GetString("Key_项")).SetFontSize(12));
                Cell dataCell = new Cell(1, 1).SetPaddingLeft(5).Add(new Paragraph(ResourceHelper.GetString("Key_状态数据")).SetFontSize(12));
                nameCell.SetBackgroundColor((iText.Kernel.Colors.ColorConstants.CYAN));
                dataCell.SetBackgroundColor((iText.Kernel.Colors.ColorConstants.CYAN));

                summaryPara = new Paragraph(ResourceHelper.GetString("Key_系统")).SetFontSize(16).SetPaddingLeft(10).SetMarginTop(10);
                doc.Add(summaryPara);
                summaryPara = new Paragraph(ResourceHelper.GetString("Key_IFO")).SetFontSize(14).SetPaddingLeft(20).SetMarginTop(10);
                doc.Add(summaryPara);
                //详细表格
                Table itemTable = new Table(UnitValue.CreatePercentArray(new float[] { 14, 44, 42 }));
                itemTable.SetFontSize(10);
                itemTable.SetMarginTop(5);
                itemTable.AddHeaderCell(nameCell);
                itemTable.AddHeaderCell(dataCell);
                itemTable.SetWidth(UnitValue.CreatePercentValue(100));
                // Fills the rows from the info list. The same pattern repeats for the status,
                // power, OLED, Hub, module and fan sections.
                MakePdfTableContent(itemTable, checkItemVm.InfoList);
                doc.Add(itemTable);
                summaryPara = new Paragraph(ResourceHelper.GetString("Key_状态")).SetFontSize(14).SetPaddingLeft(20).SetMarginTop(10);
                doc.Add(summaryPara);
                Table itemTable1 = new Table(UnitValue.CreatePercentArray(new float[] { 14, 44, 42 }));
                itemTable1.SetFontSize(10);
                itemTable1.SetMarginTop(5);
                itemTable1.AddHeaderCell(nameCell);
                itemTable1.AddHeaderCell(dataCell);
                itemTable1.SetWidth(UnitValue.CreatePercentValue(100));
                MakePdfTableContent(itemTable1, checkItemVm.StatusList);
                doc.Add(itemTable1);
                summaryPara = new Paragraph(ResourceHelper.GetString("Key_电源")).SetFontSize(14).SetPaddingLeft(20).SetMarginTop(10);
                doc.Add(summaryPara);
                Table itemTable2 = new Table(UnitValue.CreatePercentArray(new float[] { 14, 44, 42 }));
                itemTable2.SetFontSize(10);
                itemTable2.SetMarginTop(5);
                itemTable2.AddHeaderCell(nameCell);
                itemTable2.AddHeaderCell(dataCell);
                itemTable2.SetWidth(UnitValue.CreatePercentValue(100));
                MakePdfTableContent(itemTable2, checkItemVm.PowerList);
                doc.Add(itemTable2);
                summaryPara = new Paragraph(ResourceHelper.GetString("Key_OLED")).SetFontSize(14).SetPaddingLeft(20).SetMarginTop(10);
                doc.Add(summaryPara);
                Table itemTable3 = new Table(UnitValue.CreatePercentArray(new float[] { 14, 44, 42 }));
                itemTable3.SetFontSize(10);
                itemTable3.SetMarginTop(5);
                itemTable3.AddHeaderCell(nameCell);
                itemTable3.AddHeaderCell(dataCell);
                itemTable3.SetWidth(UnitValue.CreatePercentValue(100));
                MakePdfTableContent(itemTable3, checkItemVm.OledList);
                doc.Add(itemTable3);

                // A second top-level heading at size 16 with indent 10; the subsections under it
                // use size 14 with indent 20, matching the system section above.
                summaryPara = new Paragraph(ResourceHelper.GetString("Key_显示屏")).SetFontSize(16).SetPaddingLeft(10).SetMarginTop(10);
                doc.Add(summaryPara);
                //detail
                summaryPara = new Paragraph(ResourceHelper.GetString("Key_Hub")).SetFontSize(14).SetPaddingLeft(20).SetMarginTop(10);
                doc.Add(summaryPara);
                Table itemHubTable = new Table(UnitValue.CreatePercentArray(new float[] { 14, 44, 42 }));
                itemHubTable.SetFontSize(10);
                itemHubTable.SetMarginTop(5);
                itemHubTable.AddHeaderCell(nameCell);
                itemHubTable.AddHeaderCell(dataCell);
                itemHubTable.SetWidth(UnitValue.CreatePercentValue(100));
                MakePdfTableContent(itemHubTable, checkItemVm.HubList);
                doc.Add(itemHubTable);
                summaryPara = new Paragraph(ResourceHelper.GetString("Key_模块")).SetFontSize(14).SetPaddingLeft(20).SetMarginTop(10);
                doc.Add(summaryPara);
                Table itemModuleTable = new Table(UnitValue.CreatePercentArray(new float[] { 14, 44, 42 }));
                itemModuleTable.SetFontSize(10);
                itemModuleTable.SetMarginTop(5);
                itemModuleTable.AddHeaderCell(nameCell);
                itemModuleTable.AddHeaderCell(dataCell);
                itemModuleTable.SetWidth(UnitValue.CreatePercentValue(100));
                MakePdfTableContent(itemModuleTable, checkItemVm.ModuleList);
                doc.Add(itemModuleTable);
                summaryPara = new Paragraph(ResourceHelper.GetString("Key_风扇")).SetFontSize(14).SetPaddingLeft(20).SetMarginTop(10);
                doc.Add(summaryPara);
                Table itemFanTable = new Table(UnitValue.CreatePercentArray(new float[] { 14, 44, 42 }));
                itemFanTable.SetFontSize(10);
                itemFanTable.SetMarginTop(5);
                itemFanTable.AddHeaderCell(nameCell);
                itemFanTable.AddHeaderCell(dataCell);
                itemFanTable.SetWidth(UnitValue.CreatePercentValue(100));
                MakePdfTableContent(itemFanTable, checkItemVm.FanList);
                doc.Add(itemFanTable);

                //关闭文档
                doc.Close();
                pdfDoc.Close();
            }
            catch (Exception)
            {
                // Any exception in building or writing the PDF is reported only as ErrorFailed,
                // and the exception detail is dropped.
                result = EErrorCode.ErrorFailed;
            }
            finally
            {
                // Runs on every exit path, including the early return after a failed InitData.
                GC.Collect();
            }

            return result;
        }

        /// <summary>
        /// Deletes a report by id, blocking until the server answers, and returns the server's code
        /// unchanged.
        /// </summary>
        public EErrorCode DeleteReport(string reportId)
        {
            // The id text is converted with ConvertHelper.ToInt32, with 0 passed as the second
            // argument.
            var param = new JalnoRoGetSystemDiagnosisParam
            {
                ReportId = ConvertHelper.ToInt32(reportId, 0),
            };

            var task = MainHttpMethod.Instance.DeleteSystemDiagnosisReport(param);
            task.Wait();

            return task.Result;
        }

        /// <summary>
        /// Writes each item as one or more rows. An item with one name puts that name in a cell
        /// merged across the group and name columns, next to its value. An item with n names puts
        /// GroupName in a cell spanning n rows, followed by one name/value pair per row. For
        /// example, three names give the rows [group, n0, v0], [n1, v1] and [n2, v2]. DataValueList
        /// needs at least as many entries as DataNameList.
        /// </summary>
        private void MakePdfTableContent(Table pdfTable, ObservableCollection<CzCheckReportItemVm> dataList)
        {
            foreach (var item in dataList)
            {
                // Starts each item on a fresh row so the row spans of one item never shift the
                // next item's cells.
                pdfTable.StartNewRow();
                if (1 == item.DataNameList.Count)
                {
                    pdfTable.AddCell(new Cell(1, 2).SetPaddingLeft(5).Add(new Paragraph(item.DataNameList[0])));
                    pdfTable.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(item.DataValueList[0])));
                }
                else
                {
                    // With zero names, the item reaches this branch and indexing entry 0 throws,
                    // which DownloadReport turns into ErrorFailed.
                    int itemNum = item.DataNameList.Count;
                    pdfTable.AddCell(new Cell(itemNum, 1).SetPaddingLeft(5).Add(new Paragraph(item.GroupName)));
                    pdfTable.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(item.DataNameList[0])));
                    pdfTable.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(item.DataValueList[0])));
                    for (int i = 1; i < itemNum; i++)
                    {
                        pdfTable.StartNewRow();
                        pdfTable.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(item.DataNameList[i])));
                        pdfTable.AddCell(new Cell().SetPaddingLeft(5).Add(new Paragraph(item.DataValueList[i])));
                    }
                }
            }
        }
    }
}
