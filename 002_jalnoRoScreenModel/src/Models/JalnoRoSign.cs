/*
 * Models one LED sign built from a JSON layout. It holds the parsed config, the whole-screen
 * model, the module types found, the split screens, the connection info and the preview text, and
 * exposes them through getters and setters. GetTileConfigFromJsonTemplate parses project text into
 * the config and returns its tile layout, which the tile-only ReadScreenStructure overload then
 * walks. The other overload takes a full layout with metadata and also fills the split screens.
 * Both overloads walk the LDUs twice: the first pass numbers them and maps MAC to index, and the
 * second turns ports, hubs, modules and fans into DTO lists with absolute positions and
 * placeholder status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.DbModel;
using jalnoRo.ScreenModel.GlobalConfigs;
using jalnoRo.ScreenModel.Models.Events;
using jalnoRo.ScreenModel.Models.JsonConfigs;

namespace jalnoRo.ScreenModel.Models
{
	/// <summary>
	/// Implements ICloneable through a JSON round trip; see Clone.
	/// </summary>
	public class JalnoRoSign : ICloneable
	{
		#region Attributes && Properties
		/// <summary>
		/// 连接配置信息
		/// </summary>
		private CzConnectInfo connectInfo;
		/// <summary>
		/// 整屏结构
		/// </summary>
		private MagerScreen wholeScreen;

		/// <summary>
		/// 主系统配置信息
		/// </summary>
		private JalnoRoMainSystemInfo mainSystem { get; set; }
		/// <summary>
		/// 配置文件内容
		/// </summary>
		private JalnoRoJsonModel jsonConfig { get; set; }
		/// <summary>
		/// 所有的模组类型信息
		/// </summary>
		private List<CzModuleTypeInfo> moduleTypeList { get; set; }
		/// <summary>
		/// 拆分屏集合
		/// </summary>
		private List<JalnoRoMiniScreen> allScreens { get; set; }
		/// <summary>
		/// 屏数据预览
		/// </summary>
		/// <returns></returns>
		private string previewData { get; set; }
		#endregion

		#region Constructor
		/// <summary>
		/// Creates every member first, then adds a default single-DVI network, so the metadata has
		/// a DVI setting before any layout is read.
		/// </summary>
		public JalnoRoSign()
		{
			previewData = string.Empty;
			this.wholeScreen = new MagerScreen();
			this.mainSystem = new JalnoRoMainSystemInfo();
			this.allScreens = new List<JalnoRoMiniScreen>();
			this.connectInfo = new CzConnectInfo(1);
			this.moduleTypeList = new List<CzModuleTypeInfo>();
			this.jsonConfig = new JalnoRoJsonModel();

			this.InitDviConfig();
		}

		/// <summary>
		/// 初始化DVI配置
		/// </summary>
		private void InitDviConfig()
		{
			// Keeps an existing DVI setting and replaces only a missing one. The default is DVI 1
			// at row 1, column 1, with one main LDU named master on the loopback address, port 80
			// and 8 ports.
			if (this.jsonConfig.Metadata.DviSetting != null) return;
			//create default data
			MagerProDviSetting dviSetting = new MagerProDviSetting();
			dviSetting.DviSettings = new List<CzDviSetting>();
			CzDviSetting dviInfo = new CzDviSetting();
			dviInfo.DviId = 1;
			dviInfo.Name = "DVI 1";
			dviInfo.ColNo = dviInfo.RowNo = 1;
			dviInfo.LDUNetworks = new List<LduNetwork>();

			LduNetwork netInfo = new LduNetwork();
			netInfo.LduId = 1;
			netInfo.Name = "master";
			netInfo.Mac = netInfo.IpAddress = string.Empty;
			netInfo.PortCount = 8;
			netInfo.Port = 80;
			netInfo.IpAddress = "127.0.0.1";
			netInfo.Mac = "00-00-00-00-00-00";
			netInfo.IsMain = true;

			dviInfo.LDUNetworks.Add(netInfo);
			dviSetting.DviSettings.Add(dviInfo);
			this.jsonConfig.Metadata.DviSetting = dviSetting;
		}
		#endregion

		#region 获取信息
		/// <summary>
		/// 获取子系统模组类型集合
		/// </summary>
		/// <returns></returns>
		public List<CzModuleTypeInfo> GetScreenModuleTypes()
		{
			return this.moduleTypeList;
		}

		/// <summary>
		/// 获取整屏信息
		/// </summary>
		/// <returns></returns>
		public MagerScreen GetScreenInfo()
		{
			return this.wholeScreen;
		}

		public JalnoRoJsonModel GetScreenConfig()
		{
			return this.jsonConfig;
		}

		/// <summary>
		/// Replaces the whole config object, so the DVI setting made at construction is lost unless
		/// the new config carries its own.
		/// </summary>
		public void SetScreenConfig(JalnoRoJsonModel config)
		{
			this.jsonConfig = config;
		}

		/// <summary>
		/// 获取预览数据
		/// </summary>
		/// <returns></returns>
		public string GetPreviewData()
		{
			// Preview text starts empty, and neither read method changes it; only SetPreviewData
			// does.
			return this.previewData;
		}

		/// <summary>
		/// 设置预览数据
		/// </summary>
		/// <param name="imageData"></param>
		public void SetPreviewData(string imageData)
		{
			this.previewData = imageData;
		}

		/// <summary>
		/// 获取网络配置信息
		/// </summary>
		/// <returns></returns>
		public CzConnectInfo GetScreenConnection()
		{
			return this.connectInfo;
		}

		/// <summary>
		/// 获取元数据信息
		/// </summary>
		/// <returns></returns>
		public MetaDataInfo GetMetaDataInfo()
		{
			// Returns the metadata of whichever config is current, so after
			// GetTileConfigFromJsonTemplate or SetScreenConfig it comes from the new config
			// object.
			return this.jsonConfig.Metadata;
		}

		/// <summary>
		/// 设置该系统的之所有双环网设备信息
		/// </summary>
		/// <param name="config"></param>
		public void SetDviSetting(MagerProDviSetting config)
		{
			// Overwrites the DVI setting of the current config. Both ReadScreenStructure overloads
			// overwrite it again: one replaces only its DVI list, the other replaces the whole
			// setting.
			this.jsonConfig.Metadata.DviSetting = config;
		}

		/// <summary>
		/// 设置链接信息
		/// </summary>
		/// <param name="conn"></param>
		public void SetConnection(CzConnectInfo conn)
		{
			this.connectInfo = conn;
		}

		/// <summary>
		/// 获取主系统结果
		/// </summary>
		/// <returns></returns>
		public JalnoRoMainSystemInfo GetMainSystemInfo()
		{
			return this.mainSystem;
		}
		#endregion

		#region 拆分屏幕相关
		/// <summary>
		/// 获取所有的拆分屏
		/// </summary>
		/// <returns></returns>
		public List<KeyValuePair<int, string>> GetMiniScreens()
		{
			// Projects each split screen to its id and name, in the order the last layout read
			// created them. The list is empty until the layout overload of ReadScreenStructure has
			// run.
			List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();
			foreach (JalnoRoMiniScreen scr in this.allScreens)
			{
				list.Add(new KeyValuePair<int, string>(scr.ScreenId, scr.ScreenName));
			}
			return list;
		}

		/// <summary>
		/// 根据Id查找拆分屏
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public JalnoRoMiniScreen GetMiniScreenById(int id)
		{
			// Returns null when no split screen has this id; if ids repeat, the first match wins.
			return this.allScreens.FirstOrDefault(t => t.ScreenId == id);
		}
		#endregion

		#region 读取系统配置文件
		/// <summary>
		/// 根据项目内容 获取基础结构
		/// </summary>
		/// <param name="projContent"></param>
		/// <param name="screenStruct"></param>
		/// <returns></returns>
		public EErrorCode GetTileConfigFromJsonTemplate(string projContent, out CzScreenLayoutConfig screenStruct)
		{
			EErrorCode result = EErrorCode.ERROR_SUCCESS;
			// Null or empty text returns ERROR_NO_SETUP_INFO, with screenStruct null and the
			// stored config unchanged.
			screenStruct = null;
			try
			{
				if (string.IsNullOrEmpty(projContent))
				{
					result = EErrorCode.ERROR_NO_SETUP_INFO;
					return result;
				}
				JalnoRoJsonModel json = SerializerHelper.DeserializeToObject<JalnoRoJsonModel>(projContent);
				// The parsed model replaces the stored config wholesale, including its DVI
				// setting, before its tile layout is handed out for ReadScreenStructure.
				this.jsonConfig = json;
				screenStruct = json.TileConfig;
			}
			catch (Exception ex)
			{
				// Parse errors are logged rather than thrown. The code set before the failure is
				// returned, and screenStruct is still null unless its assignment had already run.
				LogHelper.Error("<ReadScreenStructure> fail", ex);
			}
			return result;
		}

		/// <summary>
		/// 读取配置文件
		/// </summary>
		/// <param name="screenStruct"></param>
		/// <returns></returns>
		public EErrorCode ReadScreenStructure(CzScreenLayoutConfig screenStruct)
		{
			// Builds the whole-screen model from the tile layout alone. DVI data is synthesized as
			// a single DVI 1 that holds every LDU, and no split screens are produced. The model is
			// stored in wholeScreen only after every LDU has been walked, so an exception keeps
			// the earlier model even though moduleTypeList has already been reset.
			EErrorCode result = EErrorCode.ERROR_SUCCESS;
			try
			{
				/*2. 整屏结构*/
				MagerScreen scr = new MagerScreen();
				scr.ScreenInfo.LineCount = 0;
				scr.ScreenInfo.Width = screenStruct.DviRect.Width;
				scr.ScreenInfo.Height = screenStruct.DviRect.Height;
				scr.ModelType = (EMagerModelType)screenStruct.ScreenType;
				// Module type ids restart at 1 on each read, so ids from an earlier read do not
				// carry over.
				this.moduleTypeList = new List<CzModuleTypeInfo>();
				// Maps each MAC to its 1-based LDU index. It is filled in the first pass so that a
				// backup MAC in the second pass can point at any LDU, including a later one.
				Dictionary<string, int> networkMap = new Dictionary<string, int>();
				// Key is "targetLdu-BackupInfo.PortNo" and value is "declaringLdu-PortNo". A
				// backup port later looks up its own "ldu-port" as the key.
				Dictionary<string, string> backupPortMap = new Dictionary<string, string>();
				int lduGlobalIndex = 0;

				/*
				使用默认数据 模拟LDU和端口分派
				*/
				CzDviSetting dviSetting = new CzDviSetting();
				dviSetting.DviId = 1;
				dviSetting.RowNo = 1;
				dviSetting.ColNo = 1;
				dviSetting.LDUNetworks = new List<LduNetwork>();

				foreach (CzLduInfo lduSetting in screenStruct.ScreenLdus)
				{
					lduGlobalIndex += 1;
					JalnoRoLduBaseDto ldu = new JalnoRoLduBaseDto();
					ldu.Index = lduGlobalIndex;
					ldu.Mac = lduSetting.LduMac;

					// Each LDU becomes a network entry of DVI 1 with 4 ports, no name and no IP;
					// an IsMaster value of 1 marks the main entry.
					dviSetting.LDUNetworks.Add(new LduNetwork() { LduId = lduGlobalIndex, Name = string.Empty, PortCount = 4, IpAddress = string.Empty, Mac = lduSetting.LduMac, IsMain = lduSetting.LduSetting.IsMaster == 1 });

					//统计当前LDU存在的端口数量
					ldu.TotalPort = lduSetting.LduPorts.Count(t => t.ComponentList != null && t.ComponentList.Count > 0);
					//是否备份
					ldu.IsBackup = lduSetting.LduSetting.IsBackup == 1;
					scr.ScreenInfo.LduInfo.Add(ldu);
					// If a MAC repeats, the map keeps the index of the later LDU.
					networkMap[ldu.Mac] = lduGlobalIndex;
					//只统计非备份的
					if (lduSetting.LduSetting.IsBackup != 1)
					{
						// LineCount sums the ports that have components, over non-backup LDUs
						// only. For example, LDUs with 3 and 2 such ports, where the second is a
						// backup, give 3.
						scr.ScreenInfo.LineCount += ldu.TotalPort;
					}
				}

				// Replaces only the DVI list inside the stored setting with the single synthesized
				// DVI, dropping any DVIs that the parsed config listed.
				this.jsonConfig.Metadata.DviSetting.DviSettings = new List<CzDviSetting> { dviSetting };

				//记录全局编号
				lduGlobalIndex = 0;

				// Numbering restarts so each LDU gets the same index as in the first pass. The
				// backup keys and the port, hub and module DTOs all use that index.
				foreach (CzLduInfo lduSetting in screenStruct.ScreenLdus)
				{
					lduGlobalIndex += 1;

					//获取LDU对应的端口
					foreach (CzPortLineInfo port in lduSetting.LduPorts)
					{
						//计算端口X和Y
						int offsetX = port.PortX + lduSetting.LduX;
						// The port origin is the LDU offset plus the port offset, and hub
						// positions add to it. For example, an LDU at (0,0), a port at (0,256) and
						// a hub at (128,0) give a hub at (128,256).
						int offsetY = port.PortY + lduSetting.LduY;
						//当前端口是否备份的
						bool isBackupPort = port.BackupInfo.IsBackup == 1 || lduSetting.LduSetting.IsBackup == 1;

						#region 记录备份的端口 为了模拟端口总线效果
						string key = null, val = null;
						int lduMappedIndex;
						// Example: LDU 1 port 2 with BackupInfo.PortNo 5 stores "1-5" → "1-2". If
						// BackupMac maps to LDU 3, it stores "3-5" → "1-2" instead, so port 5 on
						// LDU 3 later gets "1-2" as its BackupPort.
						if (port.BackupInfo.PortNo > 0)
						{
							//key port.BackupInfo.PortNo:总线编号 _ 端口编号
							key = string.Format("{0}-{1}", lduGlobalIndex, port.BackupInfo.PortNo);
							val = string.Format("{0}-{1}", lduGlobalIndex, port.PortNo);

							//如果配置有MAC地址 ; 配置了MAC地址使用MAC地址找到具体的LDU
							if (!string.IsNullOrEmpty(port.BackupInfo.BackupMac) && networkMap.TryGetValue(port.BackupInfo.BackupMac, out lduMappedIndex))
							{
								key = string.Format("{0}-{1}", lduMappedIndex, port.BackupInfo.PortNo);
							}
							// A later port that produces the same key overwrites the earlier
							// value.
							backupPortMap[key] = val;
						}
						#endregion

						#region 记录端口
						JalnoRoPortLinkDto u_port = new JalnoRoPortLinkDto();
						u_port.LduId = lduGlobalIndex;
						u_port.Port = port.PortNo;
						u_port.IsBackup = isBackupPort;
						if (isBackupPort)
						{
							// A backup port finds its partner only if that entry was already
							// written, meaning the declaring port comes earlier in LDU and port
							// order; otherwise BackupPort stays unset.
							val = string.Format("{0}-{1}", lduGlobalIndex, port.PortNo);
							string backupPort = null;
							if (backupPortMap.TryGetValue(val, out backupPort))
							{
								u_port.BackupPort = backupPort;
							}
						}

						scr.ScreenInfo.Ports.Add(u_port);

						#endregion

						#region 填充模组类型统计
						// Reset for each port, so TileGlobalNum counts modules across all hubs of
						// one port from 1, including modules that are not in use.
						int hubGlobalIndex = 1;

						/*
						1. 一个端口下有多个Hub
						2. 一个Hub下有多个模组
						3. 模组有多个填充类型 在这里自动识别
						*/
						foreach (CzComponentInfo hub in port.ComponentList.Where(t => t.CmpType.ToLower() == EnumConvertHelper.GetDescription(EMagerComponentType.Hub).ToLower()).OrderBy(t => t.CmpAddr).ToList())
						{
							int moduleType = 0;
							// Module types are keyed by module size and hub size together. A
							// matching hub reuses the existing id, and a new shape gets Count + 1,
							// so the first distinct shape becomes type 1.
							var existInfo = this.moduleTypeList.FirstOrDefault(t => t.ModuleWidth == hub.ModuleWidth && t.ModuleHeight == hub.ModuleHeight
								&& t.TileWidth == hub.HubWidth && t.TileHeight == hub.HubHeight);
							if (existInfo == null)
							{
								moduleType = this.moduleTypeList.Count + 1;
								this.moduleTypeList.Add(new CzModuleTypeInfo()
								{
									ModuleHeight = hub.ModuleHeight,
									ModuleWidth = hub.ModuleWidth,
									LinkType = hub.ModDirection,
									ModuleTypeId = moduleType,
									TileHeight = hub.HubHeight,
									TileWidth = hub.HubWidth,
									ColumnNum = hub.ModuleXCount,
									RowNum = hub.ModuleYCount
								});
							}
							else
							{
								moduleType = existInfo.ModuleTypeId;
							}

							//计算绝对座标
							JalnoRoHubDto u_hub = new JalnoRoHubDto();
							u_hub.LduId = lduGlobalIndex;
							u_hub.Port = port.PortNo;
							u_hub.HubId = hub.CmpAddr;
							u_hub.PosX = offsetX + hub.PosX;
							u_hub.PosY = offsetY + hub.PosY;
							u_hub.IsBackup = isBackupPort;
							u_hub.ModuleTypeId = moduleType;
							u_hub.Width = hub.HubWidth;
							u_hub.Height = hub.HubHeight;
							u_hub.HubStatus = (int)HardwareStatus.Normal;
							u_hub.Position = hub.Coodinate;
							// Output and receive-card counts both equal the module grid size; a
							// hub of 4 by 2 modules gives 8.
							u_hub.OutputNum = u_hub.ReceiveCardNum = hub.ModuleXCount * hub.ModuleYCount;

							//屏蔽备份的Hub
							if (isBackupPort)
							{
								// Backup hubs are kept for position only; none of their modules
								// are added.
								scr.HubInfoList.Add(u_hub);
							}
							else
							{
								// Modules are walked by port hub number, then by module id, which
								// fixes the TileGlobalNum order.
								foreach (CzModuleConfigInfo moduleSetting in hub.ModuleList.OrderBy(t => t.PortHubId).ThenBy(t => t.ModuleId).ToList())
								{
									#region 记录模组信息
									JalnoRoModuleDto u_module = new JalnoRoModuleDto();
									u_module.Position = moduleSetting.Coodinate;
									u_module.TileGlobalNum = hubGlobalIndex;
									u_module.TileNum = moduleSetting.ModuleId;
									//对三合一的模组进行单独编号
									if (screenStruct.ScreenType == 3 && moduleSetting.PortHubId > 1)
									{
										// For screen type 3, modules on later port hubs are
										// shifted by 100 per hub: ModuleId 4 on PortHubId 3
										// becomes 204.
										u_module.TileNum += (moduleSetting.PortHubId - 1) * 100;
									}
									u_module.LduId = lduGlobalIndex;
									u_module.Port = port.PortNo;
									u_module.HubId = u_hub.HubId;
									u_module.PortHubNo = moduleSetting.PortHubId;
									// Advances for every module, whether in use or not, so unused
									// modules still take up a TileGlobalNum.
									hubGlobalIndex += 1;
									//在用的才记录， 模拟屏数据
									if (moduleSetting.InUsed != 0)
									{
										u_module.ModuleWidth = hub.ModuleWidth;
										u_module.ModuleHeight = hub.ModuleHeight;
										// Column and row come from integer division of the module
										// offset plus the hub offset (without the LDU or port
										// offset) by the module size. For example, (128 + 256) /
										// 128 gives column 3. A zero module size throws, and the
										// outer catch logs it.
										u_module.ColNo = (moduleSetting.PosX + hub.PosX) / hub.ModuleWidth;
										u_module.RowNo = (moduleSetting.PosY + hub.PosY) / hub.ModuleHeight;
										u_module.PosX = moduleSetting.PosX;
										u_module.PosY = moduleSetting.PosY;
										u_module.Status = (int)HardwareStatus.Normal;
										u_module.ColorStatus = (int)ColorStatus.Normal;
										// Telemetry fields get zeroed placeholder strings such as
										// 0℃, 0V and zero R, G and B pixel errors.
										u_module.Temperature = string.Format("{0}℃", 0);
										u_module.PixelError = string.Format("R:{0}; G:{0}; B:{0}", 0);
										u_module.Voltage = string.Format("{0}V", 0);
										scr.ModuleInfoList.Add(u_module);
									}
									#endregion
								}
								//把Hub加到列表内
								scr.HubInfoList.Add(u_hub);
							}
						}
						#endregion

						#region 添加风扇信息
						//屏蔽备份的风扇
						if (!isBackupPort)
						{
							//添加风扇信息
							foreach (CzComponentInfo fan in port.ComponentList.Where(t => t.CmpType.ToLower() == EnumConvertHelper.GetDescription(EMagerComponentType.Fan).ToLower()).OrderBy(t => t.CmpAddr).ToList())
							{
								// Fans are taken from the port's components by the Fan
								// description, only on non-backup ports, and each starts with a
								// normal status but stopped.
								JalnoRoFanDto blower = new JalnoRoFanDto();
								blower.Port = port.PortNo;
								blower.FanId = fan.CmpAddr;
								blower.Status = (int)HardwareStatus.Normal;
								blower.BlowerStatus = (int)FanStatus.FanStopped;
								scr.FanInfoList.Add(blower);
							}
						}
						#endregion
					}

				}
				//赋值
				this.wholeScreen = scr;
			}
			catch (Exception ex)
			{
				// Failures are logged and not rethrown.
				LogHelper.Error("<ReadScreenStructure> fail", ex);
			}

			return result;
		}

		/// <summary>
		/// 读取整屏结构
		/// </summary>
		/// <param name="layout"></param>
		/// <returns></returns>
		public EErrorCode ReadScreenStructure(CzScreenLayoutInfo layout)
		{
			// Builds the same whole-screen model as the tile-only overload. It differs in three
			// ways: DVI settings come from the layout metadata, split screens come from its screen
			// list, and each split screen's ports, LDUs, hub rectangles and module rectangles are
			// filled in.
			EErrorCode result = EErrorCode.ERROR_SUCCESS;
			try
			{
				/*
				保存配置信息
				*/
				this.jsonConfig.Metadata.DviSetting = layout.Layout.Metadata.DviSetting;

				/*1. 第一步准备各个子系统结构*/
				CzScreenLayoutConfig screenStruct = layout.Layout;
				var screenInfo = layout.Layout.Metadata.ScreenList;

				/*
				Key:存在的Port完整编号 DviId.LduId.PortNo
				Value:ScreenId
				*/
				Dictionary<string, int> gridInfo = new Dictionary<string, int>();

				//按照拆分屏创建屏幕列表-- 以Screen为单位 添加存储的自屏DTO对象
				this.allScreens = new List<JalnoRoMiniScreen>();
				// Creates one split screen per ScreenList entry, named from its key (key 2 gives
				// "Screen 2"), with empty hub and module rectangle lists.
				foreach (var pair in screenInfo)
				{
					JalnoRoMiniScreen mini = new JalnoRoMiniScreen();
					mini.ScreenId = pair.Key;
					mini.ScreenName = "Screen " + pair.Key;
					mini.ModelType = (EMagerModelType)screenStruct.ScreenType;
					mini.ScreenInfo = new JalnoRoScreenDto();
					mini.HubInfoList = new List<JalnoRoComponentRect>();
					mini.ModuleInfoList = new List<JalnoRoComponentRect>();
					this.allScreens.Add(mini);
				}

				/*2. 整屏结构*/
				MagerScreen scr = new MagerScreen();
				scr.ScreenInfo.LineCount = 0;
				scr.ScreenInfo.Width = screenStruct.DviRect.Width;
				scr.ScreenInfo.Height = screenStruct.DviRect.Height;
				scr.ModelType = (EMagerModelType)screenStruct.ScreenType;
				this.moduleTypeList = new List<CzModuleTypeInfo>();
				Dictionary<string, int> networkMap = new Dictionary<string, int>();
					Dictionary<string, string> backupPortMap = new Dictionary<string, string>();
				int lduIndex = 0;
				foreach (CzLduInfo lduSetting in screenStruct.ScreenLdus)
				{
					lduIndex += 1;
					JalnoRoLduBaseDto lduDto = new JalnoRoLduBaseDto();
					lduDto.Index = lduIndex;
					lduDto.Mac = lduSetting.LduMac;

					//获取LDU所属DVI网络
					foreach (CzDviSetting dviInfo in this.jsonConfig.Metadata.DviSetting.DviSettings)
					{
						// The LDU takes the id of the first DVI that lists its MAC, compared
						// case-insensitively; if no DVI matches, DviId keeps its default value.
						if (dviInfo.LDUNetworks.Any(t => t.Mac.ToLower() == lduDto.Mac.ToLower()))
						{
							lduDto.DviId = dviInfo.DviId;
							break;
						}
					}

					//统计当前LDU存在的端口数量
					lduDto.TotalPort = lduSetting.LduPorts.Count(t => t.ComponentList != null && t.ComponentList.Count > 0);
					//是否备份
					lduDto.IsBackup = lduSetting.LduSetting.IsBackup == 1;
					scr.ScreenInfo.LduInfo.Add(lduDto);
					networkMap[lduDto.Mac] = lduIndex;
					//只统计非备份的
					if (lduSetting.LduSetting.IsBackup != 1)
					{
						scr.ScreenInfo.LineCount += lduDto.TotalPort;
					}
				}

				//记录全局编号
				lduIndex = 0;

				foreach (CzLduInfo lduSetting in screenStruct.ScreenLdus)
				{
					lduIndex += 1;
					// Fetches the first-pass DTO for this index; its DviId and index form the
					// split-screen key below.
					JalnoRoLduBaseDto lldu = scr.ScreenInfo.LduInfo.FirstOrDefault(t => t.Index == lduIndex);

					//获取LDU对应的端口
					foreach (CzPortLineInfo port in lduSetting.LduPorts)
					{
						//首先获取当前端口属于那个拆分屏幕
						int miniScrId;
						string gridInfoKey = string.Format("{0}.{1}.{2}", lldu.DviId, lldu.Index, port.PortNo);
						JalnoRoMiniScreen miniScrDto = null;
						// A known key selects that split screen, or null if no screen has that id.
						// Otherwise the port goes to the first split screen, so the metadata must
						// list at least one screen, or the indexer throws and the read is logged
						// as failed.
						if (gridInfo.TryGetValue(gridInfoKey, out miniScrId))
						{
							miniScrDto = this.allScreens.FirstOrDefault(t => t.ScreenId == miniScrId);
						}
						else
						{
							//如果未找到那么就让该端口属于第一个拆分屏衣
							miniScrDto = this.allScreens[0];
						}

						//计算端口X和Y
						int offsetX = port.PortX + lduSetting.LduX;
						int offsetY = port.PortY + lduSetting.LduY;
						//当前端口是否备份的
						bool isBackupPort = port.BackupInfo.IsBackup == 1 || lduSetting.LduSetting.IsBackup == 1;

						#region 记录备份的端口 为了模拟端口总线效果
						string key = null, val = null;
						int lduMappedIndex;
						if (port.BackupInfo.PortNo > 0)
						{
							//key port.BackupInfo.PortNo:总线编号 _ 端口编号
							key = string.Format("{0}-{1}", lduIndex, port.BackupInfo.PortNo);
							val = string.Format("{0}-{1}", lduIndex, port.PortNo);

							//如果配置有MAC地址 ; 配置了MAC地址使用MAC地址找到具体的LDU
							if (!string.IsNullOrEmpty(port.BackupInfo.BackupMac) && networkMap.TryGetValue(port.BackupInfo.BackupMac, out lduMappedIndex))
							{
								key = string.Format("{0}-{1}", lduMappedIndex, port.BackupInfo.PortNo);
							}
							backupPortMap[key] = val;
						}
						#endregion

						#region 记录端口
						JalnoRoPortLinkDto u_port = new JalnoRoPortLinkDto();
						u_port.LduId = lduIndex;
						u_port.Port = port.PortNo;
						u_port.IsBackup = isBackupPort;
						if (isBackupPort)
						{
							val = string.Format("{0}-{1}", lduIndex, port.PortNo);
							string backupPort = null;
							if (backupPortMap.TryGetValue(val, out backupPort))
							{
								u_port.BackupPort = backupPort;
							}
						}

						scr.ScreenInfo.Ports.Add(u_port);
						//添加到拆分屏只添加一次
						if (miniScrDto != null)
						{
							// Each port goes to one split screen. Its LDU is added the first time
							// one of its ports lands there, so an LDU whose ports span several
							// screens appears in each of them.
							miniScrDto.ScreenInfo.Ports.Add(u_port);
							//添加LDU
							if (!miniScrDto.ScreenInfo.LduInfo.Any(t => t.Index == lduIndex))
							{
								miniScrDto.ScreenInfo.LduInfo.Add(lldu);
							}
						}

						#endregion

						#region 填充模组类型统计
						int hubGlobalIndex = 1;
						// Counts the hubs of this port in CmpAddr order, starting at 1, for the
						// first/last marking below.
						int hubSequence = 0;

						/*
						1. 一个端口下有多个Hub
						2. 一个Hub下有多个模组
						3. 模组有多个填充类型 在这里自动识别
						*/
						var hubLists = port.ComponentList.Where(t => t.CmpType.ToLower() == EnumConvertHelper.GetDescription(EMagerComponentType.Hub).ToLower()).OrderBy(t => t.CmpAddr).ToList();
						foreach (CzComponentInfo hub in hubLists)
						{
							//序号
							hubSequence++;

							int moduleType = 0;
							var existInfo = this.moduleTypeList.FirstOrDefault(t => t.ModuleWidth == hub.ModuleWidth && t.ModuleHeight == hub.ModuleHeight
								&& t.TileWidth == hub.HubWidth && t.TileHeight == hub.HubHeight);
							if (existInfo == null)
							{
								moduleType = this.moduleTypeList.Count + 1;
								this.moduleTypeList.Add(new CzModuleTypeInfo()
								{
									ModuleHeight = hub.ModuleHeight,
									ModuleWidth = hub.ModuleWidth,
									LinkType = hub.ModDirection,
									ModuleTypeId = moduleType,
									TileHeight = hub.HubHeight,
									TileWidth = hub.HubWidth,
									ColumnNum = hub.ModuleXCount,
									RowNum = hub.ModuleYCount
								});
							}
							else
							{
								moduleType = existInfo.ModuleTypeId;
							}

							//计算绝对座标
							JalnoRoHubDto u_hub = new JalnoRoHubDto();
							u_hub.Port = port.PortNo;
							u_hub.LduId = lduIndex;
							u_hub.HubId = hub.CmpAddr;
							u_hub.PosX = offsetX + hub.PosX;
							u_hub.PosY = offsetY + hub.PosY;
							u_hub.IsBackup = isBackupPort;
							u_hub.ModuleTypeId = moduleType;
							u_hub.Width = hub.HubWidth;
							u_hub.Height = hub.HubHeight;
							u_hub.HubStatus = (int)HardwareStatus.Normal;
							u_hub.Position = hub.Coodinate;
							u_hub.OutputNum = u_hub.ReceiveCardNum = hub.ModuleXCount * hub.ModuleYCount;

							//记录拆分屏的Hub
							if (miniScrDto != null)
							{
								// The rectangle is added for backup and non-backup hubs alike, at
								// the same absolute position as the hub DTO.
								JalnoRoComponentRect hubRect = new JalnoRoComponentRect();
								hubRect.Id = hub.CmpAddr;
								hubRect.ModuleTypeId = moduleType;
								hubRect.Coordinate = hub.Coodinate;
                                hubRect.Width = hub.HubWidth;
								hubRect.Height = hub.HubHeight;
								//计算Hub的绝对坐标
								hubRect.PosX = offsetX + hub.PosX;
								hubRect.PosY = offsetY + hub.PosY;
								//先添加公用组件
								hubRect.CmpType = 0x0;
								//查找与当前序号相同的LDU的端口的组件集合里，序号为1的项
								if (hubSequence == 1)
								{
									// CmpType marks the hub's place in the port's sorted hub list:
									// 1 for the first, 2 for the last and 0 otherwise. A lone hub
									// gets 1, and three hubs get 1, 0, 2.
									hubRect.CmpType = 0x01;
								}
								//查找与当前序号相同的LDU的端口的组件集合里，序号等于Hub个数的项
								else if (hubSequence == hubLists.Count)
								{
									hubRect.CmpType = 0x02;
								}
								// LDU 1, port 2 and hub 3 give the key "L1P2H3"; module keys
								// append "M" and the module id.
								hubRect.CmpKey = string.Format("L{0}P{1}H{2}", lduIndex, port.PortNo, hub.CmpAddr);
								hubRect.SortNo = hubSequence;
								miniScrDto.HubInfoList.Add(hubRect);
							}

							//屏蔽备份的Hub
							if (isBackupPort)
							{
								scr.HubInfoList.Add(u_hub);
							}
							else
							{
								var moduleSettings = hub.ModuleList.OrderBy(t => t.PortHubId).ThenBy(t => t.ModuleId).ToList();
								// Counts only the in-use modules of the current hub and resets for
								// each hub.
								int countAct = 0;
								foreach (CzModuleConfigInfo moduleSetting in moduleSettings)
								{
									#region 记录模组信息
									JalnoRoModuleDto u_module = new JalnoRoModuleDto();
									u_module.Position = moduleSetting.Coodinate;
									u_module.TileGlobalNum = hubGlobalIndex;
									u_module.TileNum = moduleSetting.ModuleId;
									//对三合一的模组进行单独编号
									if (screenStruct.ScreenType == 3 && moduleSetting.PortHubId > 1)
									{
										u_module.TileNum += (moduleSetting.PortHubId - 1) * 100;
									}
									u_module.LduId = lduIndex;
									u_module.Port = port.PortNo;
									u_module.HubId = u_hub.HubId;
									u_module.PortHubNo = moduleSetting.PortHubId;

									hubGlobalIndex += 1;
									//在用的才记录， 模拟屏数据
									if (moduleSetting.InUsed != 0)
									{
										countAct += 1;
										//计算模组额行列编码
										u_module.ModuleWidth = hub.ModuleWidth;
										u_module.ModuleHeight = hub.ModuleHeight;
										u_module.ColNo = (moduleSetting.PosX + hub.PosX) / hub.ModuleWidth;
										u_module.RowNo = (moduleSetting.PosY + hub.PosY) / hub.ModuleHeight;
										u_module.PosX = moduleSetting.PosX;
										u_module.PosY = moduleSetting.PosY;
										u_module.Status = (Int32)HardwareStatus.Normal;
										u_module.ColorStatus = (Int32)ColorStatus.Normal;
										u_module.Temperature = string.Format("{0}℃", 0);
										u_module.PixelError = string.Format("R:{0}; G:{0}; B:{0}", 0);
										u_module.Voltage = string.Format("{0}V", 0);
										scr.ModuleInfoList.Add(u_module);
										//记录拆分屏的模组
										if (miniScrDto != null)
										{
											JalnoRoComponentRect modTile = new JalnoRoComponentRect();
											modTile.Id = moduleSetting.ModuleId;
											// For module rectangles, ModuleTypeId carries the port
											// hub number, not an id from moduleTypeList.
											modTile.ModuleTypeId = moduleSetting.PortHubId;
											modTile.Coordinate = moduleSetting.Coodinate;
											modTile.Width = hub.ModuleWidth;
											modTile.Height = hub.ModuleHeight;
											modTile.PosX = moduleSetting.PosX;
											modTile.PosY = moduleSetting.PosY;
											//先添加公用组件
											modTile.CmpType = 0x0;
											//查找与当前序号相同的LDU的端口的组件集合里，序号为1的项
											if (countAct == 1)
											{
												// Only the first in-use module of each hub gets
												// CmpType 1; the others stay 0.
												modTile.CmpType = 0x01;
											}
											modTile.CmpKey = string.Format("L{0}P{1}H{2}M{3}", lduIndex, port.PortNo, hub.CmpAddr, moduleSetting.ModuleId);
											// Read after the counter was incremented, so SortNo is
											// one more than this module's TileGlobalNum: the
											// port's first module has TileGlobalNum 1 and SortNo
											// 2.
											modTile.SortNo = hubGlobalIndex;
											miniScrDto.ModuleInfoList.Add(modTile);
										}
									}
									#endregion
								}
								//把Hub加到列表内
								scr.HubInfoList.Add(u_hub);
							}
						}
						#endregion

						#region 添加风扇信息
						//屏蔽备份的风扇
						if (!isBackupPort)
						{
							//添加风扇信息
							foreach (CzComponentInfo fan in port.ComponentList.Where(t => t.CmpType.ToLower() == EnumConvertHelper.GetDescription(EMagerComponentType.Fan).ToLower()).OrderBy(t => t.CmpAddr).ToList())
							{
								JalnoRoFanDto blower = new JalnoRoFanDto();
								blower.Port = port.PortNo;
								blower.FanId = fan.CmpAddr;
								blower.Status = (int)HardwareStatus.Normal;
								blower.BlowerStatus = (int)FanStatus.FanStopped;
								scr.FanInfoList.Add(blower);
							}
						}
						#endregion
					}

					//赋值
					this.wholeScreen = scr;
				}
			}
			catch (Exception ex)
			{
				// Failures are logged and not rethrown; wholeScreen keeps whatever the last
				// completed LDU assigned.
				LogHelper.Error("<ReadScreenStructure> fail", ex);
			}

			return result;
		}

		public object Clone()
		{
			// Makes the copy by serializing this instance to JSON with Newtonsoft and
			// deserializing the text into a new JalnoRoSign.
			return JsonConvert.DeserializeObject<JalnoRoSign>(JsonConvert.SerializeObject(this));
		}
		#endregion
	}
}
