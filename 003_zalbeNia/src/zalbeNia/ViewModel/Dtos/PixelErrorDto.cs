/*
 * Position and status code of one reported pixel or module error.
 */
namespace zalbeNia.ViewModel.Dtos
{
    /// <summary>
    /// 坏点/异常模块位置
    /// </summary>
    public class PixelErrorDto
    {
        public int PosX { get; set; }
        public int PosY { get; set; }
        public int ErrorStatus { get; set; }
    }
}
