/*
 * Declares ad screen positions with fixed values, the native ad type, and a gender setting.
 */
namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Top = 0,
        Bottom = 1,
        TopLeft = 2,
        TopRight = 3,
        BottomLeft = 4,
        BottomRight = 5,
        Center = 6,
    }
    public enum NativeAdType
    {
        CustomTemplate
    }

    public enum Gender { Unknown, Male, Female }
}
