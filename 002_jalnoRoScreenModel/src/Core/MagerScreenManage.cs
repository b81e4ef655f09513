/*
 * Keeps a process-wide registry of opened screens: a keyed map of JalnoRoSign objects, a
 * separately tracked local screen and one current screen that most members delegate to.
 * Registration, switching, removal and connection lookup run under lockObj. The current-screen
 * readers copy the field into a local once, so the null check and the call see the same sign.
 * Until NewScreen or RestLocalScreen sets a current screen, the delegating methods return empty
 * objects or DataNotExists. The constructor also sets the default language, the version string and
 * four speed queues constructed with 60.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using jalnoRo.Common;
using jalnoRo.Common.EnumFiles;
using jalnoRo.ScreenModel.Models;
using jalnoRo.ScreenModel.Models.HttpUtilities;
using jalnoRo.ScreenModel.Models.JsonConfigs;

namespace jalnoRo.ScreenModel
{
    /// <summary>
    /// 屏幕管理：当前屏、本地屏、云端屏及远程协助屏
    /// </summary>
    public class MagerScreenManage
    {
        private static readonly MagerScreenManage instance = new MagerScreenManage();

        public static MagerScreenManage Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Guards signMap, localSign and currentSign in the registry and switching methods.
        /// </summary>
        private readonly object lockObj = new object();
        /// <summary>
        /// 已打开的屏幕 Key:屏幕标识
        /// </summary>
        private readonly Dictionary<string, JalnoRoSign> signMap = new Dictionary<string, JalnoRoSign>();
        /// <summary>
        /// Held apart from signMap; RestLocalScreen does not add it to the map, so key-based
        /// switching cannot reach it.
        /// </summary>
        private JalnoRoSign localSign;
        private JalnoRoSign currentSign;

        private MagerScreenManage()
        {
            AssistList = new List<CzAssistScreenDto>();
            RemoteScreenList = new List<CmGroupDeviceStatusDto>();
            Language = "zh";
            TestPlayStream = string.Empty;
            IsMainAvailable = true;
            IsBackAvailable = true;
            MainAstDownSpeed = new QueueLength<int>(60);
            MainAstUpSpeed = new QueueLength<int>(60);
            BackAstDownSpeed = new QueueLength<int>(60);
            BackAstUpSpeed = new QueueLength<int>(60);
            Version version = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
            Version = version == null ? "1.0.0.0" : version.ToString();
        }

        #region 属性
        /// <summary>
        /// 远程协助的屏幕列表
        /// </summary>
        public List<CzAssistScreenDto> AssistList { get; set; }
        /// <summary>
        /// 云端屏幕分组列表
        /// </summary>
        public List<CmGroupDeviceStatusDto> RemoteScreenList { get; set; }
        /// <summary>
        /// 界面语言
        /// </summary>
        public string Language { get; set; }
        /// <summary>
        /// 软件版本
        /// </summary>
        public string Version { get; private set; }
        /// <summary>
        /// 实时画面的视频源
        /// </summary>
        public string TestPlayStream { get; set; }
        /// <summary>
        /// 主/备远程协助服务是否可用
        /// </summary>
        public bool IsMainAvailable { get; set; }
        public bool IsBackAvailable { get; set; }
        /// <summary>
        /// 主/备远程协助服务测速记录
        /// </summary>
        public QueueLength<int> MainAstDownSpeed { get; private set; }
        public QueueLength<int> MainAstUpSpeed { get; private set; }
        public QueueLength<int> BackAstDownSpeed { get; private set; }
        public QueueLength<int> BackAstUpSpeed { get; private set; }

        /// <summary>
        /// 当前屏是否为本地屏
        /// </summary>
        public bool OpenLocal
        {
            // Compares references; the result is false when there is no current screen, even if
            // localSign is also null.
            get { return currentSign != null && currentSign == localSign; }
        }
        #endregion

        #region 当前屏
        /// <summary>
        /// 获取当前屏，没有时为null
        /// </summary>
        public JalnoRoSign GetCurrentSign()
        {
            return currentSign;
        }

        public bool HasSign()
        {
            return currentSign != null;
        }

        /// <summary>
        /// 获取当前屏的整屏信息，没有当前屏时为空结构
        /// </summary>
        public MagerScreen GetCurrentScreenInfo()
        {
            JalnoRoSign sign = currentSign;
            // The new empty MagerScreen spares callers a null check; changes made to it are not
            // stored anywhere.
            return sign == null ? new MagerScreen() : sign.GetScreenInfo();
        }

        /// <summary>
        /// 获取当前屏的配置，没有当前屏时为空配置
        /// </summary>
        public JalnoRoJsonModel GetCurrentScreenConfig()
        {
            JalnoRoSign sign = currentSign;
            return sign == null ? new JalnoRoJsonModel() : sign.GetScreenConfig();
        }

        public void SetScreenConfig(JalnoRoJsonModel config)
        {
            // Does nothing when no screen is current.
            currentSign?.SetScreenConfig(config);
        }

        /// <summary>
        /// 根据项目内容获取当前屏的基础结构
        /// </summary>
        public EErrorCode GetTileConfigFromJsonTemplate(string projContent, out CzScreenLayoutConfig screenStruct)
        {
            screenStruct = null;
            JalnoRoSign sign = currentSign;
            if (sign == null)
            {
                return EErrorCode.DataNotExists;
            }
            return sign.GetTileConfigFromJsonTemplate(projContent, out screenStruct);
        }

        /// <summary>
        /// 读取当前屏结构
        /// </summary>
        /// <param name="screenStruct">布局</param>
        /// <param name="saveLayout">同时保存为当前屏的布局配置</param>
        public EErrorCode ReadScreenStructure(CzScreenLayoutConfig screenStruct, bool saveLayout = true)
        {
            JalnoRoSign sign = currentSign;
            if (sign == null || screenStruct == null)
            {
                return EErrorCode.DataNotExists;
            }
            if (saveLayout)
            {
                // The layout is stored before the read, so the config keeps it even if the read
                // returns an error.
                sign.GetScreenConfig().TileConfig = screenStruct;
            }
            return sign.ReadScreenStructure(screenStruct);
        }

        /// <summary>
        /// 读取当前屏结构(设备读取的布局)
        /// </summary>
        /// <param name="layout">布局</param>
        /// <param name="saveLayout">同时保存为当前屏的布局配置</param>
        public EErrorCode ReadScreenStructure(CzScreenLayoutInfo layout, bool saveLayout = true)
        {
            JalnoRoSign sign = currentSign;
            // A wrapper whose inner Layout is null is rejected, because Layout is the value that
            // gets stored.
            if (sign == null || layout == null || layout.Layout == null)
            {
                return EErrorCode.DataNotExists;
            }
            if (saveLayout)
            {
                sign.GetScreenConfig().TileConfig = layout.Layout;
            }
            return sign.ReadScreenStructure(layout);
        }
        #endregion

        #region 屏幕切换
        /// <summary>
        /// 添加屏幕并设为当前屏
        /// </summary>
        public void NewScreen(string key, JalnoRoSign sign)
        {
            lock (lockObj)
            {
                // An existing key is overwritten, replacing the older sign in the map.
                signMap[key] = sign;
                currentSign = sign;
            }
        }

        /// <summary>
        /// 切换当前屏
        /// </summary>
        public bool ChangeCurrentScreen(string key)
        {
            lock (lockObj)
            {
                JalnoRoSign sign;
                // The null check comes first because a Dictionary lookup throws on a null key.
                if (key == null || !signMap.TryGetValue(key, out sign))
                {
                    return false;
                }
                currentSign = sign;
                return true;
            }
        }

        /// <summary>
        /// 获取屏幕的连接信息
        /// </summary>
        public CzConnectInfo GetSignConnection(string key)
        {
            lock (lockObj)
            {
                JalnoRoSign sign;
                if (key == null || !signMap.TryGetValue(key, out sign))
                {
                    return null;
                }
                // The sign's call runs inside the lock, so it holds up other registry operations
                // until it returns.
                return sign.GetScreenConnection();
            }
        }

        /// <summary>
        /// 移除屏幕
        /// </summary>
        public void RemoveScreen(string key)
        {
            lock (lockObj)
            {
                JalnoRoSign sign;
                if (key == null || !signMap.TryGetValue(key, out sign))
                {
                    return;
                }
                signMap.Remove(key);
                // The current screen is cleared only if it was the one removed; localSign is left
                // unchanged.
                if (currentSign == sign)
                {
                    currentSign = null;
                }
            }
        }

        /// <summary>
        /// 移除当前屏
        /// </summary>
        public void RemoveCurrentScreen()
        {
            lock (lockObj)
            {
                if (currentSign == null)
                {
                    return;
                }
                // Keys are collected first because removing from a Dictionary during enumeration
                // throws. One sign may be stored under several keys, and every one of them is
                // removed.
                List<string> keys = new List<string>();
                foreach (KeyValuePair<string, JalnoRoSign> pair in signMap)
                {
                    if (pair.Value == currentSign)
                    {
                        keys.Add(pair.Key);
                    }
                }
                keys.ForEach(t => signMap.Remove(t));
                // Removing the local screen also forgets it, so a later ChangeToLocalScreen
                // returns false.
                if (localSign == currentSign)
                {
                    localSign = null;
                }
                currentSign = null;
            }
        }

        /// <summary>
        /// 设置本地屏并设为当前屏
        /// </summary>
        public void RestLocalScreen(JalnoRoSign sign)
        {
            lock (lockObj)
            {
                localSign = sign;
                currentSign = sign;
            }
        }

        /// <summary>
        /// 切换到本地屏
        /// </summary>
        public bool ChangeToLocalScreen()
        {
            lock (lockObj)
            {
                if (localSign == null)
                {
                    return false;
                }
                currentSign = localSign;
                return true;
            }
        }

        /// <summary>
        /// 清空当前屏
        /// </summary>
        /// <param name="clearAll">同时清除所有屏幕(注销)</param>
        public void EmptyScreen(bool clearAll = true)
        {
            lock (lockObj)
            {
                currentSign = null;
                if (clearAll)
                {
                    signMap.Clear();
                    localSign = null;
                    AssistList.Clear();
                    // A new list replaces the old one, so a caller holding the old remote list
                    // keeps its contents; AssistList, in contrast, is cleared in place.
                    RemoteScreenList = new List<CmGroupDeviceStatusDto>();
                }
            }
        }
        #endregion
    }
}
