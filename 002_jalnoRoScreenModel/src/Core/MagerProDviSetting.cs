/*
 * Creates a default layout with one DVI holding one main LDU, and flattens any layout into a list
 * with one LDU entry per port, indexed by global port number.
 */
using System.Collections.Generic;

namespace jalnoRo.ScreenModel.Models.JsonConfigs
{
    public partial class MagerProDviSetting
    {
        /// <summary>
        /// 创建缺省的DVI设置：DVI 1，一台主LDU，8个端口
        /// </summary>
        public static MagerProDviSetting CreateDefault()
        {
            LduNetwork netInfo = new LduNetwork();
            netInfo.LduId = 1;
            netInfo.Name = "master";
            netInfo.PortCount = 8;
            netInfo.Port = 80;
            netInfo.IpAddress = "127.0.0.1";
            netInfo.Mac = "00-00-00-00-00-00";
            netInfo.IsMain = true;

            CzDviSetting dviInfo = new CzDviSetting();
            dviInfo.DviId = 1;
            dviInfo.Name = "DVI 1";
            dviInfo.ColNo = dviInfo.RowNo = 1;
            dviInfo.LDUNetworks = new List<LduNetwork> { netInfo };

            MagerProDviSetting dviSetting = new MagerProDviSetting();
            dviSetting.DviSettings = new List<CzDviSetting> { dviInfo };
            return dviSetting;
        }

        /// <summary>
        /// 端口与LDU的对应表：按全局端口序号(从0开始)取所属LDU
        /// </summary>
        public List<LduNetwork> GetPortIpMap()
        {
            // Adds each LDU once per port, in DVI then LDU order. LDUs with 8 and 4 ports give 12
            // entries: indices 0–7 are the first LDU and 8–11 the second. Null lists add nothing,
            // and a PortCount of zero or less adds no entries.
            List<LduNetwork> map = new List<LduNetwork>();
            if (DviSettings == null)
            {
                return map;
            }
            foreach (CzDviSetting dvi in DviSettings)
            {
                if (dvi.LDUNetworks == null)
                {
                    continue;
                }
                foreach (LduNetwork ldu in dvi.LDUNetworks)
                {
                    for (int i = 0; i < ldu.PortCount; i++)
                    {
                        map.Add(ldu);
                    }
                }
            }
            return map;
        }

        /// <summary>
        /// LDU的第一个全局端口序号(从0开始)
        /// </summary>
        public static int GetLDUBeginIdx(List<LduNetwork> portMap, LduNetwork ldu)
        {
            // Because each LDU's ports form one contiguous run, the first match is its starting
            // port. The result is -1 when no entry matches, for example when the LDU has no ports.
            return portMap.IndexOf(ldu);
        }
    }
}
