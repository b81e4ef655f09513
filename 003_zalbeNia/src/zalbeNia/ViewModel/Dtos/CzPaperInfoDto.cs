/*
 * Flat copy of a CzPaperInfo for selection lists, with Instructions carried as InstructFolder; the
 * parameterless constructor leaves every property null.
 */
using jalnoRo.ScreenModel.Models;

namespace zalbeNia.ViewModel.Dtos
{
    /// <summary>
    /// 图纸/安装说明选项
    /// </summary>
    public class CzPaperInfoDto
    {
        public CzPaperInfoDto()
        {
        }

        /// <summary>
        /// Copies four fields once; info must not be null, and later changes to it are not
        /// reflected.
        /// </summary>
        public CzPaperInfoDto(CzPaperInfo info)
        {
            Name = info.Name;
            FilePath = info.FilePath;
            PdfFile = info.PdfFile;
            InstructFolder = info.Instructions;
        }

        public string Name { get; set; }
        public string FilePath { get; set; }
        public string PdfFile { get; set; }
        /// <summary>
        /// 安装说明图片目录
        /// </summary>
        public string InstructFolder { get; set; }
    }
}
