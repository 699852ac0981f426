/*
 * Names the pixel formats a title shot can carry. Each member has an explicit integer, so a value
 * stays the same if members are reordered.
 */
namespace SLTitleHelperLib
{
    public enum CTitleShotDataType
    {
        TitleShotDataType_BGRA = 0,
        TitleShotDataType_BGR = 1,
        TitleShotDataType_UYVY = 2,
        TitleShotDataType_YUY2 = 3,
        TitleShotDataType_UYVY_HD = 4,
        TitleShotDataType_YUY2_HD = 5,
        TitleShotDataType_BGRA_Premult = 6,
        TitleShotDataType_BGRA_Flipped = 7,
        TitleShotDataType_BGR_Flipped = 8
    }
}
