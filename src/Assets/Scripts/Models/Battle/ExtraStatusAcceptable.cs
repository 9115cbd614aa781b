namespace Selririx.Moefan.Models.Battle {
    /// <summary>
    /// 状態異常・強化を受け付けるもの
    /// </summary>
    public abstract class ExtraStatusAcceptable {
    }
}
