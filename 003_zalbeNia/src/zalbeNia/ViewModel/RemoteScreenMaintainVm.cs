/*
 * Builds a checkable tree of screen groups and their online screens for one remote maintenance
 * action (upgrade, reboot or restore), and turns the screens the user checks into request DTOs.
 * The constructor sets the title, the file label and whether a file is picked, based on the
 * process type. It then calls InitScreenList, which fills ScreenList from
 * MagerScreenManage.Instance.RemoteScreenList and caches each online screen's DTO in scrInfoList.
 * SelectFile stores the chosen path. DoMaintain runs after the user has checked screens: it pairs
 * each checked leaf with its cached DTO to get the HTTP address and port, and reports missing
 * input through an error code.
 */
using jalnoRo.Common;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel;
using zalbeNia.Common;
using zalbeNia.ViewModel.ControlVM;
using zalbeNia.ViewModel.Dtos;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace zalbeNia.ViewModel
{
    public class RemoteScreenMaintainVm : NotifyPropertyBase
    {
        /// <summary>
        /// Tree roots are group nodes, and each group's Children are leaf nodes for its online
        /// screens; DoMaintain reads selections from this two-level shape only.
        /// </summary>
        private ObservableCollection<SignTreeItemVm> _screenList;

        public ObservableCollection<SignTreeItemVm> ScreenList
        {
            get { return _screenList; }
            set { _screenList = value; OnPropertyChanged("ScreenList"); }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set { _title = value; OnPropertyChanged("Title"); }
        }

        private string _fileDesc;

        public string FileDesc
        {
            get { return _fileDesc; }
            set { _fileDesc = value; OnPropertyChanged("FileDesc"); }
        }

        private string _filePath;

        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; OnPropertyChanged("FilePath"); }
        }

        /// <summary>
        /// True only for upgrade and restore, the two types that need a file; reboot and any other
        /// type leave it false.
        /// </summary>
        private bool _showFileDlg;

        public bool ShowFileDlg
        {
            get { return _showFileDlg; }
            set { _showFileDlg = value; OnPropertyChanged("ShowFileDlg"); }
        }

        /// <summary>
        /// Online screen DTOs collected by InitScreenList, keyed in practice by their ScreenId
        /// string, so DoMaintain can recover the HTTP address and port that the tree nodes do not
        /// carry.
        /// </summary>
        private List<jalnoRo.ScreenModel.Models.HttpUtilities.CmScreenStatusDto> scrInfoList;

        public jalnoRo.Common.EnumFiles.EProcessType OperType { get; set; }

        public RemoteScreenMaintainVm(jalnoRo.Common.EnumFiles.EProcessType maintainType)
        {
            ScreenList = new ObservableCollection<SignTreeItemVm>();
            Title = string.Empty;
            FileDesc = string.Empty;
            ShowFileDlg = false;
            scrInfoList = new List<jalnoRo.ScreenModel.Models.HttpUtilities.CmScreenStatusDto>();
            OperType = maintainType;
            // A process type not listed here keeps the empty title and description and no file
            // picker.
            switch(OperType)
            {
                case jalnoRo.Common.EnumFiles.EProcessType.ScreenUpgrade:
                    ShowFileDlg = true;
                    Title = zalbeNia.Common.ResourceHelper.GetString("Key_系统升级");
                    FileDesc = zalbeNia.Common.ResourceHelper.GetString("Key_升级包");
                    break;
                case jalnoRo.Common.EnumFiles.EProcessType.ScreenReboot:
                    ShowFileDlg = false;
                    Title = zalbeNia.Common.ResourceHelper.GetString("Key_系统重启");
                    break;
                case jalnoRo.Common.EnumFiles.EProcessType.ScreenRestore:
                    ShowFileDlg = true;
                    Title= zalbeNia.Common.ResourceHelper.GetString("Key_系统还原");
                    FileDesc = zalbeNia.Common.ResourceHelper.GetString("Key_备份文件");
                    break;
            }
            InitScreenList();
        }

        /// <summary>
        /// Adds to ScreenList and scrInfoList without clearing them; the constructor calls it once.
        /// A group is added even when all its screens are offline, and then it has no children.
        /// </summary>
        public void InitScreenList()
        {
            foreach (jalnoRo.ScreenModel.Models.HttpUtilities.CmGroupDeviceStatusDto group in MagerScreenManage.Instance.RemoteScreenList)
            {
                SignTreeItemVm groupNode = new SignTreeItemVm();
                groupNode.NodeName = group.GroupName;
                groupNode.Id = ConvertHelper.ToInt32(group.GroupId);
                groupNode.IsLeaf = false;
                groupNode.StatusStr = String.Empty;
                groupNode.IsChecked = false;
                // Group status starts at 1 and is replaced by its children's states, with error
                // taking priority over not-connected: children [NotConnect, HaveError, NotConnect]
                // leave the group at HaveError.
                int groupStatus = 1;
                foreach (jalnoRo.ScreenModel.Models.HttpUtilities.CmScreenStatusDto scr in group.ScreenList)
                {
                    // Offline screens are left out of both the tree and scrInfoList, so they can
                    // never be selected for maintenance.
                    if (scr.Status != (int)jalnoRo.Common.EnumFiles.EMyScreenType.OffLine)
                    {
                        scrInfoList.Add(scr);
                        SignTreeItemVm screenNode = new SignTreeItemVm();
                        screenNode.NodeName = scr.ScreenName;
                        screenNode.Id = ConvertHelper.ToInt32(scr.ScreenId);
                        screenNode.IsLeaf = true;
                        screenNode.IsChecked = false;
                        screenNode.Status = scr.Status;
                        // The status text comes from a resource key built from the numeric status;
                        // for example, status 2 looks up "ENUM_Status_2".
                        screenNode.StatusStr = zalbeNia.Common.ResourceHelper.GetString(string.Format("ENUM_Status_{0}",scr.Status));
                        groupNode.Children.Add(screenNode);
                        if (scr.Status == (int)EMyScreenType.ScreenHaveError)
                        {
                            groupStatus = scr.Status;
                        }
                        else if (scr.Status == (int)EMyScreenType.ScreenNotConnect)
                        {
                            if (groupStatus != (int)EMyScreenType.ScreenHaveError)
                            {
                                groupStatus = scr.Status;
                            }
                        }
                        else if (scr.Status == (int)EMyScreenType.OffLine)
                        {
                            if (groupStatus == (int)EMyScreenType.ScreenNormal)
                                groupStatus = scr.Status;
                        }                        
                    }
                }
                groupNode.Status = groupStatus;
                ScreenList.Add(groupNode);
            }
        }

        public void SelectFile(string filePath)
        {
            FilePath = filePath;
        }

        public EErrorCode DoMaintain(out List<ScreenMaintainReqDto> toDoList)
        {
            toDoList = new List<ScreenMaintainReqDto>();
            EErrorCode eRet = EErrorCode.Success;
            if (string.IsNullOrEmpty(FilePath) && OperType != EProcessType.ScreenReboot)
            {
                eRet = EErrorCode.DataGridNoItemSelectCode;
                return eRet;
            }
            foreach (SignTreeItemVm group in ScreenList)
            {
                foreach (SignTreeItemVm screenNode in group.Children)
                {
                    // IsChecked is nullable, and a null (indeterminate) state counts as unchecked.
                    if (screenNode.IsChecked.GetValueOrDefault())
                    {
                        // The int Id is formatted with "D" (7 becomes "7") to match the DTO's
                        // string ScreenId, so a ScreenId with padding or other formatting would
                        // not be found here.
                        jalnoRo.ScreenModel.Models.HttpUtilities.CmScreenStatusDto scrInfo = scrInfoList.FirstOrDefault(t => t.ScreenId == screenNode.Id.ToString("D")) as jalnoRo.ScreenModel.Models.HttpUtilities.CmScreenStatusDto;
                        ScreenMaintainReqDto reqDto = new ScreenMaintainReqDto()
                        {
                            ScreenId = screenNode.Id,
                            ScreenName = screenNode.NodeName,
                            HttpIp = scrInfo.HttpRequestIp,
                            HttpPort = scrInfo.HttpRequestPort,
                            OperType =OperType
                        };
                        // Every request carries FilePath, including reboot requests, where it may
                        // be empty.
                        reqDto.RequestParam = FilePath;
                        toDoList.Add(reqDto);
                    }
                }
            }
            if (toDoList.Count == 0)
            {
                eRet = EErrorCode.DataGridNoItemSelectCode;
                return eRet;
            }
            return eRet;
        }
    }
}
