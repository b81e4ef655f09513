/*
 * One combo-box option: the text shown, the value it carries and whether it is chosen.
 */
namespace zalbeNia.ViewModel.Dtos
{
    public class CmbBindingDto
    {
        public string DisplayName { get; set; }
        public object OptionValue { get; set; }
        public bool IsChosed { get; set; }

        public CmbBindingDto()
        {

        }
    }
}
