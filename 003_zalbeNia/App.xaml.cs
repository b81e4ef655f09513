/*
 * Runs start-up in a fixed order. It sets the working directory to the executable's folder, logs
 * the version, applies the saved language, touches the HTTP singleton, reads the local project
 * database and then opens the main menu window.
 */
using jalnoRo.Common;
using jalnoRo.ScreenModel;
using System;
using System.IO;
using System.Windows;
using zalbeNia.Common;
using zalbeNia.View;

namespace zalbeNia
{
    /// <summary>
    /// 程序入口
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            //配置、数据文件均按工作目录读取
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            LogHelper.Info($"zalbeNia start {MagerScreenManage.Instance.Version}");
            //先选语言，MainMenuVm构造时即取字符串
            ResourceHelper.ChangeSystemLanguage(MagerScreenManage.Instance.Language);
            // Reads Instance only for its side effect, so its first-access work happens here,
            // before any window exists. The value is discarded.
            _ = MainHttpMethod.Instance;
            //本地工程/模板库（首次建库）
            new ProjectBLL().ReadDbInfo();
            MainWindow = new MainMenuWin();
            MainWindow.Show();
        }
    }
}
