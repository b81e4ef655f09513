/*
 * Status code constants: 0 means success and 255 means an invalid token.
 */
using System;

namespace jalnoRo.Common
{
    public class JalnoRoHttpCode
    {
        public const Int32 KSuccess = 0;
        public const Int32 KTokenInvalidate = 255;
    }
}
