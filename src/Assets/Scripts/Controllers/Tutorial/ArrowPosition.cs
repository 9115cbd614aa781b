/*
 * None hides the arrow; Top and Bottom choose its side.
 */
namespace Selririx.Moefan.Controllers.Tutorial
{
    /// <summary>
    /// タップ箇所を指す矢印の位置（なし、上、下）
    /// </summary>
    public enum ArrowPosition
    {
        None,
        Top,
        Bottom,
    }
}
