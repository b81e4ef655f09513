/*
 * EDirection starts at 1 and adds diagonals and All, while EDirectionIdx is zero-based. Casting
 * between them changes the direction: Left is 3 in one and 1 in the other.
 */
namespace jalnoRo.Common.EnumFiles
{
    public enum EDirection
    {
        Up = 1,
        Down = 2,
        Left = 3,
        Right = 4,
        UpLeft = 5,
        UpRight = 6,
        DownLeft = 7,
        DownRight = 8,
        DownInside = 9,
        /// <summary>
        /// 全部方向
        /// </summary>
        All = 10
    }

    public enum EDirectionIdx
    {
        Up = 0,
        Left = 1,
        Down = 2,
        Right = 3,
    }
}
