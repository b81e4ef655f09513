/*
 * Defines unsigned command result codes as static readonly fields: zero is success, and nonzero
 * values mark internal error, exception, timeout or no matching data.
 */
namespace jalnoRo.ScreenModel
{
    public   class CmdErrorCode
    { 
        public static readonly uint CZ_ERROR_OK                    = 0;   //执行成功
        public static readonly uint CZ_ERROR_ERRORS                = 255;  //执行失败，内部错误
        public static readonly uint CZ_ERROR_EXCEPTION             = 239;    //执行失败，异常错误
        public static readonly uint CZ_ERROR_TIMEOUT               = 65281; //执行失败，请检查网络连接

        public static readonly uint ERROR_NODATA                  = 65282; // 没有找到匹配数据
    }
}
