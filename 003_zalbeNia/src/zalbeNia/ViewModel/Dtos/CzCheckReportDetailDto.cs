/*
 * One name and value line of a check report; its auto-properties raise no change notices.
 */
namespace zalbeNia.ViewModel.Dtos
{
    public class CzCheckReportDetailDto:NotifyPropertyBase
    {
        public string ItemName
        {
            get; set;
        }

        public string ItemData {
            get; set;
        }
    }
}
