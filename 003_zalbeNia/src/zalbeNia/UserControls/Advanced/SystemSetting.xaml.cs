/*
 * Code-behind for a system settings page whose fields are bound to a SystemSettingVm. It reads the
 * settings through the view model, checks only the section chosen by SettingType, copies the
 * PasswordBox contents into the view model, and sends them on a worker thread. Checking works by
 * forcing each binding to push its value so its validation rules run, then reading
 * Validation.HasError; fields whose feature switch is off have their errors cleared so they cannot
 * block sending. Results are handled back on the UI thread: a failure becomes a warning labelled
 * with its section, and a success reloads the data. The switch and password handlers keep the
 * inline error markers in step as the user edits.
 */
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
    public partial class SystemSetting : zalbeNia.UserControls.MenuPageControl {
        /// <summary>
        /// The one view model for this page; every handler reads and writes settings through it,
        /// and it is also the DataContext of the bindings.
        /// </summary>
        private zalbeNia.ViewModel.Advance.SystemSettingVm _viewModel;
        
        /// <summary>
        /// SystemSetting
        /// </summary>
        public SystemSetting() {
            // InitializeComponent comes first so the named controls exist before the DataContext
            // is set and the bindings resolve.
            this.InitializeComponent();
            _viewModel = new zalbeNia.ViewModel.Advance.SystemSettingVm();
            this.DataContext = _viewModel;
        }
        
        /// <summary>
        /// 刷新数据
        /// </summary>
        public override jalnoRo.Common.EnumFiles.EErrorCode RefreshData() {
            // Always returns C00000000; a reload problem is not reported through this value.
            jalnoRo.Common.EnumFiles.EErrorCode rst = jalnoRo.Common.EnumFiles.EErrorCode.C00000000;
            // InitData gets false here and true after a successful send.
            _viewModel.InitData(false);
            return rst;
        }

        private void BtnClick_EditMode(object sender, RoutedEventArgs e) {
            _viewModel.ChangeEdit();
        }

        private void BtnClick_ReadSetting(object sender, RoutedEventArgs e) {
            // FetchData runs behind a pending box; the password boxes are filled by hand
            // afterwards.
            zalbeNia.Common.MsgBoxHelper.PendingBox(sender, new Action(() => _viewModel.FetchData()));
            // PasswordBox.Password is not a dependency property and cannot be data-bound, so the
            // four passwords are copied from the view model by hand.
            tbCloudPwd.Password = _viewModel.CloudPwd;
            tbStaPwd.Password = _viewModel.WifiStaPwd;
            tbApPwd.Password = _viewModel.WifiApPwd;
            tbMailPwd.Password = _viewModel.MailPwd;
        }

        private void BtnClick_SendSystemSetting(object sender, RoutedEventArgs e) {
            jalnoRo.Common.EnumFiles.EErrorCode rst = jalnoRo.Common.EnumFiles.EErrorCode.C00000000;
            // A failed check returns at once; the inline error messages that FormDataCheck set are
            // the only feedback shown.
            if (!FormDataCheck()) {
                rst = jalnoRo.Common.EnumFiles.EErrorCode.C00000006;
                return;
            }

            // Passwords are copied into the view model before the background send, because
            // PasswordBox is a UI object that must be read on the UI thread.
            _viewModel.MailPwd = tbMailPwd.Password;
            _viewModel.CloudPwd = tbCloudPwd.Password;
            _viewModel.WifiApPwd = tbApPwd.Password;
            _viewModel.WifiStaPwd = tbStaPwd.Password;

            // The pending box stays open until the worker's finally block closes it on the UI
            // thread.
            IPendingHandler pbBox = zalbeNia.Common.MsgBoxHelper.PendingBox(sender, jalnoRo.Common.EnumFiles.EPendingCode.EBePatient);
            Exception error = null;
            // SetSystemSetting runs on a thread-pool thread so the UI stays responsive; rst and
            // error are captured by the closures and read later by the dispatcher callback.
            Task.Run(() => {
                try {
                    rst = _viewModel.SetSystemSetting();
                }
                catch (Exception ex) {
                    // The exception is kept and not rethrown, so it is shown as a warning and is
                    // not lost on the worker thread.
                    error = ex;
                }
                finally {
                    // Dispatcher.Invoke is needed because the pending box and the password boxes
                    // may only be touched on the UI thread.
                    this.Dispatcher.Invoke(() => {
                        pbBox.Close();
                        pbBox = null;
                        // An exception takes priority: its message is shown and the result code is
                        // not looked at.
                        if (error != null) {
                            zalbeNia.Common.MsgBoxHelper.WarningBox(sender, error.Message);
                            return;
                        }
                        if (rst != jalnoRo.Common.EnumFiles.EErrorCode.C00000000) {
                            System.Text.StringBuilder sbMsg = new System.Text.StringBuilder();
                            // SettingType selects the section label put in front of the localized
                            // error text; for example type 4 with rst X shows
                            // "<Key_Nps设置>:<EErrorCode_X>". A type outside 1 to 7 adds no line, so
                            // an empty warning is shown.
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

                        // On success the settings are reloaded with InitData(true), and the
                        // reloaded AP, cloud and station passwords are put back into their boxes
                        // before the confirmation message appears.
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
            // Key filtering is left to InputHelper.PositiveIntBoxKeyDown, which the numeric text
            // boxes share.
            zalbeNia.Common.InputHelper.PositiveIntBoxKeyDown(sender, e);
        }

        private void BtnClick_ChangePwd(object sender, RoutedEventArgs e) {
            // The window is owned by this page's window so the dialog stays above it; the
            // constructor argument is false.
            zalbeNia.PopWindow.ChangePwdWindow msgBoxWindow = new zalbeNia.PopWindow.ChangePwdWindow(false) {
                Owner = Window.GetWindow(this)
            };
            bool? isSure = msgBoxWindow.ShowDialog();
            // ShowDialog returns a nullable bool, so only an explicit true counts as confirmed;
            // cancelling or closing changes nothing.
            if (isSure == true) {
                // The new password is read from the dialog's ChangePwdVm DataContext after it has
                // closed.
                zalbeNia.ViewModel.ControlVM.ChangePwdVm vmCert = msgBoxWindow.DataContext as zalbeNia.ViewModel.ControlVM.ChangePwdVm;
                string newPwd = vmCert.NewPwd;
                jalnoRo.Common.EnumFiles.EErrorCode rst = jalnoRo.Common.EnumFiles.EErrorCode.C00000000;

                zalbeNia.Common.MsgBoxHelper.PendingBox(sender, new Action(() => {
                    rst = _viewModel.SetOLEDPwd(newPwd);
                }));
                // rst is read right after PendingBox returns; if it is not C00000000, the code
                // itself is passed to WarningBox.
                if (rst != jalnoRo.Common.EnumFiles.EErrorCode.C00000000) {
                    zalbeNia.Common.MsgBoxHelper.WarningBox(sender, rst);
                    return;
                }
                zalbeNia.Common.MsgBoxHelper.InfoBox(sender, jalnoRo.Common.EnumFiles.EMessageCode.M0006);

            }
        }

        private void SelectTime_Changed(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            // Only the first newly selected item counts; clearing the selection leaves AddedItems
            // empty and NpsDuration unchanged.
            if (e.AddedItems.Count > 0) {
                zalbeNia.ViewModel.CmbBindingModel item = e.AddedItems[0] as zalbeNia.ViewModel.CmbBindingModel;
                if (item != null) {
                    // OptionValue is parsed with a fallback of 0, so a non-numeric value sets
                    // NpsDuration to 0.
                    _viewModel.NpsDuration = jalnoRo.Common.ConvertHelper.ToInt32(item.OptionValue, 0);
                }
            }
        }
              
        /// <summary>
        /// Returns true when the current section has no validation errors. flag collects any error
        /// found, and each enabled field first has UpdateSource called so its binding validation
        /// runs against the current text. SettingType 2 covers cloud, 3 network and Wi-Fi, 4 Nps
        /// and 7 mail; any other type is not checked and passes.
        /// </summary>
        private bool FormDataCheck() {
            bool flag = false;
            if (_viewModel.SettingType == 2) {
                // Earlier inline messages are blanked first so that only errors from this pass
                // stay visible.
                cloudFgHost.Message = cloudFgPort.Message = string.Empty;
                // 云端
                if (_viewModel.CloudEnable) {
                    tbCmHost.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
                    tbCmPort.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();

                    // HasError's default value is false, so "not equal to the default" means the
                    // field has at least one error, and Errors[0] then holds the first message.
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
                    // While cloud is off, errors on its fields are cleared so stale markers do not
                    // stay on disabled inputs.
                    Validation.ClearInvalid(tbCmHost.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                    Validation.ClearInvalid(tbCmPort.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));

                }
            }
            else if (_viewModel.SettingType == 3) {
                if (_viewModel.WifiStaEnable) {
                    // The SSID is checked only when station mode is on and auto link is off; with
                    // auto link on, its error and the station password frame are reset.
                    if (!_viewModel.WifiStaAutoLink) {
                        tbStaSid.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
                        flag |= tbStaSid.GetValue(System.Windows.Controls.Validation.HasErrorProperty).Equals(System.Windows.Controls.Validation.HasErrorProperty.DefaultMetadata.DefaultValue) == false;
                    }
                    else {
                        
                        Validation.ClearInvalid(tbStaSid.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                        this.frmStaPwd.Message = string.Empty;
                        this.frmStaPwd.ValidateResult = Panuon.WPF.UI.ValidateResult.Default;
                    }
                   
                    // Static addressing (DHCP closed) requires IP, mask, DNS and gateway to be
                    // valid; with DHCP on their errors are cleared.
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
                    // With station mode off, its field errors and password frame are reset, so a
                    // disabled section never blocks the send.
                    Validation.ClearInvalid(tbStaSid.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                    Validation.ClearInvalid(tbStaIp.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                    Validation.ClearInvalid(tbStaMask.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                    Validation.ClearInvalid(tbStaDns.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                    this.frmStaPwd.Message = string.Empty;
                    this.frmStaPwd.ValidateResult = Panuon.WPF.UI.ValidateResult.Default;
                }
                // The AP SSID and the GSM number are each checked only while their switch is on.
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

                // The network rows are templated, so their text boxes have no fixed names in this
                // class and are found by walking lbNetwork's visual children in order.
                System.Collections.Generic.List<System.Windows.Controls.TextBox> chlidTexts = zalbeNia.Common.XamlElementHelper.GetChildObjects<System.Windows.Controls.TextBox>(this.lbNetwork);
                int index = 0;               
                foreach (var s in _viewModel.Networks) {
                    // Each network is paired with the next tbNwIp and tbNwMask in visual order;
                    // for example with children [Ip0, Mask0, Gate0, Ip1, Mask1], the first pass
                    // finds 0 and 1, and the second searches from 1 and finds 3 and 4. This relies
                    // on the children following the same order as Networks.
                    index = chlidTexts.FindIndex(index, (t) => t.Name == "tbNwIp");
                    if (index < 0) 
                        break;
                    
                    var t1 = chlidTexts[index];
                    index = chlidTexts.FindIndex(index, (t) => t.Name == "tbNwMask");
                    var t2 = chlidTexts[index];
                    
                    // A row is checked only when its DHCP is closed; otherwise its IP and mask
                    // errors are cleared.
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
                // The Nps main and cloud sections are handled separately, each checked only when
                // its own switch is on, with each field's first error shown in its form-group
                // message.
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
                    // Host and port are both evaluated, so both messages can appear after a single
                    // click.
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

                // Mail errors are cleared before re-checking, so when mail is off the section
                // always passes, and when it is on only the errors from this pass remain.
                Validation.ClearInvalid(tbMailHost.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                Validation.ClearInvalid(tbMailPort.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                Validation.ClearInvalid(tbMailFrom.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                Validation.ClearInvalid(tbMailSubject.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty));
                if (_viewModel.EmailEnable) {
                    tbMailHost.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
                    tbMailPort.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
                    tbMailFrom.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
                    tbMailSubject.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();

                    // From and subject are checked before host and port; all four are evaluated
                    // and each one sets its own message.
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
            // flag is true when any error was found, so it is inverted to return true for valid
            // input.
            return !flag;
        }


        private void SwithClick_Change(object sender, RoutedEventArgs e) {
            if (sender is Panuon.WPF.UI.Switch sw) {
                // Each switch's Tag, "1" to "7", identifies the section it controls: cloud, Nps
                // main, Nps cloud, Wi-Fi station, station DHCP, AP and GSM. An unknown tag does
                // nothing.
                string tagValue = sw.Tag.ToString();
                switch (tagValue) {
                    case "1":
                        // Errors are cleared only when the switch turns a feature off; turning it
                        // on leaves checking to FormDataCheck at send time.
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
                        // When DHCP is turned back on, the static IP, mask and DNS fields no
                        // longer apply, so their errors are cleared.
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

        /// <summary>
        /// Handles the switch inside a templated network row; the row's fields are found through
        /// the parent StackPanel, since they have no names on the page.
        /// </summary>
        private void SwithClick_Change2(object sender, RoutedEventArgs e) {
            if (sender is Panuon.WPF.UI.Switch sw) {
                // Errors are cleared only when the switch becomes checked; unchecking leaves them
                // for FormDataCheck.
                if (sw.IsChecked == true) {
                    var tfs = zalbeNia.Common.XamlElementHelper.GetChildObjects<TextBox>(
                        zalbeNia.Common.XamlElementHelper.GetParentObject<StackPanel>(sw));
                    // Each field is looked up with FirstOrDefault and skipped if it is missing, so
                    // a row without one of these boxes does not fail.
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
        /// <summary>
        /// Validates a password as it is typed: empty shows "cannot be empty", and fewer than 8
        /// characters shows the invalid-password text; for example "abc" has length 3 and is
        /// flagged. Only tbStaPwd and tbApPwd update a frame; other boxes are ignored.
        /// </summary>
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
                    // The station password is not required when station mode is off or auto link
                    // is on, so both the error and its message are cleared.
                    if (!_viewModel.WifiStaEnable || (_viewModel.WifiStaEnable && _viewModel.WifiStaAutoLink)) {
                        flag = false;
                        msg = string.Empty;
                    }
                    this.frmStaPwd.Message = msg;
                    this.frmStaPwd.ValidateResult = flag ? Panuon.WPF.UI.ValidateResult.Error : Panuon.WPF.UI.ValidateResult.Default;
                }
                else if(pbox.Name == "tbApPwd") {
                    // For the AP box only flag is reset here, while the message computed above is
                    // still written to frmApPwd.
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
                    // Index identifies the entry, and the second argument picks the list: 1 for
                    // recipients, 2 for copies.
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
            // Appends an empty recipient entry; NewMailAddrItem(2) below does the same for the
            // copy list.
            _viewModel.NewMailAddrItem(1);
        }

        private void BtnClick_AddMailCopy(object sender, RoutedEventArgs e) {
            _viewModel.NewMailAddrItem(2);
        }
    }
}

#pragma warning restore 1591
