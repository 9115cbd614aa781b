namespace Selririx.Moefan.Utils.Attributes
{
    using System;

    /// <summary>
    /// サーバーから受け取るエンティティであることを示す
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class EntityCoderAttribute : Attribute
    {
    }
}
