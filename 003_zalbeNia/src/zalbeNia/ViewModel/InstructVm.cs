/*
 * Loads the list of papers from prjConfig.json and, for the selected paper, finds the instruction
 * images to show step by step. InitData fills PaperList and selects the first paper.
 * GetSelectInstructions then lists the images for SelectPaper and records their count in
 * pageCount. StepText depends on both pageCount and ImgIndex, so it is re-announced whenever
 * either one changes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using jalnoRo.Common;
using jalnoRo.ScreenModel.Models;
using zalbeNia.Common;
using zalbeNia.ViewModel.Dtos;

namespace zalbeNia.ViewModel
{
    /// <summary>
    /// 操作指引显示控制
    /// </summary>
    public class InstructVm : ViewModelBase
    {
        #region Private Field

        /// <summary>
        /// 页码总数
        /// </summary>
        private int pageCount;

        #endregion Private Field


        
        #region UI Property
        private ObservableCollection<CzPaperInfoDto> _paperOptions;
        private CzPaperInfoDto _selectItem;
        public ObservableCollection<CzPaperInfoDto> PaperList
        {
            get { return _paperOptions; }
            set
            {
                _paperOptions = value;
                OnPropertyChanged("PaperList");
            }
        }
        public CzPaperInfoDto SelectPaper
        {
            get { return _selectItem; }
            set
            {
                _selectItem = value;
                OnPropertyChanged("SelectPaper");
            }
        }

        private int _imgIndex;
        public int ImgIndex
        {
            get { return _imgIndex; }
            set
            {
                _imgIndex = value;
                OnPropertyChanged("ImgIndex");
                // StepText is derived from ImgIndex, so its bindings have to be told to refresh as
                // well.
                OnPropertyChanged("StepText");
            }
        }

        public string StepText
        {
            get { 
                if(pageCount <= 0)
                {
                    return string.Empty;
                }
                // ImgIndex is zero-based, so index 0 shows "Step 1".
                return "Step " + (_imgIndex + 1).ToString();
            }
        }


        #endregion UI Property

        #region Public Method
        public InstructVm()
        {
            this.PaperList = new ObservableCollection<CzPaperInfoDto>();
            pageCount = 0;
        }

        public void InitData()
        {
            try
            {
                // The file is read from the process's current directory. Any failure while
                // reading, parsing or copying is caught and ignored, so the list keeps its old
                // contents if the failure comes before Clear, and may be empty or only partly
                // filled if it comes after.
                string jsonPanel = File.ReadAllText( Path.Combine(Directory.GetCurrentDirectory(), "prjConfig.json"), Encoding.UTF8);
                CzProjectConfig _panelSet = SerializerHelper.DeserializeToObject<CzProjectConfig>(jsonPanel);

                PaperList.Clear();
                foreach (CzPaperInfo instruction in _panelSet.PaperList)
                {
                    // Each entry is copied into a new CzPaperInfo rather than wrapping the
                    // deserialized object.
                    CzPaperInfoDto info = new CzPaperInfoDto(new CzPaperInfo
                    {
                        Name = instruction.Name,
                        FilePath = instruction.FilePath,
                        Instructions = instruction.Instructions
                    });
                    PaperList.Add(info);
                }
                if(PaperList.Any())
                {
                    SelectPaper = PaperList[0];
                }

            }
            catch (System.Exception )
            {
            }
        }

        /// <summary>
        /// 获取 当前纸张说明 数据
        /// </summary>
        public List<string> GetSelectInstructions()
        {
            // pageCount is reset first, so with no selected paper or a missing folder the count is
            // zero and StepText becomes empty.
            List<string> instructinList = new List<string>();
            pageCount = 0;
            if (SelectPaper != null)
            {
                // Images are looked up under MagerFiles, then the paper's FilePath, then its
                // InstructFolder, all below the current directory.
                string instructFolder = Path.Combine(Directory.GetCurrentDirectory(), "MagerFiles", SelectPaper.FilePath, SelectPaper.InstructFolder);
                if (Directory.Exists(instructFolder))
                {
                    DirectoryInfo folder = new DirectoryInfo(instructFolder);
                    foreach (FileInfo file in folder.GetFiles("*.*"))
                    {
                        // The extension test is case-sensitive, so a file ending in .JPG is not
                        // listed; files come in the order GetFiles returns them.
                        if (file.Extension == ".jpg" || file.Extension == ".png" || file.Extension == ".bmp" || file.Extension == ".jpeg")
                        {
                            instructinList.Add(file.FullName);
                        }
                    }
                    pageCount = instructinList.Count;
                }
            }
            // pageCount is a plain field, so StepText is re-announced by hand after it changes.
            OnPropertyChanged("StepText");
            return instructinList;
        }
        #endregion Public Method
    }
}
