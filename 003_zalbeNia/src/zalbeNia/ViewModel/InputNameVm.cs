/*
 * Holds the captions of a small name-entry dialog and the text the user types, with the captions
 * chosen by the constructor's inputType.
 */
using zalbeNia.Common;

namespace zalbeNia.ViewModel
{
    public class InputNameVm : ViewModelBase
    {
        #region Pvt Property

        private string _mainTitle;
        private string _nameText;
        private string _nameContent;
        private bool _showSimple;

        #endregion Pvt Property


        #region UI Property

        public string Title
        {
            get { return _mainTitle; }
            set
            {
                _mainTitle = value;
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// 名称 文本
        /// </summary>
        public string NameText
        {
            get { return _nameText; }
            set
            {
                _nameText = value;
                OnPropertyChanged("NameText");
            }
        }

        /// <summary>
        /// 填写内容
        /// </summary>
        public string NameContent
        {
            get { return _nameContent; }
            set
            {
                _nameContent = value;
                OnPropertyChanged("NameContent");
            }
        }

        /// <summary>
        /// 简要模式下
        /// </summary>
        public bool ShowSimple
        {
            get { return _showSimple; }
            set
            {
                _showSimple = value;
                OnPropertyChanged("ShowSimple");
            }
        }

        #endregion UI Property


        #region Public Method
        /// <param name="inputType">1 -- 模板；2 -- 项目</param>
        public InputNameVm(int inputType)
        {
            // ShowSimple stays true for types 1 and 2 and for unknown types; only type 3, which
            // asks for a reason, turns it off.
            ShowSimple = true;
            switch (inputType)
            {
                case 1:
                    Title = ResourceHelper.GetString("Key_保存模板");
                    NameText = ResourceHelper.GetString("Key_名称");
                    break;
                case 2:
                    Title = ResourceHelper.GetString("Key_保存项目");
                    NameText = ResourceHelper.GetString("Key_名称");
                    break;
                case 3:
                    Title = ResourceHelper.GetString("Key_回应");
                    NameText = ResourceHelper.GetString("Key_请输入原因");
                    ShowSimple = false;
                    break;
                // Any other inputType leaves Title and NameText null.
                default:
                    break;
            }
            // Cleared last, so the dialog starts with an empty entry whatever the type.
            NameContent = string.Empty;
        }

        #endregion Public Method
    }
}
