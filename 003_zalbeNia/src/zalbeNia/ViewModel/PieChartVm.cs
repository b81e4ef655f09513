/*
 * Builds the device-status pie chart for the current screen from its modules and its non-backup
 * hubs, counting their statuses into four segments. InitJsonData fills a local collection and
 * assigns PieData once, so bindings see a single property change carrying the whole set.
 */
using jalnoRo.Common;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using zalbeNia.Common;
using zalbeNia.UserControls.Components;
using zalbeNia.ViewModel.Dtos;
using RichCanvas.Wpf.DrawDataModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace zalbeNia.ViewModel
{
    public class PieChartVm : ViewModelBase
    {
		#region Get/Set
		private bool _isLoading;
		public bool IsLoading
		{
			get => _isLoading;
			set { _isLoading = value; OnPropertyChanged("IsLoading"); }
		}

		private int _radius;
		public int PieRadius
		{
			get => _radius;
			set
			{
				_radius = value;
				OnPropertyChanged("PieRadius");
			}
		}

		private ObservableCollection<PieSegmentModel> _pieData;

		public ObservableCollection<PieSegmentModel> PieData
		{
			get => _pieData;
			set 
			{ 
				_pieData = value;
				OnPropertyChanged("PieData");
			}
		}

        #endregion
        public PieChartVm()
        {
			PieData = new ObservableCollection<PieSegmentModel>();
			// Set through the field, so no change notification is raised for this initial value.
			_isLoading = true;
        }

        internal void InitJsonData()
        {
			var tempData = new ObservableCollection<PieSegmentModel>();
            //设备初始化
            MagerScreen currentScreen = MagerScreenManage.Instance.GetCurrentScreenInfo();
            List<JalnoRoModuleDto> moduleList = currentScreen.ModuleInfoList;
            // Backup hubs are left out of every count and out of the total.
            List<JalnoRoHubDto> itemList = currentScreen.HubInfoList.Where(t => !t.IsBackup).ToList();

            int initOnline = moduleList.Count(t => t.Status == (int)EMagerDeviceStatus.正常) + itemList.Count(t => t.HubStatus == (int)EMagerDeviceStatus.正常);
            int initOffLine = moduleList.Count(t => t.Status == (int)EMagerDeviceStatus.通讯异常) + itemList.Count(t => t.HubStatus == (int)EMagerDeviceStatus.通讯异常);
            int initFault = moduleList.Count(t => t.Status == (int)EMagerDeviceStatus.故障) + itemList.Count(t => t.HubStatus == (int)EMagerDeviceStatus.故障);
            int initSum = moduleList.Count + itemList.Count;
            // Every device that is not normal, communication-abnormal or faulted is counted here,
            // including any status without its own segment. This segment is labelled with the text
            // for EMagerDeviceStatus.预警.
            int initOther = initSum - initOnline - initOffLine - initFault;

            // Percent multiplies the count by 100 in integer arithmetic and then divides by a
            // double total, so 3 of 8 devices gives 300 / 8.0 = 37.5. With no devices the total is
            // 0, and every Percent is NaN because 0 / 0.0 yields NaN.
            tempData.Add(new PieSegmentModel
            {
                Value = initOnline,
                Name = ResourceHelper.GetString($"ENUM_Status_{((int)EMagerDeviceStatus.正常).ToString()}"),
                Percent = Math.Round(initOnline * 100 / (initSum * 1.0d), 2),
                Color = CzControlPaintingHelper.KNormalForeground,
                ColorStroke = CzControlPaintingHelper.KNormalBackground,
            });
            // Segments are added in the order normal, fault, other, offline. The fault label comes
            // from a plain resource key, while the other three use the key built from the status
            // number.
            tempData.Add(new PieSegmentModel
            {
                Value = initFault,
                Name = ResourceHelper.GetString($"Key_故障"),
                Percent = Math.Round(initFault * 100 / (initSum * 1.0d), 2),
                Color = CzControlPaintingHelper.KErrorForeground,
                ColorStroke = CzControlPaintingHelper.KErrorBackground,
            });
            tempData.Add(new PieSegmentModel
            {
                Value = initOther,
                Name = ResourceHelper.GetString($"ENUM_Status_{((int)EMagerDeviceStatus.预警).ToString()}"),
                Percent = Math.Round(initOther * 100 / (initSum * 1.0d), 2),
                Color = CzControlPaintingHelper.KWarnForeground,
                ColorStroke = CzControlPaintingHelper.KWarnBackground,
            });
            tempData.Add(new PieSegmentModel
            {
                Value = initOffLine,
                Name = ResourceHelper.GetString($"ENUM_Status_{((int)EMagerDeviceStatus.通讯异常).ToString()}"),
                Percent = Math.Round(initOffLine * 100 / (initSum * 1.0d), 2),
                Color = CzControlPaintingHelper.KOfflineForeground,
                ColorStroke = CzControlPaintingHelper.KOfflineBackground,
            });
            PieData = tempData;
        }
    }
}
