/*
 * Turns the download and upload speed samples kept by MagerScreenManage into a chart series and a
 * text summary for whichever server, main or backup, is currently in use. RefreshSpeed rereads
 * prjConfig.json on each call and decides which series to use by comparing its base URL with
 * MainHttpMethod's current one. Samples are scaled against MaxSpeed, which is never below
 * DefaultMaxSpeed.
 */
namespace zalbeNia.ViewModel.ControlVM
{
    using jalnoRo.Common;
    using jalnoRo.ScreenModel;
    using jalnoRo.ScreenModel.Models;
    using System;
    using System.IO;
    using System.Text;

    public class SpeedWindowVm : ViewModelBase
    {
        private string _speedValue;
        public string SpeedValue
        {
            get { return _speedValue; }
            set { _speedValue = value; OnPropertyChanged("SpeedValue"); }
        }

        private string _mainSpeedDesc;
        public string MainSpeedDesc
        {
            get { return _mainSpeedDesc; }
            set { _mainSpeedDesc = value; OnPropertyChanged("MainSpeedDesc"); }
        }

        public int DefaultMaxSpeed { get; set; }
        public int MaxSpeed { get; set; }
        public int CurSpeed { get; set; }

        CzProjectConfig projectConfig;
        public SpeedWindowVm()
        {
            // 1048576 is the floor of the chart scale, so small speeds are drawn as small
            // fractions rather than stretched to full height.
            DefaultMaxSpeed = MaxSpeed = 1048576;
            SpeedValue = "0";
            MainSpeedDesc = "0";
            try
            {
                var prjConfig = File.ReadAllText(Path.Combine(Directory.GetCurrentDirectory(), "prjConfig.json"), Encoding.UTF8);
                projectConfig = SerializerHelper.DeserializeToObject<CzProjectConfig>(prjConfig);
            }
            catch (Exception)
            {
                projectConfig = new CzProjectConfig();
            }
        }

        /// <summary>
        /// Unlike the constructor, this does not catch file or parse errors, so a missing config
        /// throws to the caller.
        /// </summary>
        public double[] RefreshSpeed()
        {
            var prjConfig = File.ReadAllText(Path.Combine(Directory.GetCurrentDirectory(), "prjConfig.json"), Encoding.UTF8);
            var config = SerializerHelper.DeserializeToObject<CzProjectConfig>(prjConfig);
            var speed = new System.Collections.Generic.List<int>();
            MaxSpeed = 0;
            var otherSpeed = new System.Collections.Generic.List<int>();
            // A URL mismatch selects the backup series, including any case where neither URL
            // matches.
            if (config.RemoteAstBaseUrl == MainHttpMethod.Instance.RemoteAstBaseUrl)
            {
                foreach (var item in MagerScreenManage.Instance.MainAstDownSpeed)
                {
                    MaxSpeed = Math.Max(MaxSpeed, item);
                    speed.Add(item);
                }
                // The scale is the largest sample, raised to DefaultMaxSpeed if lower; this also
                // keeps the division below from using zero when there are no samples.
                if (MaxSpeed < DefaultMaxSpeed) { MaxSpeed = DefaultMaxSpeed; }

                foreach (var item in MagerScreenManage.Instance.MainAstUpSpeed) { otherSpeed.Add(item); }
            }
            else
            {
                foreach (var item in MagerScreenManage.Instance.BackAstDownSpeed)
                {
                    MaxSpeed = Math.Max(MaxSpeed, item);
                    speed.Add(item);
                }
                if (MaxSpeed < DefaultMaxSpeed) { MaxSpeed = DefaultMaxSpeed; }

                foreach (var item in MagerScreenManage.Instance.BackAstUpSpeed)
                {
                    otherSpeed.Add(item);
                }
            }
            
            var other = 0;
            if(otherSpeed.Count > 0)
            {
                other = otherSpeed[otherSpeed.Count - 1];
            }

            var cur = 0;
            if(speed.Count > 0)
            {
                cur = speed[speed.Count - 1];
            }

            var unit1 = "Kb/s";
            var unit2 = "Kb/s";
            // The initial unit strings are overwritten through the out parameters, and an empty
            // series formats as speed 0.
            var speedOther = ConvertHelper.CalculateSpeed(other, out unit2);
            SpeedValue = ConvertHelper.CalculateSpeed(cur, out unit1);

            MainSpeedDesc = $"{zalbeNia.Common.ResourceHelper.GetString("Key_当前速度")}：{SpeedValue}{unit1}↓/ {speedOther}{unit2}↑";
            // The array has one entry per download sample, so with no samples an empty array is
            // returned.
            var lineValue = new double[speed.Count];
            for (int i = 0; i < speed.Count; i++)
            {
                // Each point is its sample divided by the scale and rounded to two places, so
                // 524288 against 1048576 gives 0.5.
                lineValue[i] = Math.Round(speed[i] / (MaxSpeed * 1.0), 2);
            }
            return lineValue;
        }
    }
}
