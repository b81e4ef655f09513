#pragma warning disable 1591

namespace zalbeNia.UserControls.Advanced {
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;
    using Panuon.WPF.UI;
    
    
    /// <summary>
    /// SystemSetting
    /// </summary>
    public class SystemSetting : zalbeNia.UserControls.MenuPageControl, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        private zalbeNia.ViewModel.Advance.SystemSettingVm _viewModel;
        
        internal Panuon.WPF.UI.FormGroup cloudFgHost;
        
        internal System.Windows.Controls.TextBox tbCmHost;
        
        internal Panuon.WPF.UI.FormGroup cloudFgPort;
        
        internal System.Windows.Controls.TextBox tbCmPort;
        
        internal System.Windows.Controls.PasswordBox tbCloudPwd;
        
        internal System.Windows.Controls.TextBox tbStaSid;
        
        internal Panuon.WPF.UI.FormGroup frmStaPwd;
        
        internal System.Windows.Controls.PasswordBox tbStaPwd;
        
        internal System.Windows.Controls.TextBox tbStaIp;
        
        internal System.Windows.Controls.TextBox tbStaGate;
        
        internal System.Windows.Controls.TextBox tbStaMask;
        
        internal System.Windows.Controls.TextBox tbStaDns;
        
        internal System.Windows.Controls.TextBox tbGsmApn;
        
        internal System.Windows.Controls.TextBox tbGsmNum;
        
        internal System.Windows.Controls.TextBox tbApSid;
        
        internal Panuon.WPF.UI.FormGroup frmApPwd;
        
        internal System.Windows.Controls.PasswordBox tbApPwd;
        
        internal System.Windows.Controls.ItemsControl lbNetwork;
        
        internal Panuon.WPF.UI.FormGroup npsFgMainHost;
        
        internal System.Windows.Controls.TextBox tbMainHost;
        
        internal Panuon.WPF.UI.FormGroup npsFgMainPort;
        
        internal System.Windows.Controls.TextBox tbMainPort;
        
        internal System.Windows.Controls.TextBox tbAssistBackHost;
        
        internal System.Windows.Controls.TextBox tbAssistBackPort;
        
        internal Panuon.WPF.UI.FormGroup npsFgCloudHost;
        
        internal System.Windows.Controls.TextBox tbCloudHost;
        
        internal Panuon.WPF.UI.FormGroup npsFgCloudPort;
        
        internal System.Windows.Controls.TextBox tbCloudPort;
        
        internal Panuon.WPF.UI.FormGroup mailFgHost;
        
        internal System.Windows.Controls.TextBox tbMailHost;
        
        internal Panuon.WPF.UI.FormGroup mailFgPort;
        
        internal System.Windows.Controls.TextBox tbMailPort;
        
        internal System.Windows.Controls.PasswordBox tbMailPwd;
        
        internal Panuon.WPF.UI.FormGroup mailFgSubject;
        
        internal System.Windows.Controls.TextBox tbMailSubject;
        
        internal Panuon.WPF.UI.FormGroup mailFgFrom;
        
        internal System.Windows.Controls.TextBox tbMailFrom;
        
        private bool _contentLoaded;
        
        /// <summary>
        /// SystemSetting
        /// </summary>
        public SystemSetting() {
            this.InitializeComponent();
            _viewModel = new zalbeNia.ViewModel.Advance.SystemSettingVm();
            this.DataContext = _viewModel;
        }
        
        /// <summary>
        /// 刷新数据
        /// </summary>
        public override jalnoRo.Common.EnumFiles.EErrorCode RefreshData() {
            jalnoRo.Common.EnumFiles.EErrorCode rst = jalnoRo.Common.EnumFiles.EErrorCode.C00000000;
            _viewModel.InitData(false);
            return rst;
        }

        private void BtnClick_EditMode(object sender, RoutedEventArgs e) {
            _viewModel.ChangeEdit();
        }

        private void BtnClick_ReadSetting(object sender, RoutedEventArgs e) {
            zalbeNia.Common.MsgBoxHelper.PendingBox(sender, new Action(() => _viewModel.FetchData()));
            tbCloudPwd.Password = _viewModel.CloudPwd;
            tbStaPwd.Password = _viewModel.WifiStaPwd;
            tbApPwd.Password = _viewModel.WifiApPwd;
            tbMailPwd.Password = _viewModel.MailPwd;
        }

