/*
 * Holds the login password mapped to JSON key "password"; the constructor starts it as an empty
 * string, not null.
 */
using Newtonsoft.Json;

namespace jalnoRo.ScreenModel.Models.JsonConfigs
{
    /// <summary>
    /// 监视器密码
    /// </summary>
    public class CzBoardLoginConfig
    {
        /// <summary>
        /// 登录密码
        /// </summary>
        [JsonProperty("password")]
        public string Password { get; set; }

        public CzBoardLoginConfig()
        {
            Password = "";
        }
    }
}
