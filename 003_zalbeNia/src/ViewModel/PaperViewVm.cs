/*
 * Loads the drawing list for this viewer from prjConfig.json in the current working directory and
 * exposes it, with the selected entry and page counters, as bindable properties. InitData runs
 * ReadPapers and then selects index 0, which after a successful read is the placeholder entry, not
 * a real drawing.
 */
using jalnoRo.Common;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using zalbeNia.Common;
using zalbeNia.ViewModel.Dtos;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;

namespace zalbeNia.ViewModel
{
    /// <summary>
    /// 图纸界面
    /// </summary>
    public class PaperViewVm : ViewModelBase
    {
		#region Get/Set
		private string _title;
		public string Title
		{
			get { return _title; }
			set 
			{
				_title = value;
				OnPropertyChanged("Title");
			}
		}

		private ObservableCollection<CzPaperInfoDto> _paperOptions;
		public ObservableCollection<CzPaperInfoDto> PaperList
		{
			get => _paperOptions;
			set 
			{
				_paperOptions = value;
				OnPropertyChanged("PaperList");
			}
		}

		private CzPaperInfoDto _selectItem;

		public CzPaperInfoDto SelectPaper
		{
			get => _selectItem;
			set
			{
				_selectItem = value;
				OnPropertyChanged("SelectPaper");
			}
		}

		private int _pageNo;
		public int PageNo
		{
			get => _pageNo;
			set 
			{ 
				_pageNo = value;
				OnPropertyChanged("PageNo");
			}
		}

		private int _totalPage;
		public int TotalPage
		{
			get => _totalPage;
			set 
			{ 
				_totalPage = value;
				OnPropertyChanged("TotalPage");
			}
		}
        #endregion

        public PaperViewVm()
        {
			PaperList = new ObservableCollection<CzPaperInfoDto>();
			Title=ResourceHelper.GetString("Key_查看图纸");
        }

		/// <summary>
		/// The constructor leaves PaperList empty and this call fills it. If reading fails while
		/// the list is still empty, SelectPaper is left as it was.
		/// </summary>
		public void InitData()
		{
            ReadPapers();

			if (PaperList.Any())
			{
				SelectPaper = PaperList[0];
			}
        }

		//读取图纸
		public void ReadPapers()
		{
            try
            {
				// The file is read and parsed before the list is cleared, so a missing or
				// malformed file leaves the previous entries in place. The empty catch below
				// swallows the error.
				CzProjectConfig prjConfig = SerializerHelper.DeserializeToObject<CzProjectConfig>(File.ReadAllText(Path.Combine(Directory.GetCurrentDirectory(), "prjConfig.json"), Encoding.UTF8));

                PaperList.Clear();
                PaperList.Add(new CzPaperInfoDto
                {
                    Name = ResourceHelper.GetString("Key_请选择文件"),
                    InstructFolder = string.Empty,
                    FilePath = string.Empty,
                    PdfFile = string.Empty
                });
                // Both page counters go back to 0 on every reload.
                PageNo = TotalPage = 0;
                foreach(CzPaperInfo paper in prjConfig.PaperList) 
				{
					// Only Name, FilePath and PdfFile are copied into a fresh CzPaperInfo before
					// it is wrapped, so other fields of the configured entry are not carried over.
					CzPaperInfoDto tempDto = new CzPaperInfoDto(new CzPaperInfo
					{
						Name = paper.Name,
						FilePath= paper.FilePath,
						PdfFile = paper.PdfFile,
					});
					PaperList.Add(tempDto);
				}
            }
            catch (Exception)
            {
            }
        }

    }
}