        private void BtnClick_SendSystemSetting(object sender, RoutedEventArgs e) {
            jalnoRo.Common.EnumFiles.EErrorCode rst = jalnoRo.Common.EnumFiles.EErrorCode.C00000000;
            if (!FormDataCheck()) {
                rst = jalnoRo.Common.EnumFiles.EErrorCode.C00000006;
                return;
            }

            _viewModel.MailPwd = tbMailPwd.Password;
            _viewModel.CloudPwd = tbCloudPwd.Password;
            _viewModel.WifiApPwd = tbApPwd.Password;
            _viewModel.WifiStaPwd = tbStaPwd.Password;

            IPendingHandler pbBox = zalbeNia.Common.MsgBoxHelper.PendingBox(sender, jalnoRo.Common.EnumFiles.EPendingCode.EBePatient);
            Exception error = null;
            Task.Run(() => {
                try {
                    rst = _viewModel.SetSystemSetting();
                }
                catch (Exception ex) {
                    error = ex;
                }
                finally {
                    this.Dispatcher.Invoke(() => {
                        pbBox.Close();
                        pbBox = null;
                        if (error != null) {
                            zalbeNia.Common.MsgBoxHelper.WarningBox(sender, error.Message);
                            return;
                        }
                        if (rst != jalnoRo.Common.EnumFiles.EErrorCode.C00000000) {
                            System.Text.StringBuilder sbMsg = new System.Text.StringBuilder();
                            switch (_viewModel.SettingType) {
                                case 1:
                                    sbMsg.AppendFormat("{0}:{1}",
                                        zalbeNia.Common.ResourceHelper.GetString("Key_系统"),
                                        zalbeNia.Common.ResourceHelper.GetString($"EErrorCode_{rst}"))
                                        .AppendLine();
                                    break;
                                case 2:
                                    sbMsg.AppendFormat("{0}:{1}",
                                        zalbeNia.Common.ResourceHelper.GetString("Key_云平台设置"),
                                        zalbeNia.Common.ResourceHelper.GetString($"EErrorCode_{rst}"))
                                        .AppendLine();
                                    break;
                                case 3:
                                    sbMsg.AppendFormat("{0}:{1}",
                                        zalbeNia.Common.ResourceHelper.GetString("Key_控制器设置"),
                                        zalbeNia.Common.ResourceHelper.GetString($"EErrorCode_{rst}"))
                                        .AppendLine();
                                    break;
                                case 4:
                                    sbMsg.AppendFormat("{0}:{1}",
                                        zalbeNia.Common.ResourceHelper.GetString("Key_Nps设置"),
                                        zalbeNia.Common.ResourceHelper.GetString($"EErrorCode_{rst}"))
                                        .AppendLine();
                                    break;
                                case 5:
                                    sbMsg.AppendFormat("{0}:{1}",
                                        zalbeNia.Common.ResourceHelper.GetString("Key_GPS设置"),
                                        zalbeNia.Common.ResourceHelper.GetString($"EErrorCode_{rst}"))
                                        .AppendLine();
                                    break;
                                case 6:
                                    sbMsg.AppendFormat("{0}:{1}",
                                        zalbeNia.Common.ResourceHelper.GetString("Key_散热开关"),
                                        zalbeNia.Common.ResourceHelper.GetString($"EErrorCode_{rst}"))
                                        .AppendLine();
                                    break;
                                case 7:
                                    sbMsg.AppendFormat("{0}:{1}",
                                        zalbeNia.Common.ResourceHelper.GetString("Key_SMTP"),
                                        zalbeNia.Common.ResourceHelper.GetString($"EErrorCode_{rst}"))
                                        .AppendLine();
                                    break;
                            }
                            zalbeNia.Common.MsgBoxHelper.WarningBox(sender, sbMsg.ToString());
                            return;
                        }

                        _viewModel.InitData(true);
                        tbApPwd.Password = _viewModel.WifiApPwd;
                        tbCloudPwd.Password = _viewModel.CloudPwd;
                        tbStaPwd.Password = _viewModel.WifiStaPwd;
                        zalbeNia.Common.MsgBoxHelper.InfoBox(sender, jalnoRo.Common.EnumFiles.EMessageCode.M0006);

                    });
                }
            });
        }

        private void NumberHandle(object sender, KeyEventArgs e) {
            zalbeNia.Common.InputHelper.PositiveIntBoxKeyDown(sender, e);
        }

        private void BtnClick_ChangePwd(object sender, RoutedEventArgs e) {
            zalbeNia.PopWindow.ChangePwdWindow msgBoxWindow = new zalbeNia.PopWindow.ChangePwdWindow(false) {
                Owner = Window.GetWindow(this)
            };
            bool? isSure = msgBoxWindow.ShowDialog();
            if (isSure == true) {
                zalbeNia.ViewModel.ControlVM.ChangePwdVm vmCert = msgBoxWindow.DataContext as zalbeNia.ViewModel.ControlVM.ChangePwdVm;
                string newPwd = vmCert.NewPwd;
                jalnoRo.Common.EnumFiles.EErrorCode rst = jalnoRo.Common.EnumFiles.EErrorCode.C00000000;

                zalbeNia.Common.MsgBoxHelper.PendingBox(sender, new Action(() => {
                    rst = _viewModel.SetOLEDPwd(newPwd);
                }));
                if (rst != jalnoRo.Common.EnumFiles.EErrorCode.C00000000) {
                    zalbeNia.Common.MsgBoxHelper.WarningBox(sender, rst);
                    return;
                }
                zalbeNia.Common.MsgBoxHelper.InfoBox(sender, jalnoRo.Common.EnumFiles.EMessageCode.M0006);

            }
        }

