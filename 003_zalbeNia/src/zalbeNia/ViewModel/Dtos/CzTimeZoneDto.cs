/*
 * Plain description of one time zone: display text, an hour value, a key and a numeric offset.
 */
namespace zalbeNia.ViewModel.Dtos
{
    public class CzTimeZoneDto
    {
        public string DisplayName { get; set; }
        public int ZoneHour { get; set; }
        public string ZoneKey { get; set; }
        public long Offset { get; set; }
    }
}