        private void SelectTime_Changed(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            if (e.AddedItems.Count > 0) {
                zalbeNia.ViewModel.CmbBindingModel item = e.AddedItems[0] as zalbeNia.ViewModel.CmbBindingModel;
                if (item != null) {
                    _viewModel.NpsDuration = jalnoRo.Common.ConvertHelper.ToInt32(item.OptionValue, 0);
                }
            }
        }
              
        private bool FormDataCheck() {
            bool flag = false;
            if (_viewModel.SettingType == 2) {
                cloudFgHost.Message = cloudFgPort.Message = string.Empty;
                // 云端
                if (_viewModel.CloudEnable) {
                    tbCmHost.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
                    tbCmPort.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();

                    if (tbCmHost.GetValue(System.Windows.Controls.Validation.HasErrorProperty).Equals(System.Windows.Controls.Validation.HasErrorProperty.DefaultMetadata.DefaultValue) == false) {
                        flag = true;
                        cloudFgHost.Message = ((System.Collections.ObjectModel.ReadOnlyObservableCollection<ValidationError>)tbCmHost.GetValue(System.Windows.Controls.Validation.ErrorsProperty))[0]
                             .ErrorContent.ToString();
                    }
                    if (tbCmPort.GetValue(System.Windows.Controls.Validation.HasErrorProperty).Equals(System.Windows.Controls.Validation.HasErrorProperty.DefaultMetadata.DefaultValue) == false) {
                        flag = true;
                        cloudFgPort.Message = ((System.Collections.ObjectModel.ReadOnlyObservableCollection<ValidationError>)tbCmPort.GetValue(System.Windows.Controls.Validation.ErrorsProperty))[0]
                             .ErrorContent.ToString();
                    }
                }
                else {
                    Validation.ClearInvalid(tbCmHost.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                    Validation.ClearInvalid(tbCmPort.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));

                }
            }
            else if (_viewModel.SettingType == 3) {
                if (_viewModel.WifiStaEnable) {
                    if (!_viewModel.WifiStaAutoLink) {
                        tbStaSid.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
                        flag |= tbStaSid.GetValue(System.Windows.Controls.Validation.HasErrorProperty).Equals(System.Windows.Controls.Validation.HasErrorProperty.DefaultMetadata.DefaultValue) == false;
                    }
                    else {
                        
                        Validation.ClearInvalid(tbStaSid.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                        this.frmStaPwd.Message = string.Empty;
                        this.frmStaPwd.ValidateResult = Panuon.WPF.UI.ValidateResult.Default;
                    }
                   
                    if (_viewModel.WifiStaDhcpClose) {
                        tbStaIp.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
                        tbStaMask.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
                        tbStaDns.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
                        tbStaGate.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();

                        flag |= tbStaIp.GetValue(System.Windows.Controls.Validation.HasErrorProperty).Equals(System.Windows.Controls.Validation.HasErrorProperty.DefaultMetadata.DefaultValue) == false;
                        flag |= tbStaMask.GetValue(System.Windows.Controls.Validation.HasErrorProperty).Equals(System.Windows.Controls.Validation.HasErrorProperty.DefaultMetadata.DefaultValue) == false;
                        flag |= tbStaDns.GetValue(System.Windows.Controls.Validation.HasErrorProperty).Equals(System.Windows.Controls.Validation.HasErrorProperty.DefaultMetadata.DefaultValue) == false;
                        flag |= tbStaGate.GetValue(System.Windows.Controls.Validation.HasErrorProperty).Equals(System.Windows.Controls.Validation.HasErrorProperty.DefaultMetadata.DefaultValue) == false;
                    }
                    else {
                        Validation.ClearInvalid(tbStaIp.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                        Validation.ClearInvalid(tbStaMask.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                        Validation.ClearInvalid(tbStaDns.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                        Validation.ClearInvalid(tbStaGate.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                    }

                   
                }
                else {
                    Validation.ClearInvalid(tbStaSid.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                    Validation.ClearInvalid(tbStaIp.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                    Validation.ClearInvalid(tbStaMask.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                    Validation.ClearInvalid(tbStaDns.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                    this.frmStaPwd.Message = string.Empty;
                    this.frmStaPwd.ValidateResult = Panuon.WPF.UI.ValidateResult.Default;
                }
                if (_viewModel.WifiApEnable) {
                    tbApSid.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
                    flag |= tbApSid.GetValue(System.Windows.Controls.Validation.HasErrorProperty).Equals(System.Windows.Controls.Validation.HasErrorProperty.DefaultMetadata.DefaultValue) == false;
                }
                else {
                    Validation.ClearInvalid(tbApSid.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                }

                if (_viewModel.GsmEnable) {
                    tbGsmNum.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
                    flag |= tbGsmNum.GetValue(System.Windows.Controls.Validation.HasErrorProperty).Equals(System.Windows.Controls.Validation.HasErrorProperty.DefaultMetadata.DefaultValue) == false;
                }
                else {
                    Validation.ClearInvalid(tbGsmNum.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                }

                System.Collections.Generic.List<System.Windows.Controls.TextBox> chlidTexts = zalbeNia.Common.XamlElementHelper.GetChildObjects<System.Windows.Controls.TextBox>(this.lbNetwork);
                int index = 0;               
                foreach (var s in _viewModel.Networks) {
                    index = chlidTexts.FindIndex(index, (t) => t.Name == "tbNwIp");
                    if (index < 0) 
                        break;
                    
                    var t1 = chlidTexts[index];
                    index = chlidTexts.FindIndex(index, (t) => t.Name == "tbNwMask");
                    var t2 = chlidTexts[index];
                    
                    if (s.DhcpClose) {
                        t1.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
                        t2.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
                        flag |= t1.GetValue(System.Windows.Controls.Validation.HasErrorProperty).Equals(System.Windows.Controls.Validation.HasErrorProperty.DefaultMetadata.DefaultValue) == false;
                        flag |= t2.GetValue(System.Windows.Controls.Validation.HasErrorProperty).Equals(System.Windows.Controls.Validation.HasErrorProperty.DefaultMetadata.DefaultValue) == false;
                    }
                    else {
                        Validation.ClearInvalid(t1.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                        Validation.ClearInvalid(t2.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                    }
                }

            }
            else if (_viewModel.SettingType == 4) {
                npsFgMainHost.Message = npsFgMainPort.Message = string.Empty;
                npsFgCloudHost.Message = npsFgCloudPort.Message = string.Empty;
                if (_viewModel.NpsAssistEnable) {
                    tbMainHost.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
                    tbMainPort.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
                    bool b = tbMainHost.GetValue(System.Windows.Controls.Validation.HasErrorProperty).Equals(System.Windows.Controls.Validation.HasErrorProperty.DefaultMetadata.DefaultValue) == false;
                    flag |= b;
                    if (b) {
                        npsFgMainHost.Message = ((System.Collections.ObjectModel.ReadOnlyObservableCollection<ValidationError>)tbMainHost.GetValue(System.Windows.Controls.Validation.ErrorsProperty))[0]
                             .ErrorContent.ToString();
                    }
                    var p = tbMainPort.GetValue(System.Windows.Controls.Validation.HasErrorProperty).Equals(System.Windows.Controls.Validation.HasErrorProperty.DefaultMetadata.DefaultValue) == false;

                    flag |= p;
                    if (p) {
                        npsFgMainPort.Message = ((System.Collections.ObjectModel.ReadOnlyObservableCollection<ValidationError>)tbMainPort.GetValue(System.Windows.Controls.Validation.ErrorsProperty))[0]
                             .ErrorContent.ToString();
                    }
                }
                else {
                    Validation.ClearInvalid(tbMainHost.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                    Validation.ClearInvalid(tbMainPort.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                }
                if (_viewModel.NpsCloudEnable) {
                    tbCloudHost.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
                    tbCloudPort.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();

                    bool b = tbCloudHost.GetValue(System.Windows.Controls.Validation.HasErrorProperty).Equals(System.Windows.Controls.Validation.HasErrorProperty.DefaultMetadata.DefaultValue) == false;
                    flag |= b;
                    if (b) {
                        npsFgCloudHost.Message = ((System.Collections.ObjectModel.ReadOnlyObservableCollection<ValidationError>)tbCloudHost.GetValue(System.Windows.Controls.Validation.ErrorsProperty))[0]
                             .ErrorContent.ToString();
                    }
                    var p = tbCloudPort.GetValue(System.Windows.Controls.Validation.HasErrorProperty).Equals(System.Windows.Controls.Validation.HasErrorProperty.DefaultMetadata.DefaultValue) == false;

                    flag |= p;
                    if (p) {
                        npsFgCloudPort.Message = ((System.Collections.ObjectModel.ReadOnlyObservableCollection<ValidationError>)tbCloudPort.GetValue(System.Windows.Controls.Validation.ErrorsProperty))[0]
                             .ErrorContent.ToString();
                    }
                }
                else {
                    Validation.ClearInvalid(tbCloudHost.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                    Validation.ClearInvalid(tbCloudPort.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                }
            }
            else if (_viewModel.SettingType == 7) {
                mailFgFrom.Message = mailFgSubject.Message = string.Empty;
                mailFgHost.Message = mailFgPort.Message = string.Empty;

                Validation.ClearInvalid(tbMailHost.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                Validation.ClearInvalid(tbMailPort.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                Validation.ClearInvalid(tbMailFrom.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                Validation.ClearInvalid(tbMailSubject.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                if (_viewModel.EmailEnable) {
                    tbMailHost.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
                    tbMailPort.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
                    tbMailFrom.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
                    tbMailSubject.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();

                    var p = tbMailFrom.GetValue(System.Windows.Controls.Validation.HasErrorProperty).Equals(System.Windows.Controls.Validation.HasErrorProperty.DefaultMetadata.DefaultValue) == false;

                    flag |= p;
                    if (p) {
                        mailFgFrom.Message = ((System.Collections.ObjectModel.ReadOnlyObservableCollection<ValidationError>)tbMailFrom.GetValue(System.Windows.Controls.Validation.ErrorsProperty))[0]
                             .ErrorContent.ToString();
                    }
                    p = tbMailSubject.GetValue(System.Windows.Controls.Validation.HasErrorProperty).Equals(System.Windows.Controls.Validation.HasErrorProperty.DefaultMetadata.DefaultValue) == false;

                    flag |= p;
                    if (p) {
                        mailFgSubject.Message = ((System.Collections.ObjectModel.ReadOnlyObservableCollection<ValidationError>)tbMailSubject.GetValue(System.Windows.Controls.Validation.ErrorsProperty))[0]
                             .ErrorContent.ToString();
                    }
                    bool b = tbMailHost.GetValue(System.Windows.Controls.Validation.HasErrorProperty).Equals(System.Windows.Controls.Validation.HasErrorProperty.DefaultMetadata.DefaultValue) == false;
                    flag |= b;
                    if (b) {
                        mailFgHost.Message = ((System.Collections.ObjectModel.ReadOnlyObservableCollection<ValidationError>)tbMailHost.GetValue(System.Windows.Controls.Validation.ErrorsProperty))[0]
                             .ErrorContent.ToString();
                    }
                    p = tbMailPort.GetValue(System.Windows.Controls.Validation.HasErrorProperty).Equals(System.Windows.Controls.Validation.HasErrorProperty.DefaultMetadata.DefaultValue) == false;

                    flag |= p;
                    if (p) {
                        mailFgPort.Message = ((System.Collections.ObjectModel.ReadOnlyObservableCollection<ValidationError>)tbMailPort.GetValue(System.Windows.Controls.Validation.ErrorsProperty))[0]
                             .ErrorContent.ToString();
                    }
                }
            }
            return !flag;
        }


        private void SwithClick_Change(object sender, RoutedEventArgs e) {
            if (sender is Switch sw) {
                string tagValue = sw.Tag.ToString();
                switch (tagValue) {
                    case "1":
                        if (!_viewModel.CloudEnable) {
                            this.cloudFgHost.Message = this.cloudFgPort.Message = string.Empty;
                            Validation.ClearInvalid(tbCmHost.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                            Validation.ClearInvalid(tbCmPort.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                        }
                        break;
                    case "2":
                        if (!_viewModel.NpsAssistEnable) {
                            this.npsFgMainHost.Message = this.npsFgMainPort.Message = string.Empty;
                            Validation.ClearInvalid(tbMainHost.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                            Validation.ClearInvalid(tbMainPort.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                        }
                        break;
                    case "3":
                        if (!_viewModel.NpsCloudEnable) {
                            this.npsFgCloudHost.Message = this.npsFgCloudPort.Message = string.Empty;
                            Validation.ClearInvalid(tbCloudHost.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                            Validation.ClearInvalid(tbCloudPort.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                        }
                        break;
                    case "4":
                        if (!_viewModel.WifiStaEnable) {
                            Validation.ClearInvalid(tbStaSid.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                            Validation.ClearInvalid(tbStaIp.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                            Validation.ClearInvalid(tbStaMask.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                            Validation.ClearInvalid(tbStaDns.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                            Validation.ClearInvalid(tbStaGate.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                        }
                        break;
                    case "5":
                        if (!_viewModel.WifiStaDhcpClose) {
                            Validation.ClearInvalid(tbStaIp.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                            Validation.ClearInvalid(tbStaMask.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                            Validation.ClearInvalid(tbStaDns.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                        }
                        break;
                    case "6":
                        if (!_viewModel.WifiApEnable) {
                            Validation.ClearInvalid(tbApSid.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                        }
                        break;

                    case "7":
                        if (!_viewModel.GsmEnable) {
                            Validation.ClearInvalid(tbGsmNum.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                        }
                        break;

                }
            }
        }

        private void SwithClick_Change2(object sender, RoutedEventArgs e) {
            if (sender is Switch sw) {
                if (sw.IsChecked == true) {
                    var tfs = zalbeNia.Common.XamlElementHelper.GetChildObjects<TextBox>(
                        zalbeNia.Common.XamlElementHelper.GetParentObject<StackPanel>(sw));
                    var tf1 = tfs.FirstOrDefault((t) => t.Name == "tbNwIp");
                    if (tf1 != null) {
                        Validation.ClearInvalid(tf1.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                    }
                    var tf2 = tfs.FirstOrDefault((t) => t.Name == "tbNwMask");
                    if (tf2 != null) {
                        Validation.ClearInvalid(tf2.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                    }
                    var tf3 = tfs.FirstOrDefault((t) => t.Name == "tbNwGate");
                    if (tf3 != null) {
                        Validation.ClearInvalid(tf3.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                    }
                    var tf4 = tfs.FirstOrDefault((t) => t.Name == "tbNwDns");
                    if (tf4 != null) {
                        Validation.ClearInvalid(tf4.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                    }
                }
            }
        }
        private void PwdBox_Changed(object sender, RoutedEventArgs e) {
            if (sender is PasswordBox pbox) {
                string pwd = pbox.Password;
                bool flag = false;
                string msg = string.Empty;
                if (string.IsNullOrEmpty(pwd)) {
                    flag = true;
                    msg = zalbeNia.Common.ResourceHelper.GetString("Key_不能为空");
                }
                else if(pwd.Length < 8) {
                    flag = true;
                    msg = zalbeNia.Common.ResourceHelper.GetString("EErrorCode_PasswordInvalid");
                }
                if (pbox.Name == "tbStaPwd") {
                    if (!_viewModel.WifiStaEnable || (_viewModel.WifiStaEnable && _viewModel.WifiStaAutoLink)) {
                        flag = false;
                        msg = string.Empty;
                    }
                    this.frmStaPwd.Message = msg;
                    this.frmStaPwd.ValidateResult = flag ? Panuon.WPF.UI.ValidateResult.Error : Panuon.WPF.UI.ValidateResult.Default;
                }
                else if(pbox.Name == "tbApPwd") {
                    if (!_viewModel.WifiStaEnable) {
                        flag = false;
                    }
                    this.frmApPwd.Message = msg;
                    this.frmApPwd.ValidateResult = flag ? Panuon.WPF.UI.ValidateResult.Error : Panuon.WPF.UI.ValidateResult.Default;
                }

            }
        }
        private void BtnClick_RemoveMailTo(object sender, RoutedEventArgs e) {
            if (sender is Button btn) {
                if (btn.DataContext is zalbeNia.ViewModel.Dtos.CzEmailAddrItemDto itemDto) {
                    _viewModel.RemoveMailAddrItem(itemDto.Index, 1);
                }
            }
        }

        private void BtnClick_RemoveMailCopy(object sender, RoutedEventArgs e) {
            if (sender is Button btn) {
                if (btn.DataContext is zalbeNia.ViewModel.Dtos.CzEmailAddrItemDto itemDto) {
                    _viewModel.RemoveMailAddrItem(itemDto.Index, 2);
                }
            }
        }

        private void BtnClick_AddMailTo(object sender, RoutedEventArgs e) {
            _viewModel.NewMailAddrItem(1);
        }

        private void BtnClick_AddMailCopy(object sender, RoutedEventArgs e) {
            _viewModel.NewMailAddrItem(2);
        }

        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/zalbeNia;component/usercontrols/advanced/systemsetting.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\UserControls\Advanced\SystemSetting.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            
            #line 102 "..\..\..\..\..\UserControls\Advanced\SystemSetting.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.BtnClick_EditMode);
            
            #line default
            #line hidden
            break;
            case 2:
            
            #line 122 "..\..\..\..\..\UserControls\Advanced\SystemSetting.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.BtnClick_SendSystemSetting);
            
            #line default
            #line hidden
            break;
            case 3:
            
            #line 123 "..\..\..\..\..\UserControls\Advanced\SystemSetting.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.BtnClick_ReadSetting);
            
            #line default
            #line hidden
            break;
            case 4:
            
            #line 144 "..\..\..\..\..\UserControls\Advanced\SystemSetting.xaml"
            ((Panuon.WPF.UI.Switch)(target)).Click += new System.Windows.RoutedEventHandler(this.SwithClick_Change);
            
            #line default
            #line hidden
            break;
            case 5:
            this.cloudFgHost = ((Panuon.WPF.UI.FormGroup)(target));
            break;
            case 6:
            this.tbCmHost = ((System.Windows.Controls.TextBox)(target));
            break;
            case 7:
            this.cloudFgPort = ((Panuon.WPF.UI.FormGroup)(target));
            break;
            case 8:
            this.tbCmPort = ((System.Windows.Controls.TextBox)(target));
            
            #line 160 "..\..\..\..\..\UserControls\Advanced\SystemSetting.xaml"
            this.tbCmPort.KeyDown += new System.Windows.Input.KeyEventHandler(this.NumberHandle);
            
            #line default
            #line hidden
            break;
            case 9:
            this.tbCloudPwd = ((System.Windows.Controls.PasswordBox)(target));
            break;
            case 10:
            
            #line 165 "..\..\..\..\..\UserControls\Advanced\SystemSetting.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.BtnClick_ChangePwd);
            
            #line default
            #line hidden
            break;
            case 11:
            
            #line 178 "..\..\..\..\..\UserControls\Advanced\SystemSetting.xaml"
            ((Panuon.WPF.UI.Switch)(target)).Click += new System.Windows.RoutedEventHandler(this.SwithClick_Change);
            
            #line default
            #line hidden
            break;
            case 12:
            this.tbStaSid = ((System.Windows.Controls.TextBox)(target));
            break;
            case 13:
            this.frmStaPwd = ((Panuon.WPF.UI.FormGroup)(target));
            break;
            case 14:
            this.tbStaPwd = ((System.Windows.Controls.PasswordBox)(target));
            
            #line 211 "..\..\..\..\..\UserControls\Advanced\SystemSetting.xaml"
            this.tbStaPwd.PasswordChanged += new System.Windows.RoutedEventHandler(this.PwdBox_Changed);
            
            #line default
            #line hidden
            break;
            case 15:
            
            #line 222 "..\..\..\..\..\UserControls\Advanced\SystemSetting.xaml"
            ((Panuon.WPF.UI.Switch)(target)).Click += new System.Windows.RoutedEventHandler(this.SwithClick_Change);
            
            #line default
            #line hidden
            break;
            case 16:
            this.tbStaIp = ((System.Windows.Controls.TextBox)(target));
            break;
            case 17:
            this.tbStaGate = ((System.Windows.Controls.TextBox)(target));
            break;
            case 18:
            this.tbStaMask = ((System.Windows.Controls.TextBox)(target));
            break;
            case 19:
            this.tbStaDns = ((System.Windows.Controls.TextBox)(target));
            break;
            case 20:
            this.tbGsmApn = ((System.Windows.Controls.TextBox)(target));
            break;
            case 21:
            this.tbGsmNum = ((System.Windows.Controls.TextBox)(target));
            break;
            case 22:
            
            #line 262 "..\..\..\..\..\UserControls\Advanced\SystemSetting.xaml"
            ((Panuon.WPF.UI.Switch)(target)).Click += new System.Windows.RoutedEventHandler(this.SwithClick_Change);
            
            #line default
            #line hidden
            break;
            case 23:
            this.tbApSid = ((System.Windows.Controls.TextBox)(target));
            break;
            case 24:
            this.frmApPwd = ((Panuon.WPF.UI.FormGroup)(target));
            break;
            case 25:
            this.tbApPwd = ((System.Windows.Controls.PasswordBox)(target));
            
            #line 294 "..\..\..\..\..\UserControls\Advanced\SystemSetting.xaml"
            this.tbApPwd.PasswordChanged += new System.Windows.RoutedEventHandler(this.PwdBox_Changed);
            
            #line default
            #line hidden
            break;
            case 26:
            this.lbNetwork = ((System.Windows.Controls.ItemsControl)(target));
            break;
            case 28:
            
            #line 395 "..\..\..\..\..\UserControls\Advanced\SystemSetting.xaml"
            ((Panuon.WPF.UI.Switch)(target)).Click += new System.Windows.RoutedEventHandler(this.SwithClick_Change);
            
            #line default
            #line hidden
            break;
            case 29:
            this.npsFgMainHost = ((Panuon.WPF.UI.FormGroup)(target));
            break;
            case 30:
            this.tbMainHost = ((System.Windows.Controls.TextBox)(target));
            break;
            case 31:
            this.npsFgMainPort = ((Panuon.WPF.UI.FormGroup)(target));
            break;
            case 32:
            this.tbMainPort = ((System.Windows.Controls.TextBox)(target));
            
            #line 421 "..\..\..\..\..\UserControls\Advanced\SystemSetting.xaml"
            this.tbMainPort.KeyDown += new System.Windows.Input.KeyEventHandler(this.NumberHandle);
            
            #line default
            #line hidden
            break;
            case 33:
            this.tbAssistBackHost = ((System.Windows.Controls.TextBox)(target));
            break;
            case 34:
            this.tbAssistBackPort = ((System.Windows.Controls.TextBox)(target));
            
            #line 447 "..\..\..\..\..\UserControls\Advanced\SystemSetting.xaml"
            this.tbAssistBackPort.KeyDown += new System.Windows.Input.KeyEventHandler(this.NumberHandle);
            
            #line default
            #line hidden
            break;
            case 35:
            
            #line 462 "..\..\..\..\..\UserControls\Advanced\SystemSetting.xaml"
            ((System.Windows.Controls.ComboBox)(target)).KeyDown += new System.Windows.Input.KeyEventHandler(this.NumberHandle);
            
            #line default
            #line hidden
            
            #line 463 "..\..\..\..\..\UserControls\Advanced\SystemSetting.xaml"
            ((System.Windows.Controls.ComboBox)(target)).SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.SelectTime_Changed);
            
            #line default
            #line hidden
            break;
            case 36:
            
            #line 487 "..\..\..\..\..\UserControls\Advanced\SystemSetting.xaml"
            ((Panuon.WPF.UI.Switch)(target)).Click += new System.Windows.RoutedEventHandler(this.SwithClick_Change);
            
            #line default
            #line hidden
            break;
            case 37:
            this.npsFgCloudHost = ((Panuon.WPF.UI.FormGroup)(target));
            break;
            case 38:
            this.tbCloudHost = ((System.Windows.Controls.TextBox)(target));
            break;
            case 39:
            this.npsFgCloudPort = ((Panuon.WPF.UI.FormGroup)(target));
            break;
            case 40:
            this.tbCloudPort = ((System.Windows.Controls.TextBox)(target));
            
            #line 512 "..\..\..\..\..\UserControls\Advanced\SystemSetting.xaml"
            this.tbCloudPort.KeyDown += new System.Windows.Input.KeyEventHandler(this.NumberHandle);
            
            #line default
            #line hidden
            break;
            case 41:
            this.mailFgHost = ((Panuon.WPF.UI.FormGroup)(target));
            break;
            case 42:
            this.tbMailHost = ((System.Windows.Controls.TextBox)(target));
            break;
            case 43:
            this.mailFgPort = ((Panuon.WPF.UI.FormGroup)(target));
            break;
            case 44:
            this.tbMailPort = ((System.Windows.Controls.TextBox)(target));
            
            #line 538 "..\..\..\..\..\UserControls\Advanced\SystemSetting.xaml"
            this.tbMailPort.KeyDown += new System.Windows.Input.KeyEventHandler(this.NumberHandle);
            
            #line default
            #line hidden
            break;
            case 45:
            this.tbMailPwd = ((System.Windows.Controls.PasswordBox)(target));
            break;
            case 46:
            this.mailFgSubject = ((Panuon.WPF.UI.FormGroup)(target));
            break;
            case 47:
            this.tbMailSubject = ((System.Windows.Controls.TextBox)(target));
            break;
            case 48:
            this.mailFgFrom = ((Panuon.WPF.UI.FormGroup)(target));
            break;
            case 49:
            this.tbMailFrom = ((System.Windows.Controls.TextBox)(target));
            break;
            default:
            this._contentLoaded = true;
            break;
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 27:
            
            #line 420 "..\..\..\..\..\UserControls\Advanced\SystemSetting.xaml"
            ((Panuon.WPF.UI.Switch)(target)).Click += new System.Windows.RoutedEventHandler(this.SwithClick_Change2);
            
            #line default
            #line hidden
            break;
            case 50:
            
            #line 597 "..\..\..\..\..\UserControls\Advanced\SystemSetting.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.BtnClick_RemoveMailTo);
            
            #line default
            #line hidden
            break;
            case 51:
            
            #line 598 "..\..\..\..\..\UserControls\Advanced\SystemSetting.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.BtnClick_AddMailTo);
            
            #line default
            #line hidden
            break;
            case 52:
            
            #line 630 "..\..\..\..\..\UserControls\Advanced\SystemSetting.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.BtnClick_RemoveMailCopy);
            
            #line default
            #line hidden
            break;
            case 53:
            
            #line 631 "..\..\..\..\..\UserControls\Advanced\SystemSetting.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.BtnClick_AddMailCopy);
            
            #line default
            #line hidden
            break;
            }
        }
    }
}

#pragma warning restore 1591
